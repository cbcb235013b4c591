/*
 * Turns a map object into a held, laser-aimed missile that flies straight and explodes on contact
 * with an enemy. Pickup fixes it to the picker's root in a set hold pose and may zoom the camera
 * out; Launch switches on two trigger detectors, after which Update moves it forward each frame.
 * The detectors report through Notify: the explosion detector keeps the set of players in blast
 * range, and the collision detector detonates on the first enemy it touches. Detonate pushes every
 * tracked player and deactivates the object, and OnDisable then returns it to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class Missile : MapObject, TriggerListener
{
    [SerializeField] private TriggerDetector explosionDetector;
    [SerializeField] private TriggerDetector collisionDetector;
    [SerializeField] private GameObject laser;
    [SerializeField]
    protected BoxCollider boxCollider;
    [SerializeField]
    private CapsuleCollider pickTrigger;
    [SerializeField]
    private EquipmentTransformData holdPosition;
    [SerializeField]
    protected GameObject explosionEffect;
    [SerializeField]
    private ParticleSystem fume;
    [SerializeField]
    protected GameObject missleTrail;
    [SerializeField]
    private GameObject launchSoundPrefab;
    [SerializeField]
    protected AudioSource flyingSound;
    [HideInSubClass]
    public float force = 200; //force to push person;
    [SerializeField] private float knockback = 100f; // force to push player who pick missile

    private Rigidbody missileBody;
    private Vector3 defaultScale;
    private int faction;
    /// <summary>
    /// Players currently inside the explosion detector, plus an enemy added on direct contact; kept
    /// free of duplicates and cleared on disable.
    /// </summary>
    private List<PlayerAPRRoot> targets = new List<PlayerAPRRoot>();
    protected float travelDuration;
    private IObjectRecycler recycler;

    [SerializeField] private float zoomLevel = 2f;
    [SerializeField] private float cameraSmoothTime = 1f;
    protected ZoomCamera zoomCamera;
    /// <summary>
    /// True between a zoom-out in Pickup and the matching zoom-in, so the camera is zoomed back in
    /// only once, by either Detonate or OnDisable.
    /// </summary>
    protected bool calledCameraZoomAndNotDone = false;
    [SerializeField] private float launchChance = 0.7f;

    /// <summary>
    /// Keeps the body kinematic until enabled, stores the prefab scale that Launch restores after
    /// the hold pose, and listens to the laser so that aiming at a player can change the picker's
    /// throw chance.
    /// </summary>
    protected virtual void Awake()
    {
        missileBody = gameObject.GetComponent<Rigidbody>();
        missileBody.isKinematic = true;
        defaultScale = transform.localScale;
        laser.GetComponent<AimingLaser>().OnAiming += OnAiming;
        GetZoomCamera();
    }

    protected virtual void GetZoomCamera()
    {
        zoomCamera = GameCamera.instance.gameObject.GetComponent<ZoomCamera>();
    }

    /// <summary>
    /// Any collider the laser reports that belongs to an APR player, on either side, sets the
    /// picker's throwChance to launchChance.
    /// </summary>
    private void OnAiming(Collider other)
    {
        if (GetTargetPlayer(other) != null)
        {
            picker.throwChance = launchChance;
        }
    }

    public virtual void SetRecycler(IObjectRecycler recycler)
    {
        this.recycler = recycler;
    }

    /// <summary>
    /// Does not run MapObject.Start, so nothing here fills physicsColliders, triggerCollider or
    /// originalParent; it only hooks up both detectors and draws its own random id.
    /// </summary>
    protected override void Start()
    {
        explosionDetector.SetListener(this);
        collisionDetector.SetListener(this);

        magicNumber = Random.Range(107f, 1000000000f);
    }

    /// <summary>
    /// Unlike the base version, there is no owned or stopped check. Turning off pickTrigger is what
    /// HasOwner reports, and the hold pose comes from holdPosition relative to the picker's root.
    /// Only a major picker triggers the camera zoom-out.
    /// </summary>
    public override void Pickup(PlayerObject picker, float duration = 0.5f)
    {
        boxCollider.enabled = false;
        pickTrigger.enabled = false;
        this.picker = picker;
        laser.SetActive(true);
        missileBody.isKinematic = true;
        transform.parent = picker.playerRoot.transform;
        transform.localPosition = holdPosition.position;
        transform.localRotation = Quaternion.Euler(holdPosition.rotation);
        transform.localScale = holdPosition.scale;
        faction = picker.ally;

        if (picker.IsMajor())
        {
            zoomCamera.ZoomOut(picker, zoomLevel, cameraSmoothTime);
            calledCameraZoomAndNotDone = true;
        }
    }

    /// <summary>
    /// Counts as owned from pickup until OnEnable switches pickTrigger back on, which covers the
    /// whole flight.
    /// </summary>
    public override bool HasOwner()
    {
        return !pickTrigger.enabled;
    }

    /// <summary>
    /// The target is ignored; the missile flies along its own current forward.
    /// </summary>
    public override void Launch(Vector3 launchPosition, Transform target)
    {
        Launch(launchPosition, transform.forward);
    }

    /// <summary>
    /// Does not start the base launch coroutines; motion comes from Update once explosionDetector
    /// is active. The picker is pushed along the missile's negative up axis with the knockback
    /// force, and the box collider is turned back on for the flight.
    /// </summary>
    public override void Launch(Vector3 launchPosition, Vector3 direction)
    {
        launched = true;
        laser.SetActive(false);
        missleTrail.SetActive(true);
        Instantiate(launchSoundPrefab);
        flyingSound.Play();
        fume.Play();
        Debug.Log("Before Launch: " + transform.position);
        transform.parent = originalParent;
        transform.localScale = defaultScale;

        Debug.Log("After Launch: " + transform.position);
        collisionDetector.gameObject.SetActive(true);
        explosionDetector.gameObject.SetActive(true);
        picker.playerRoot.HitWithObject(this, -transform.up * knockback, magicNumber, 0.2f);
        boxCollider.enabled = true;
    }

    /// <summary>
    /// In flight it moves launchSpeed units per second along forward, for example 200 × 0.016 s ≈
    /// 3.2 units in a 60 fps frame, and deactivates itself after maxAirborneTime, which recycles it
    /// through OnDisable. While held, it copies the parent's facing with pitch set to zero.
    /// </summary>
    protected virtual void Update()
    {
        if (explosionDetector.gameObject.activeSelf)
        {
            transform.position += transform.forward * launchSpeed * Time.deltaTime;
            travelDuration += Time.deltaTime;
            if(travelDuration > maxAirborneTime)
            {
                gameObject.SetActive(false);
            }
        }
        else if(!pickTrigger.enabled)
        {
            transform.forward = transform.parent.forward;
            Vector3 newEuler = transform.eulerAngles;
            newEuler.x = 0;
            transform.rotation = Quaternion.Euler(newEuler);
        }
    }

    /// <summary>
    /// Routes detector events: the explosion detector tracks blast range, and the collision
    /// detector handles direct contact.
    /// </summary>
    public void Notify(TriggerDetector detector, Collider other, TriggerEvent eventType)
    {
        if(detector == explosionDetector)
        {
            ProcessTarget(other, eventType);
            return;
        }

        if(detector == collisionDetector)
        {
            CheckCollision(other, eventType);
        }
    }

    /// <summary>
    /// Any event type from the collision detector counts, so touching a player of another faction
    /// adds that player and detonates at once; allies pass through.
    /// </summary>
    protected virtual void CheckCollision(Collider other, TriggerEvent eventType)
    {
        PlayerAPRRoot target = GetTargetPlayer(other);
        if(target != null && target.ally != faction)
        {
            AddTarget(target);
            Detonate();
        }

    }

    /// <summary>
    /// Enter and exit keep targets in step with the players inside blast range; stay is ignored.
    /// </summary>
    protected virtual void ProcessTarget(Collider other,TriggerEvent eventType)
    {
        PlayerAPRRoot target = GetTargetPlayer(other);

        if(target == null)
        {
            return;
        }

        switch (eventType)
        {
            case TriggerEvent.enter:
                AddTarget(target);
                break;
            case TriggerEvent.exit:
                RemoveTarget(target);
                break;
            case TriggerEvent.stay:
                break;
        }
    }

    /// <summary>
    /// An APR part climbs its parents while their names still contain APR and returns the root only
    /// if the climb stops on APR_Root; a chain that leaves the APR names first returns null.
    /// </summary>
    private PlayerAPRRoot GetTargetPlayer(Collider other)
    {
        if (other.gameObject.name.Contains("APR"))
        {
            if (other.gameObject.name == "APR_Root")
            {
                return other.gameObject.GetComponent<PlayerAPRRoot>();
            } else
            {
                GameObject parent = other.gameObject.transform.parent.gameObject;
                while (parent.name != "APR_Root" && parent.name.Contains("APR"))
                {
                    parent = parent.transform.parent.gameObject;
                }

                if(parent.name == "APR_Root")
                {
                    return parent.GetComponent<PlayerAPRRoot>();
                }
            }
        }

        return null;
    }

    private void AddTarget(PlayerAPRRoot target)
    {
        if (target == null) {
            return;
        }

        if (!targets.Contains(target))
        {
            targets.Add(target);
        }
    }

    private void RemoveTarget(PlayerAPRRoot target)
    {
        if(target == null)
        {
            return;
        }
        if (targets.Contains(target))
        {
            targets.Remove(target);
        }
    }

    /// <summary>
    /// Left empty so the base trigger damage and death-trigger recycling do not run; hits come only
    /// through the detectors.
    /// </summary>
    protected override void OnTriggerEnter(Collider other)
    {
    }

    /// <summary>
    /// Each tracked player gets a flat push away from the blast with 0.3 added upward. Enemies take
    /// the full force and are credited to this missile and faction, while allies take half and have
    /// their attacker cleared. With force 200 and an enemy straight along z, the push is (0, 60,
    /// 200). Deactivating at the end runs OnDisable, which recycles the missile.
    /// </summary>
    public virtual void Detonate()
    {
        flyingSound.Stop();
        missleTrail.SetActive(false);
        Instantiate(explosionEffect).transform.position = transform.position;
        for (int i = 0; i < targets.Count; i++)
        {
            if (targets[i] == null)
            {
                continue;
            }
            Vector3 forceDir = targets[i].transform.position - transform.position;
            forceDir.y = 0;
            forceDir.Normalize();
            forceDir.y = 0.3f;
            if(targets[i].ally == faction)
            {
                targets[i].HitWithObject(this, forceDir * force / 2, magicNumber, 1f);
                targets[i].attacker = null;
                targets[i].attackerFaction = 0;
            } else
            {
                targets[i].HitWithObject(this, forceDir * force, magicNumber, 1f);
                targets[i].attacker = this;
                targets[i].attackerFaction = faction;
            }
        }

        if (picker && picker.IsMajor() && calledCameraZoomAndNotDone)
        {
            zoomCamera.ZoomIn();
            calledCameraZoomAndNotDone = false;
        }

        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Does not call the base version. Resets flight time and targets, hands the missile back to
    /// the pool, and zooms the camera back in if a zoom-out is still pending, for example when the
    /// missile timed out instead of exploding.
    /// </summary>
    protected override void OnDisable()
    {
        boxCollider.enabled = true;
        travelDuration = 0f;
        targets.Clear();
        MagicRecycle();
        if (calledCameraZoomAndNotDone && zoomCamera != null)
        {
            zoomCamera.ZoomIn();
            calledCameraZoomAndNotDone = false;
        }
    }

    protected virtual void MagicRecycle()
    {
        SceneObjectPool<MapObjectPool, MapObject>.Instance.Recycle(this);
    }

    /// <summary>
    /// Also skips the base version and resets only the missile parts: detectors off so Update stays
    /// idle, and pickTrigger on so the missile reads as unowned.
    /// </summary>
    protected override void OnEnable()
    {
        explosionDetector.gameObject.SetActive(false);
        collisionDetector.gameObject.SetActive(false);
        laser.SetActive(false);
        pickTrigger.enabled = true;
        missileBody.isKinematic = false;
        missleTrail.SetActive(false);
    } 
}
