/*
 * Hides a tutorial arrow once the joystick has been held away from centre for longer than
 * waitTime, and shows it again after the stick has been released for longer than stopTime.
 */
using UnityEngine;

public class ArrowDestroyer : MonoBehaviour
{
    [SerializeField]
    private Joystick joyStick;

    [SerializeField]
    private GameObject arrow;

    [SerializeField]
    private float stopTime = 2f;

    [SerializeField]
    private float waitTime = 0.5f;

    private float waitCountDown;
    private float stopCountDown;

    protected virtual void Update()
    {
        // Each branch zeroes the other counter, so only an unbroken stretch counts; with the
        // defaults, 0.5 s of steering hides the arrow and 2 s of rest brings it back.
        if (joyStick.Direction != Vector2.zero)
        {
            waitCountDown += Time.deltaTime;
            stopCountDown = 0;
            // The comparison uses Unity's overloaded equality, so an arrow that has been destroyed
            // is skipped as well as a missing one.
            if (waitCountDown > waitTime && !(arrow == null))
            {
                arrow.SetActive(false);
            }
        }
        else
        {
            waitCountDown = 0;
            stopCountDown += Time.deltaTime;
            if (stopCountDown > stopTime && !(arrow == null))
            {
                arrow.SetActive(true);
            }
        }
    }
}
