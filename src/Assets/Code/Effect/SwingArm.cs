/*
 * Rotates arm half a turn about axis.forward, pauses 1/rate seconds, then turns it back the other
 * way, raising Perform at the end of every swing. Start fixes swingTime as seconds per 180
 * degrees; for example, speed 90 gives 2 seconds.
 */
using UnityEngine;

public class SwingArm : MonoBehaviour
{
    [SerializeField] private Transform arm;
    [SerializeField] private float rate;
    [SerializeField] private float speed = 0;

    [SerializeField] private Transform axis;
    private float coolDown;
    private float swingDuration;

    public event System.Action Perform;

    private float swingTime;

    void Start()
    {
        swingTime = 180f / speed;
    }

    void Update()
    {
        if (coolDown > 0)
        {
            coolDown -= Time.deltaTime;
            if (coolDown <= 0)
            {
                coolDown = 0.0f;
                swingDuration = 0f;
            }
            else
                return;
        }

        if (swingDuration < swingTime)
        {
            // Capping the step at the time left stops the arm at exactly 180 degrees.
            arm.RotateAround(axis.position, axis.forward, speed * Mathf.Min(Time.deltaTime, swingTime - swingDuration));
            swingDuration += Time.deltaTime;
        }
        else
        {
            swingDuration = 0f;
            speed = -speed;
            coolDown = 1f / rate;
            Perform?.Invoke();
        }

    }
}
