/*
 * Reacts to the player and to the tutorial's fall detector. On contact it hides the guide arrow
 * and, at most once per collisionInterval, knocks its body away horizontally with a hit sound.
 * Entering the player's root trigger makes the player punch. Reaching the fall detector turns off
 * the colliders. Each frame it can also give random horizontal shakes, and it locks the joint's X
 * and Z swing whenever the object leaves a height band.
 */
using UnityEngine;

public class Tutorial01Mannequin : MonoBehaviour
{
    [SerializeField]
    protected float collisionInterval = 0.4f;

    [SerializeField]
    protected float playerForce;

    [SerializeField]
    public Rigidbody roosterBody;

    [SerializeField]
    protected GameObject arrow;

    [SerializeField]
    protected GameObject arrowDestroyer;

    [SerializeField]
    protected AudioSource hitSfx;

    [SerializeField]
    protected CapsuleCollider capsule;

    [SerializeField]
    protected BoxCollider box;

    [SerializeField]
    protected float shakeForce = 10f;

    [SerializeField]
    protected float frequency = 0.1f;

    [SerializeField]
    protected bool shake;

    [SerializeField]
    protected Transform forcePosition;

    [SerializeField]
    protected float y = 0.5f;

    [SerializeField]
    protected float yLow = -1f;

    public event System.Action<GameObject> TriggerEntered;

    protected float interval;

    private float lastCollisionTime;

    protected float lastShake;

    private bool once = true;

    protected ConfigurableJoint joint;

    protected virtual void Start()
    {
        arrow.SetActive(false);

        // Frequency is in shakes per second. The default 0.1 gives one shake every 10 s, and a
        // frequency of zero makes the interval infinite, so it never shakes.
        interval = 1f / frequency;

        joint = GetComponent<ConfigurableJoint>();
    }

    protected virtual void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.name.Contains("APR"))
        {
            arrow.SetActive(false);
            arrowDestroyer.SetActive(false);

            // This debounces repeated contacts. Several contacts within collisionInterval seconds
            // produce only one push and one sound.
            if (Time.time - lastCollisionTime > collisionInterval)
            {
                lastCollisionTime = Time.time;

                // The push is flattened to the horizontal plane and normalized, so its strength is
                // exactly playerForce. If the bodies line up vertically, the vector becomes zero
                // and no push is applied.
                Vector3 direction = roosterBody.gameObject.transform.position - other.transform.position;
                direction.y = 0f;
                direction.Normalize();
                roosterBody.AddForce(direction * playerForce, ForceMode.Impulse);
                hitSfx.Play();
            }
        }
        else if (other.gameObject.name.Contains("Collider") && once)
        {
            arrow.SetActive(true);
            once = false;
        }
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name == "APR_Root")
        {
            other.gameObject.GetComponent<PlayerAPRRoot>().playerObject.APRController.Punch();
        }
        else if (other.gameObject.name == "FallDetector")
        {
            // The box and every capsule collider on this object are disabled once it reaches the
            // fall detector.
            box.enabled = false;
            CapsuleCollider[] caps = GetComponents<CapsuleCollider>();
            
            foreach (CapsuleCollider cap in caps)
            {
                cap.enabled = false;
            }
        }
    }

    protected virtual void Update()
    {
        if (shake && Time.time - lastShake > interval)
        {
            lastShake = Time.time;

            float x = Random.Range(-1f, 1f);
            float z = Random.Range(-1f, 1f);

            Vector3 shakeDirection = new Vector3(x, 0, z);
            shakeDirection.Normalize();

            roosterBody.AddForceAtPosition(shakeDirection * shakeForce, forcePosition.position, ForceMode.Impulse);
        }
        
        // Within the band from yLow to y, swing is Limited. Outside it, swing is Locked. With the
        // defaults of -1 and 0.5, a height of 0 is Limited and 0.6 is Locked.
        if (transform.position.y > y || transform.position.y < yLow)
        {
            joint.angularXMotion = ConfigurableJointMotion.Locked;
            joint.angularZMotion = ConfigurableJointMotion.Locked;
        }
        else
        {
            joint.angularXMotion = ConfigurableJointMotion.Limited;
            joint.angularZMotion = ConfigurableJointMotion.Limited;
        }
    }
}
