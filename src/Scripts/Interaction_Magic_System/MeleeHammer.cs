/*
 * Drives a thrown hammer. Launch detaches the hammer, places it at the launch point, records a
 * flat launch direction and starts a one-second spin. _Launch then applies the impulse and later
 * clears the attack state. A hit counts only once the hammer is launched and its launching phase
 * has ended. A hit on another faction's player root starts UseWeaponArt, which pushes the target
 * and, one second later, resets the hammer to an idle, faction-0 state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MeleeHammer : MeleeWeapon
{
    [SerializeField] private Transform hammerBody; // 整个锤子
    [SerializeField] private Transform controlPoint; // 控制整个锤子的转动点

    protected override void Start()
    {
        base.Start();
        weaponData = new WarHammerData();
        magicNumber = Random.Range(91f, 9999999f);
        attackRange = 6f;
    }

    protected override void OnTriggerEnter(Collider other)
    {
        // All four guards must pass. Contacts are ignored until the hammer is launched and its
        // launching phase is over, and also while a weapon art is already running.
        if (!isAttacking)
        {
            return;
        }

        if (isUsingWeaponArt)
        {
            return;
        }

        if (!launched)
        {
            return;
        }

        if (isLaunching)
        {
            return;
        }

        // check APR
        if (other.gameObject.name.Contains("APR"))
        {
            PlayerAPRRoot enemyRoot = GameUtility.FindAPRRootFromPart(other.gameObject).GetComponent<PlayerAPRRoot>();

            if (enemyRoot.ally != this.faction && this.faction != 0) // faction为0时不会造成伤害，主要是为了避免武器连续互殴
            {
                this.isUsingWeaponArt = true;
                StartCoroutine(UseWeaponArt(enemyRoot));
            }
        }
    }

    protected virtual IEnumerator UseWeaponArt(PlayerAPRRoot playerRoot)
    {
        // Flattens the push onto the horizontal plane. For an offset of (3, 4, 0), the first
        // Normalize gives (0.6, 0.8, 0), dropping y leaves (0.6, 0, 0), and the second Normalize
        // yields (1, 0, 0).
        Vector3 direction = playerRoot.transform.position - transform.position;
        direction.Normalize();
        direction.y = 0;
        direction.Normalize();
        playerRoot.HitWithObject(this, direction, magicNumber, 1f);
        playerRoot.attackerFaction = this.faction;
        yield return new WaitForSeconds(1f);
        isAttacking = false;
        equipped = false;
        launched = false;
        faction = 0;
        isUsingWeaponArt = false;
    }

    protected bool isUsingWeaponArt;
    protected bool launched;
    protected APRController currentUser;
    protected bool isLaunching;

    public override float Launch(ConfigurableJoint[] aprjoints, Transform launchPosition, Transform target)
    {
        isLaunching = true;
        launched = true;

        transform.parent = originalParent;
        gameObject.transform.position = launchPosition.position;

        isAttacking = true;
        launchDirection = target.position - transform.position;
        launchDirection.Normalize();
        launchDirection.y = 0;
        launchDirection.Normalize();

        base.Launch(aprjoints, launchPosition, target);

        StartCoroutine(Spin());
        return 1f;
    }

    protected override IEnumerator _Launch(ConfigurableJoint[] aprjoints)
    {
        yield return base._Launch(aprjoints);
        triggerBody.AddForce(launchDirection * launchSpeed, ForceMode.Impulse);

        float airDuration = maxAirborneTime;
        isLaunching = false;
        // Rotation continues while air time remains and the ground ray hits. When either stops,
        // the hammer drops its attack, equipped and launched flags and its faction.
        while (airDuration > 0 && IsGrounded())
        {
            airDuration -= Time.deltaTime;
            controlPoint.Rotate(150 * Time.deltaTime, 0, 0);
            yield return null;
        }

        isAttacking = false;
        equipped = false;
        launched = false;
        faction = 0;
    }

    protected virtual IEnumerator Spin()
    {
        // spin it
        float duration = 1f;
        // Turns controlPoint at 150 degrees per second about its local x axis for one second,
        // about 150 degrees in total, for example 60 frames of 2.5 degrees. The rotation is then
        // snapped back to identity.
        while (duration > 0f)
        {
            duration -= Time.deltaTime;
            controlPoint.Rotate(150 * Time.deltaTime, 0, 0);
            yield return null;
        }

        // set to final, HACK
        controlPoint.localRotation = Quaternion.Euler(Vector3.zero);
    }

    protected Vector3 launchDirection;

    protected virtual bool IsGrounded()
    {
        Ray ray = new Ray(transform.position, Vector3.down);
        Debug.DrawRay(transform.position, Vector3.down, Color.red);

        // The mask shifts 1 left by the ground layer index, so only ground-layer colliders within
        // 1.5 units below count.
        if(Physics.Raycast(ray, out RaycastHit info, 1.5f, 1 << GameLayer.GetLayer(LayerType.Ground)))
        {
            return true;
        }

        return false;
    }

    [SerializeField] Collider PhysicsCollider;
}
