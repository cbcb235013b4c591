/*
 * Moves this object back and forth between two transforms at a constant speed and reverses each
 * time a per-leg timer runs out. Its mesh stays hidden until an optional delay has passed. When
 * keepRotation is set, a separate arrow transform is held every frame at the rotation it had in
 * Start.
 */
using UnityEngine;

public class BouncingArrow : MonoBehaviour
{
    [SerializeField]
    private Transform arrow;

    [SerializeField]
    private Transform startPosition;

    [SerializeField]
    private Transform endPosition;

    [SerializeField]
    private float bouncingTime;

    [SerializeField]
    private bool showArrow;

    public virtual bool keepRotation { get; set; }

    [SerializeField]
    private float delayDuration = 2f;

    private float speed;

    private float currentTime;

    private Quaternion initialRotation;

    private bool initialized;

    private float delayPoint;

    protected virtual void Start()
    {
        transform.position = startPosition.position;
        // Speed is set once so that each leg takes bouncingTime seconds. For example, a 2-unit gap
        // with bouncingTime 0.5 gives 4 units per second. The endpoints are read again every
        // frame, but the speed is not recomputed.
        speed = (endPosition.position - startPosition.position).magnitude / bouncingTime;

        currentTime = bouncingTime;

        initialRotation = arrow.rotation;

        GetComponent<MeshRenderer>().enabled = false;

        delayPoint = Time.time;
    }

    private bool direction = true;

    protected virtual void Update()
    {
        // The mesh is shown once, and only if showArrow is set and more than delayDuration seconds
        // have passed since Start.
        if (showArrow && !initialized && Time.time - delayPoint > delayDuration)
        {
            initialized = true;

            GetComponent<MeshRenderer>().enabled = true;
        }

        currentTime -= Time.deltaTime;

        if (keepRotation)
        {
            arrow.rotation = initialRotation;
        }

        if (direction)
        {
            transform.position = Vector3.MoveTowards(transform.position, endPosition.position, speed * Time.deltaTime);
            // The timer ends a leg, not arrival. Snapping to the endpoint clears any drift left by
            // the frame steps before the direction reverses.
            if (currentTime <= 0f)
            {
                transform.position = endPosition.position;
                currentTime = bouncingTime;
                direction = !direction;
            }
        }
        else
        {
            transform.position = Vector3.MoveTowards(transform.position, startPosition.position, speed * Time.deltaTime);
            if (currentTime <= 0f)
            {
                transform.position = startPosition.position;
                currentTime = bouncingTime;
                direction = !direction;
            }
        }
    }
}
