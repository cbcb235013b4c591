/*
 * A held severed limb. Pickup subscribes two handlers to the holder's player root, applies a stat
 * bonus and sets a fixed hold pose. Either Launch overload undoes those steps before passing to
 * the base throw. While the limb is held, a hit stronger than itemDropForce or a power level above
 * powerDropLevel switches the holder into brute-force throw mode.
 */
using System.Collections;
using UnityEngine;

public class SeveredLimb : Plunger
{
    [SerializeField] protected ObjectProperty bonus;
    [SerializeField] protected float itemDropForce = 200f;
    [SerializeField] protected int powerDropLevel = 5;

    Vector3 holdPosition = new Vector3(0.53f, -3.32f,3.25f );
    Quaternion holdRotation = Quaternion.Euler(-12.19f, 1.075f,71.442f);
    Vector3 holdScale = new Vector3(2.934918f, 3.329726f,2.862901f);

    public override bool Pickup(PlayerObject picker, float duration = 0.5F)
    {
        picker.playerRoot.HitForceCalculated += OnHitWithObject;
        picker.playerRoot.PowerLevelCalculated += OnForceLevelCalculated;
        bonus.ApplyBonus(picker.data);

        headCollider.enabled = false;
        bool res = base.Pickup(picker, duration);

        // Set after base.Pickup, so this fixed pose is the one that remains.
        transform.localPosition = holdPosition;
        transform.localRotation = holdRotation;
        transform.localScale = holdScale;

        return res;
    }

    /// <summary>
    /// Overridden to yield once and do nothing, so the base launch check is not run for this item.
    /// </summary>
    protected override IEnumerator CheckShouldLaunch()
    {
        yield return null;
    }

    protected virtual void OnHitWithObject(float strength)
    {
        // The comparison is strict: with the default of 200, a strength of 250 sets the mode while
        // exactly 200 does not.
        if(strength > itemDropForce)
        {
            user.bruteForceThrowMode = true;
        }
    }

    protected virtual void OnForceLevelCalculated(int level)
    {
        if(level > powerDropLevel)
        {
            user.bruteForceThrowMode = true;
        }
    }

    protected override IEnumerator UseWeaponArt(PlayerAPRRoot playerRoot)
    {
        yield return null;
    }

    public override float Launch(ConfigurableJoint[] aprjoints, Transform launchPosition, Transform target)
    {
        // Unsubscribing here pairs with the subscriptions in Pickup. Without it, the handlers
        // would keep firing on the previous holder's root.
        user.playerRoot.PowerLevelCalculated -= OnForceLevelCalculated;
        user.playerRoot.HitForceCalculated -= OnHitWithObject;
        user.bruteForceThrowMode = false;

        isUsingWeaponArt = false;

        if(user != null)
        {
            bonus.RemoveBonus(user.GetPlayerData().Character);
        }

        headCollider.enabled = true;

        return base.Launch(aprjoints, launchPosition, target);
    }

    public override float Launch(ConfigurableJoint[] aprjoints, Transform launchPosition, Vector3 direction)
    {
        user.playerRoot.PowerLevelCalculated -= OnForceLevelCalculated;
        user.playerRoot.HitForceCalculated -= OnHitWithObject;
        user.bruteForceThrowMode = false;

        // Stop weapon art
        if (user != null)
        {
            bonus.RemoveBonus(user.data);
        }

        isUsingWeaponArt = false;

        headCollider.enabled = true;

        return base.Launch(aprjoints, launchPosition, direction);
    }

    protected override void RecoverState()
    {
        base.RecoverState();
        // Cleared after the base recovery so the limb is moved by physics again.
        triggerBody.isKinematic = false;
    }
}
