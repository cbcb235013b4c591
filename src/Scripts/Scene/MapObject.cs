/*
 * Models a throwable scene prop that a player picks up, carries and launches at rivals. Pickup
 * attaches the center to the picker's hold point, makes the trigger body kinematic, turns the
 * solid colliders off and runs _MoveTo, which eases the object into place and pins it there until
 * launched is set. Launch returns the center to its first parent, raises the start point by
 * launchHeight and starts two coroutines: EnablePhysicsDir applies the throw impulse and waits for
 * landing, while DetectStopping sets stopped once the object has slowed down. While launched is
 * true, trigger contacts with APR-named players push enemies away and record this object as their
 * attacker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapObject : SceneObject
{
    public readonly string objectTag = "mapObject";
    [HideInSubClass]
    public float launchHeight = 2f;
    [SerializeField]
    protected Transform center;
    [HideInSubClass]
    public float rockForce = 400f;
    [SerializeField]
    protected Rigidbody triggerBody;
    [SerializeField]
    protected GameObject physicsBody;
    [SerializeField]
    protected float launchSpeed = 200f;
    [SerializeField] protected float maxAirborneTime = 2f;
    [SerializeField]
    protected AudioSource throwSfx;
    [HideInSubClass]
    public AudioSource hitSfx;
    [HideInSubClass]
    public GameObject boxbustEffect;
    [HideInSubClass]
    public AudioSource boxHitAudio;
    public virtual bool launched
    {
        get;
        set;
    }
    public float effectDuration = 0.5f;
    /// <summary>
    /// Starts true, is cleared by Launch and is set again only by DetectStopping or OnDisable;
    /// Pickup refuses while it is false.
    /// </summary>
    public bool stopped
    {
        get;
        protected set;
    } = true;

    protected bool owned;
    protected Vector3 launchDirection;
    protected Transform originalParent;
    protected bool grounded = true;
    protected float impactDuration = 0.5f;
    public MapObjectType mapObjectType;
    protected float launchTime;
    /// <summary>
    /// Random per-instance value that GetUUID returns and that is handed to HitWithObject as the
    /// hitter id.
    /// </summary>
    protected float magicNumber;
    /// <summary>
    /// Counted up only in EnablePhysics; OnTriggerEnter uses it to ignore root hits during the
    /// first 0.3 s of that flight.
    /// </summary>
    private float airborneDuration;

    public enum MapObjectType
    {
        Pickable,
        Bomb,
        EggBomb,
        Missile
    }

    protected List<Collider> physicsColliders = new List<Collider>();
    protected PlayerObject picker;
    protected SphereCollider triggerCollider;
    /// <summary>
    /// Read in Start so that RecoverRadius can undo the change Pickup makes to Pickable objects.
    /// </summary>
    protected float originTriggerColliderRadius;

    /// <summary>
    /// Resets carry and flight state on every enable, so a pooled instance starts out grounded,
    /// unowned and at rest; stopped is not touched here and keeps the true value that OnDisable
    /// left.
    /// </summary>
    protected virtual void OnEnable()
    {
        launched = false;
        owned = false;
        grounded = true;
        impactDuration = 0.5f;
        airborneDuration = 0;
        triggerBody.isKinematic = false;
        triggerBody.useGravity = true;
        // Registers the three sound sources with the shared AudioController each time the object
        // is enabled.
        AudioController.instance.AddSfx(throwSfx);
        AudioController.instance.AddSfx(hitSfx);
        AudioController.instance.AddSfx(boxHitAudio);
        if (rb)
        {
            rb.velocity = Vector3.zero;
        }
        if (triggerBody)
        {
            triggerBody.velocity = Vector3.zero;
        }
        EnablePhysicsColliders(true);

    }

    protected virtual void OnDisable()
    {
        launched = false;
        owned = false;
        grounded = true;
        stopped = true;
        // Stopping all coroutines ends any pending _MoveTo, EnablePhysicsDir or DetectStopping, so
        // their later flag writes cannot reach a recycled object.
        base.StopAllCoroutines();
        rb.velocity = Vector3.zero;
        triggerBody.velocity = Vector3.zero;
    }

    /// <summary>
    /// Records the parent that the center returns to on Launch and Drop, and keeps only the
    /// non-trigger colliders of physicsBody, which Pickup switches off and OnEnable and the launch
    /// coroutines switch back on.
    /// </summary>
    protected override void Start()
    {
        originalParent = transform.parent;
        Collider[] cs = physicsBody.GetComponents<Collider>();
        for (int i = 0; i < cs.Length; i++)
        {
            if (!cs[i].isTrigger)
            {
                physicsColliders.Add(cs[i]);
            }
        }
        magicNumber = Random.Range(37f, 1000000000f);
        base.Start();
        triggerCollider = GetComponent<SphereCollider>();
        originTriggerColliderRadius = triggerCollider.radius;
    }

    /// <summary>
    /// Destroyed entries are skipped by Unity's null test rather than removed from the list.
    /// </summary>
    protected void EnablePhysicsColliders(bool state)
    {
        for (int i = 0; i < physicsColliders.Count; i++)
        {
            if (physicsColliders[i])
            {
                physicsColliders[i].enabled = state;
            }
        }
    }

    public override void AddForce(SceneObject sender, SceneObject collisionObject) { }
    public override string GetObjectType()
    {
        return "MapObject";
    }
    public virtual float GetUUID()
    {
        return magicNumber;
    }
    /// <summary>
    /// Counts the object as taken while it is held, while it is in flight, or until DetectStopping
    /// has seen it settle, so an object still rolling after a throw cannot be picked up.
    /// </summary>
    public virtual bool HasOwner()
    {
        return owned || launched || !stopped;
    }
    /// <summary>
    /// Ignored if the object is already held or still moving. The trigger body goes kinematic so
    /// physics does not fight _MoveTo, and the object takes the picker's ally value so its later
    /// hits skip the picker's side.
    /// </summary>
    public virtual void Pickup(PlayerObject picker, float duration = 0.5f)
    {
        if (owned)
        {
            return;
        }
        if (!stopped)
        {
            return;
        }
        this.picker = picker;
        owned = true;
        grounded = false;
        center.transform.parent = picker.holdPosition;
        triggerBody.isKinematic = true;
        ally = picker.ally;
        StartCoroutine(_MoveTo(picker.holdPosition, duration));
        EnablePhysicsColliders(false);
        airborneDuration = 0;
        // Only Pickable objects change their trigger radius; IsGrounded restores it through
        // RecoverRadius once ground is found below.
        if (mapObjectType == MapObjectType.Pickable) HandleTriggerColliderRadius();
    }

    /// <summary>
    /// Slerps the center from its start toward the target's current position; for example, with
    /// duration 0.5 the center is halfway along the arc after 0.25 s. Once the time is up it snaps
    /// to the target every frame until launched becomes true, then zeroes the local rotation.
    /// </summary>
    IEnumerator _MoveTo(Transform target, float duration)
    {
        float spentTime = 0f;
        Vector3 fromPos = center.transform.position;
        while (spentTime < duration)
        {
            yield return null;
            spentTime += Time.deltaTime;
            center.transform.position = Vector3.Slerp(fromPos, target.position, spentTime / duration);
        }

        while (!launched)
        {
            center.transform.position = target.position;
            yield return null;
        }

        center.localRotation = Quaternion.Euler(Vector3.zero);

    }

    /// <summary>
    /// The target transform does not steer the throw: the flight follows the picker's root forward,
    /// so picker must still be set from Pickup. Coroutines start only while the object is active,
    /// because Unity cannot run them on an inactive object.
    /// </summary>
    public virtual void Launch(Vector3 launchPosition, Transform target)
    {
        if (launched)
        {
            return;
        }
        stopped = false;
        owned = false;
        // Marks the throw time that the launch coroutines wait on before their final reset.
        launchTime = Time.time;
        launched = true;
        center.transform.parent = originalParent;
        launchPosition.y += launchHeight;
        throwSfx.Play();
        if (gameObject.activeSelf)
        {
            StartCoroutine(EnablePhysicsDir(launchPosition, picker.playerRoot.transform.forward));
            StartCoroutine(DetectStopping());
        }
    }

    /// <summary>
    /// Samples the position every 0.2 s and loops while the average speed stays above 5 units per
    /// second; for example, moving 0.8 units in one window gives 0.8 / 0.2 = 4, which ends the loop
    /// and frees the object for pickup.
    /// </summary>
    protected virtual IEnumerator DetectStopping()
    {
        float detectionDuration = 0.2f;
        float currentSpeed;
        do
        {
            Vector3 initialPosition = transform.position;
            yield return new WaitForSeconds(detectionDuration);
            Vector3 finalPosition = transform.position;
            currentSpeed = (finalPosition - initialPosition).magnitude / detectionDuration;
        }
        while (currentSpeed > 5);
        owned = false;
        launched = false;
        stopped = true;
    }

    /// <summary>
    /// Aims along the flattened line from the launch point to the target, moves the object there
    /// and, after one frame, applies launchSpeed as a velocity change that ignores mass. It adds up
    /// airborneDuration until the object is grounded and nearly still, then waits until 1 s has
    /// passed since launchTime before clearing launched again.
    /// </summary>
    protected virtual IEnumerator EnablePhysics(Vector3 launchPosition, Transform target)
    {
        Vector3 direction = target.position - launchPosition;
        direction.y = 0;
        direction.Normalize();

        gameObject.transform.position = launchPosition;
        triggerBody.isKinematic = false;
        EnablePhysicsColliders(true);

        // The one-frame wait lets the body leave kinematic mode before the force is applied.
        yield return null;

        triggerBody.AddForce(direction * launchSpeed, ForceMode.VelocityChange);
        airborneDuration = Time.deltaTime;
        while (true)
        {
            yield return null;

            if (IsGrounded())
            {
                if (triggerBody.velocity.magnitude < 1f)
                {
                    owned = false;
                    launched = false;
                    PlayBoxHitGroundFX();
                    break;
                }
            }
            airborneDuration += Time.deltaTime;
        }

        while (Time.time - launchTime < 1f)
        {
            yield return null;
        }
        launchTime = 0f;
        launched = false;
    }

    public virtual void Launch(Vector3 launchPosition, Vector3 direction)
    {
        if (launched)
        {
            return;
        }
        stopped = false;
        launched = true;
        owned = false;
        center.transform.parent = originalParent;
        launchPosition.y += launchHeight;
        transform.position = launchPosition;
        throwSfx.Play();
        if (gameObject.activeSelf)
        {
            StartCoroutine(EnablePhysicsDir(launchPosition, direction));
            StartCoroutine(DetectStopping());
        }
    }

    /// <summary>
    /// Unlike EnablePhysics, this uses ForceMode.Impulse, so the starting speed is launchSpeed
    /// divided by the body's mass; with the default 200 and a mass of 4, the body starts at 50
    /// units per second. Landing means IsGrounded finds ground and the speed drops below 1, which
    /// plays the landing effect; the coroutine then idles until 2 s after launchTime.
    /// </summary>
    protected virtual IEnumerator EnablePhysicsDir(Vector3 launchPosition, Vector3 dir)
    {
        dir.Normalize();
        EnablePhysicsColliders(true);
        triggerBody.isKinematic = false;

        yield return null;

        triggerBody.AddForce(dir * launchSpeed, ForceMode.Impulse);
        while (true)
        {
            yield return null;
            if (IsGrounded())
            {
                if (triggerBody.velocity.magnitude < 1f)
                {
                    break;
                }
            }
        }
        owned = false;
        launched = false;
        PlayBoxHitGroundFX();

        while (Time.time - launchTime < 2f)
        {
            yield return null;
        }

        launchTime = 0f;
        launched = false;
        owned = false;
    }

    /// <summary>
    /// Only contacts on the Ground layer set grounded; Pickup clears it.
    /// </summary>
    protected override void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.layer == GameLayer.GetLayer(LayerType.Ground))
        {
            grounded = true;
        }
    }

    /// <summary>
    /// Touching the death trigger returns the object to the shared MapObject pool. Damage applies
    /// only while launched and only to objects whose name contains APR: a body part is resolved to
    /// its root through GameUtility.FindAPRRootFromPart, while an APR_Root is used directly.
    /// </summary>
    protected override void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == GameLayer.GetLayer(LayerType.SceneObjectDeathTrigger))
        {
            SceneObjectPool<MapObjectPool, MapObject>.Instance.Recycle(this);
        }

        if (!launched)
        {
            return;
        }
        if (!other.gameObject.name.Contains("APR"))
        {
            return;
        }

        if (other.gameObject.name != "APR_Root")
        {
            if (other.gameObject.name.Contains("APR"))
            {
                PlayerAPRRoot pr = GameUtility.FindAPRRootFromPart(other.gameObject).GetComponent<PlayerAPRRoot>();
                if (pr.ally != ally)
                {
                    pr.playerObject.target = null;

                    // The push is the flat direction from this object to the hit part, with a
                    // fixed upward 0.3 added after normalising; for example, a hit straight along
                    // x gives (1, 0.3, 0), and times rockForce 400 that is (400, 120, 0).
                    Vector3 forceDirection = CalculateForceDirection(other.gameObject.transform);
                    forceDirection.Normalize();
                    forceDirection.y = 0.3f;
                    pr.HitWithObject(this, rockForce * forceDirection, magicNumber, effectDuration);
                    // Clearing launched makes every later trigger contact in the same flight
                    // return early, so one throw hurts at most one player.
                    launched = false;
                    airborneDuration = 0;
                    pr.PlayHitEffect();
                    // Records this object and its side as the last attacker of the hit player.
                    pr.attackerFaction = ally;
                    pr.attacker = this;

                    launchTime = 0;
                    PlayBoxHitGroundFX();
                }
            }
            return;
        }
        else if (other.gameObject.name == "APR_Root")
        {
            PlayerAPRRoot apr = other.gameObject.GetComponent<PlayerAPRRoot>();
            if (apr.ally == ally || (airborneDuration > 0 && airborneDuration < 0.3f))
            {
                return;
            }
            launched = false;
            airborneDuration = 0;
            apr.PlayHitEffect();
            Vector3 forceDirection = CalculateForceDirection(other.gameObject.transform);
            forceDirection.Normalize();
            forceDirection.y = 0.3f;

            if (apr.playerObject != null)
            {
                apr.playerObject.target = null;
            }
            apr.HitWithObject(this, rockForce * forceDirection, magicNumber, 0.5f);

            apr.attackerFaction = ally;
            apr.attacker = this;

            launchTime = 0;

            return;
        }
        Debug.Log("hit some weird thing: " + other.gameObject.name);
    }

    protected Vector3 CalculateForceDirection(Transform target)
    {
        Vector3 forceDirection = target.position - transform.position;
        forceDirection.y = 0;
        forceDirection.Normalize();
        return forceDirection;
    }
    /// <summary>
    /// Casts 3 units straight down against the Ground layer only; a hit also restores the trigger
    /// radius, so this check has a side effect.
    /// </summary>
    public override bool IsGrounded()
    {
        Ray ray = new Ray(transform.position, Vector3.down);
        Debug.DrawRay(transform.position, Vector3.down, Color.red);

        RaycastHit hit;
        bool rayHit = Physics.Raycast(ray, out hit, 3f, 1 << GameLayer.GetLayer(LayerType.Ground));
        if (rayHit)
        {
            RecoverRadius();
        }
        return rayHit;
    }

    /// <summary>
    /// Stops the trigger body and returns the center to its first parent; owned, launched and the
    /// kinematic flag are left as they are.
    /// </summary>
    public void Drop()
    {
        triggerBody.velocity = Vector3.zero;
        center.transform.parent = originalParent;
    }

    /// <summary>
    /// Plays each ParticleSystem found on the direct children of boxbustEffect, then the hit sound;
    /// deeper descendants are not searched.
    /// </summary>
    private void PlayBoxHitGroundFX()
    {
        if (boxbustEffect == null)
        {
            return;
        }
        for (int i = 0; i < boxbustEffect.transform.childCount; i++)
        {
            ParticleSystem ps = boxbustEffect.transform.GetChild(i).GetComponent<ParticleSystem>();
            if (ps)
            {
                ps.Play();
            }
        }
        boxHitAudio.Play();
    }

    /// <summary>
    /// Replaces the radius with the result of GameUtility.Calculate; a second pickup applies it to
    /// the already changed radius unless IsGrounded has restored it in between.
    /// </summary>
    private void HandleTriggerColliderRadius()
    {
        if(triggerCollider) triggerCollider.radius = GameUtility.Calculate(triggerCollider.radius, 0.5f, true);
    }
    
    private void RecoverRadius()
    {
        triggerCollider.radius = originTriggerColliderRadius;
    }
}
