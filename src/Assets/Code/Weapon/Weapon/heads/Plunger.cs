/*
 * Implements a melee weapon that is picked up and then launched forward. If it touches a body part
 * of a player from another nonzero faction in flight, it sticks to that player's head and stuns
 * them. It then loops the weapon-art frames on their joints for weaponArtDuration seconds,
 * detaches, and recycles itself into the weapon pool. The flags launched, isAttacking, airborne
 * and isUsingWeaponArt carry state between Launch, the flight coroutine and OnTriggerEnter. A
 * trigger hit sets isUsingWeaponArt, which ends the flight loop. RecoverState, or the end of the
 * weapon art, clears the flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  plunger
///  Delivers a short yet impactful special punch. It can be fired in one piece when an enemy is within range, isolated from the body with the shaft, to attack it.
/// </summary>
public class Plunger : MeleeWeapon
{
    [SerializeField] protected Collider handleCollider;
    [SerializeField] protected Collider headCollider;
    [SerializeField] private Collider detectionTrigger;
    public AudioSource pullOffAudio;
    public AudioSource stickAudio;
    #region data
    /// <summary>
    /// Cleared at each pickup and set 6 seconds after the pickup pose ends.
    /// </summary>
    public bool shouldLaunch;

    // old transform
    private Vector3 originalHandlePos;
    private Quaternion originalHandleRot;

    // sure hold its apr user for better bonding
    protected PlayerObject user;
    /// <summary>
    /// True from the trigger hit until the weapon art finishes; it stops the flight loop and blocks
    /// further hits.
    /// </summary>
    protected bool isUsingWeaponArt = false;
    private bool launched = false;

    // launch props
    private Vector3 launchDirection;
    private bool isLaunching = false;

    /// <summary>
    /// Seconds the target stays stuck. This is separate from the per-frame seconds in
    /// weaponData.weaponArtDuration.
    /// </summary>
    [SerializeField] private float weaponArtDuration = 3f;
    #endregion

    #region unity
    protected override void Start()
    {
        // Replaces whatever weaponData held, and also brings in WarHammerData's attack and pickup
        // frames.
        weaponData = new PlungerData();

        this.attackRange = 7;
        this.magicNumber = Random.Range(43f, 9999999f);

        this.originalHandlePos = handleCollider.gameObject.transform.localPosition;
        this.originalHandleRot = handleCollider.gameObject.transform.localRotation;
        this.transform.localScale = Vector3.one;
    }
    /// <summary>
    /// Undoes the collider changes made by the weapon art, so a disable mid-art does not leave the
    /// colliders as triggers or switched off.
    /// </summary>
    protected virtual void OnDisable()
    {
        headCollider.isTrigger = false;
        handleCollider.isTrigger = false;
        headCollider.enabled = true;
        handleCollider.enabled = true;
        detectionTrigger.enabled = true;

    }

    /// <summary>
    /// Clears every state flag and re-enables both colliders. It is called when a flight ends
    /// without sticking to anyone.
    /// </summary>
    protected virtual void RecoverState()
    {
        isUsingWeaponArt = false;
        launched = false;
        isLaunching = false;
        equipped = false;
        airborne = false;
        _isAttacking = false;
        this.handleCollider.enabled = true;
        this.headCollider.enabled = true;
    }
    #endregion



    #region pickup
    public override bool Pickup(PlayerObject picker, float duration = 0.5f)
    {
        // hasOwner also counts weapon art and flight, so the plunger cannot be taken while stuck
        // to a target or airborne. In that case the method returns false.
        bool flag = hasOwner();
        if (flag)
            return !flag;

        flag = base.Pickup(picker, duration);
        if (flag)
        {
            handleCollider.enabled = false;
            this.user = picker;
        }

        return flag;
    }

    protected override IEnumerator _Pickup(ConfigurableJoint[] aprjoints)
    {
        shouldLaunch = false;
        // Yielding the base coroutine waits out the whole pickup pose before the holder is told to
        // keep standing.
        yield return base._Pickup(aprjoints);
        user.APRController.KeepStanding();
        StartCoroutine(CheckShouldLaunch());
    }

    protected virtual IEnumerator CheckShouldLaunch()
    {
        yield return new WaitForSeconds(6f);
        shouldLaunch = true;
    }

    public override bool hasOwner()
    {
        if (isAttacking || isUsingWeaponArt || equipped || airborne)
            return true;
        return false;
    }
    #endregion


    #region trigger
    protected override void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == GameLayer.GetLayer(LayerType.SceneObjectDeathTrigger))
        {
            SceneObjectPool<MeleeWeaponPool, MeleeWeapon>.Instance.Recycle(this);
            return;
        }

        // A hit counts only during a launch that has not yet stuck to anyone.
        if (!this.isAttacking)
            return;
        if (this.isUsingWeaponArt)
            return;
        if (!this.launched)
            return;

        if (this.isLaunching)
            return;
        if (other.gameObject.name.Contains("APR"))
        {
            // Check
            var playerRoot = GameUtility.FindAPRRootFromPart(other.gameObject).GetComponent<PlayerAPRRoot>();
            // Faction 0 on either side never sticks; otherwise the ally values must differ. For
            // example, faction 1 against ally 2 sticks, but 1 against 1 does not.
            if (playerRoot.ally != this.faction && this.faction != 0 && playerRoot.ally != 0)
            {
                // Enter effect
                this.isUsingWeaponArt = true;
                StartCoroutine(UseWeaponArt(playerRoot));
            }
        }
    }
    #endregion
    #region weapon art
    // Spin the plunger for a while to make other APR blind

    private readonly Vector3 waHandlePos = new Vector3(0.38f, 0.08f, 3.45f);
    private readonly Quaternion waHandleRot = Quaternion.Euler(-96.18f, 10.61f, 174.6f);
    /// <summary>
    /// Stuns the target: it stops the target's attacks and agent, makes it walk randomly, and shows
    /// its stun image. The plunger is pinned to the target's head while the weapon-art frames drive
    /// the target's joints. Afterward the target is restored and the plunger is recycled.
    /// </summary>
    protected virtual IEnumerator UseWeaponArt(PlayerAPRRoot playerRoot)
    {
        this.isAttacking = true;
        this.isUsingWeaponArt = true;
        airborne = false;
        float waDuration = weaponArtDuration;
        triggerBody.isKinematic = true;

        APRController targetController = playerRoot.playerObject.gameObject.GetComponent<APRController>();
        playerRoot.playerObject.canAttack = false;
        playerRoot.playerObject.randomWalk = true;
        playerRoot.stunImg.gameObject.SetActive(true);
        playerRoot.playerObject.GetAgent().enabled = false;
        headCollider.isTrigger = true;
        handleCollider.isTrigger = true;
        headCollider.enabled = false;
        handleCollider.enabled = false;
        detectionTrigger.enabled = false;
        WhenPlungerStick();

        // One frame passes before the KO stun display is shown; ally 1 passes true and any other
        // ally passes false.
        yield return null;
        if (playerRoot.ally == 1)
        {
            if (KOView.instance)
                KOView.instance.ShowStun(playerRoot.transform, new Vector3(0, 200, 0), true);
        }
        else
        {
            if (KOView.instance)
                KOView.instance.ShowStun(playerRoot.transform, new Vector3(0, 200, 0), false);
        }

        Transform handleTrans = handleCollider.gameObject.transform;
        pivot.parent = targetController.GetARPHead().transform;

        pivot.localPosition = Vector3.zero;
        pivot.localRotation = Quaternion.Euler(Vector3.zero);

        handleTrans.localPosition = waHandlePos;
        handleTrans.localRotation = waHandleRot;

        ConfigurableJoint[] targetJoints = targetController.GetJoints();

        // Calc total wa duration
        float sum = 0f;
        // One pass over PlungerData's two frames takes 0.5 + 0.5 = 1 second.
        for (int i = 0; i < this.weaponData.weaponArtDuration.Count; i++)
        {
            sum += this.weaponData.weaponArtDuration[i];
        }
        playerRoot.attacker = user;
        playerRoot.attackerFaction = user.ally;
        // spin for <duration> secends
        while (waDuration > 0)
        {
            // Each pass plays every frame and then subtracts the pass total. With
            // weaponArtDuration 3 and 1 second per pass, three passes run. With no frames the
            // total is 0, so waDuration never falls.
            for (int i = 0; i < this.weaponData.weaponArt.Count; i++)
            {
                // Fix weapon art pos
                handleTrans.localPosition = waHandlePos;
                handleTrans.localRotation = waHandleRot;
                for (int j = 0; j < this.weaponData.weaponArt[i].Length; j++)
                {
                    if (this.weaponData.weaponArt[i][j] != null)
                    {
                        targetJoints[j].targetRotation = this.weaponData.weaponArt[i][j].data;
                    }
                }
                yield return new WaitForSeconds(this.weaponData.weaponArtDuration[i]);
            }
            waDuration -= sum;
            yield return null;
        }

        // spin end
        pivot.parent = playerRoot.playerObject.launchPosition;
        pivot.position = playerRoot.playerObject.launchPosition.position;


        if (KOView.instance)
            KOView.instance.HideStun();

        playerRoot.playerObject.APRController.KeepStanding();
        yield return null;



        triggerBody.isKinematic = false;

        yield return null;

        pivot.parent = originalParent;
        handleTrans.localPosition = originalHandlePos;
        handleTrans.localRotation = originalHandleRot;
        handleTrans.localScale = new Vector3(1.4f, 1.35f, 1.4f);
        transform.localScale = Vector3.one;

        playerRoot.stunImg.gameObject.SetActive(false);
        playerRoot.playerObject.GetAgent().enabled = true;
        playerRoot.playerObject.canAttack = true;
        playerRoot.playerObject.randomWalk = false;

        // After a one-second delay the plunger re-arms its detection trigger and clears its attack
        // flags. It then plays the pull-off sound and goes back to the pool.
        yield return new WaitForSeconds(1f);
        playerRoot.attacker = user;
        playerRoot.attackerFaction = user.ally;
        detectionTrigger.enabled = true;
        isAttacking = false;
        launched = false;
        isUsingWeaponArt = false;
        triggerBody.isKinematic = false;
        WhenPlungerPullOff();
        SceneObjectPool<MeleeWeaponPool, MeleeWeapon>.Instance.Recycle(this);

    }

    /// <summary>
    /// Flattens the aim toward the target. A target offset of (3, 4, 0) normalizes to (0.6, 0.8,
    /// 0), loses Y to become (0.6, 0, 0), and renormalizes to (1, 0, 0). Returns 1 second whatever
    /// the launch frames sum to.
    /// </summary>
    public override float Launch(ConfigurableJoint[] aprjoints, Transform launchPosition, Transform target)
    {
        this.launched = true;
        this.transform.parent = this.originalParent;
        this.transform.rotation = this.originalHandleRot;
        this.gameObject.transform.position = launchPosition.position;

        this.isAttacking = true;
        this.launchDirection = target.position - this.transform.position;
        this.launchDirection.Normalize();
        this.launchDirection.y = 0;
        this.launchDirection.Normalize();
        base.Launch(aprjoints, launchPosition, target);
        this.transform.localScale = Vector3.one;
        return 1f;
    }
    /// <summary>
    /// The normalized direction is replaced by the holder's forward with Y set to 0.2, so the
    /// plunger rises slightly. Forward (0, 0, 1) gives (0, 0.2, 1), about 1.02 long, so at
    /// launchSpeed 50 it moves about 51 units a second.
    /// </summary>
    public override float Launch(ConfigurableJoint[] aprjoints, Transform launchPosition, Vector3 direction)
    {
        this.launched = true;
        this.transform.parent = this.originalParent;
        this.transform.rotation = this.originalHandleRot;
        this.gameObject.transform.position = launchPosition.position;

        this.isAttacking = true;
        this.launchDirection = direction;
        this.launchDirection.Normalize();
        this.launchDirection.y = 0;
        this.launchDirection.Normalize();
        // This 0.15 second limit stays on the instance and also applies to later launches toward a
        // target. At 51 units a second for 0.15 seconds, the flight covers about 7.6 units.
        this.maxAirborneTime = 0.15f;
        this.launchDirection = new Vector3(this.user.playerRoot.transform.forward.x, 0.2f, this.user.playerRoot.transform.forward.z);
        base.Launch(aprjoints, launchPosition, direction);
        Debug.Log("launch");
        this.transform.localScale = Vector3.one;
        return 1f;
    }
    protected override IEnumerator _Launch(ConfigurableJoint[] aprjoints)
    {
        for (int i = 0; i < weaponData.launch.Count; i++)
        {
            for (int j = 0; j < weaponData.launch[i].Length; j++)
            {
                if (weaponData.launch[i][j] != null)
                {
                    aprjoints[j].targetRotation = weaponData.launch[i][j].data;
                }
            }
            yield return new WaitForSeconds(weaponData.launchDuration[i]);
        }
        equipped = false;

        airborne = true;

        user.APRController.KeepStanding();
        float airborneDuration = maxAirborneTime;
        triggerBody.isKinematic = true;
        airborne = true;
        isLaunching = false;
        while (airborneDuration > 0 && airborne && !isUsingWeaponArt)
        {
            triggerBody.transform.position += launchDirection * (launchSpeed * Time.deltaTime);
            yield return null;
            airborneDuration -= Time.deltaTime;
        }

        // A miss drops the plunger under physics and resets its state; after a hit, UseWeaponArt
        // handles the cleanup.
        if (!isUsingWeaponArt)
        {
            triggerBody.isKinematic = false;
            RecoverState();
        }
        airborne = false;
    }
    #endregion








    private void WhenPlungerPullOff()
    {
        pullOffAudio.Play();
    }

    private void WhenPlungerStick()
    {
        stickAudio.Play();
    }
}
