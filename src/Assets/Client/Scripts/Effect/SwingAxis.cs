/*
 * Swings swingAxis back and forth through 180 degrees about its local Z axis, resting 1/rate
 * seconds between swings. The step grows by acceleration every frame. When a swing reaches +180 it
 * plays rightEffect, and at -180 it plays leftEffect. speed, currentSpeed and acceleration then
 * all flip sign, so the next swing runs the other way.
 */
using UnityEngine;

public class SwingAxis : MonoBehaviour
{
    [SerializeField] protected Transform swingAxis;
    [SerializeField] protected float speed = 30f;
    [SerializeField] protected float rate = 2f;
    [SerializeField] protected float acceleration = 10f;
    [SerializeField] protected ParticleSystem leftEffect, rightEffect;

    private float coolDown, currentSpeed;
    private float swingDuration;
    private float currentAngle;
    private float lastAngle = 180;

    void Update()
    {
        // Rest phase: coolDown counts up from 0, so with rate 2 the axis stays still for 0.5
        // seconds.
        if (coolDown >= 0 && coolDown < 1 / rate)
        {
            coolDown += Time.deltaTime;
            return;
        }
        if (coolDown > 1 / rate)
        {
            currentAngle = 0;
            // -1 marks a swing in progress, so the end-of-swing branch below runs once per swing.
            coolDown = -1;
        }

        if (Mathf.Abs(currentAngle) < Mathf.Abs(180))
        {
            float deltaAngle = currentSpeed * Time.deltaTime;
            // Clamps the last step to land exactly on ±180: at 170 with a step of 15, the step
            // becomes 10.
            if (Mathf.Abs(currentAngle + deltaAngle) > 180)
            {
                if (currentAngle < 0)
                    deltaAngle = -180 - currentAngle;
                else
                    deltaAngle = 180 - currentAngle;
            }
            currentAngle += deltaAngle;
            swingAxis.Rotate(0, 0, deltaAngle, Space.Self);
            currentSpeed += acceleration;
        }
        else
        {
            if (coolDown < 0)
            {
                if (currentAngle < 0)
                {
                    leftEffect.Play();
                }
                else
                {
                    rightEffect.Play();
                }
                coolDown = 0f;
                speed = -speed;
                currentSpeed = speed;
                acceleration = -acceleration;
                lastAngle = currentAngle;
                currentAngle = 0f;
            }
        }

    }
}
