/*
 * Base for melee weapons that animate their holder's ragdoll through ConfigurableJoint target
 * rotations. Pickup attaches the weapon's pivot to the picker's weapon position and plays the
 * pickup frames. The attack and launch methods start coroutines that play frames from weaponData.
 * They return the summed seconds, so the caller knows how long the move lasts. Every frame loop
 * sets joint j from slot j of frame i, skips null slots, then waits the i-th duration. So
 * weaponData must be set before these calls, and each duration list must cover its frame list. The
 * equipped, airborne and isAttacking flags gate Pickup and the light attack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class MeleeWeapon : Equipment
{
    [SerializeField] protected Transform pivot;
    [SerializeField] protected Rigidbody triggerBody;
    public enum MeleeWeaponType { Plunger, GoldEgg, SeveredLimb }

    public WeaponData weaponData;

    public int faction;

    #region data
    public float attackRange { get; protected set; }
    protected float magicNumber;
    [SerializeField] protected float launchSpeed = 50f;
    protected bool equipped = false;
    protected bool _isAttacking = false;
    public bool isAttacking { get { return _isAttacking; } protected set { _isAttacking = value; } }
    protected bool airborne = false;
    [SerializeField] protected float maxAirborneTime = 2f;
    protected Transform originalParent;

    public MeleeWeaponType meleeWeaponType;
    #endregion
    #region unity
    protected virtual void Start()
    {
        // Recorded so the pivot can be reparented back after it has been moved onto a player.
        originalParent = pivot.parent;
    }
    #endregion
    #region public
    public virtual float GetUUID()
    {
        return magicNumber;
    }
    /// <summary>
    /// Equipping is just a pickup; a refused pickup is ignored here.
    /// </summary>
    public override void Equip(PlayerObject wearer)
    {
        this.Pickup(wearer);
    }
    public override void Unequip(PlayerObject wearer)
    {

    }
    #endregion
    #region unity
    protected virtual void OnTriggerEnter(Collider other)
    {

    }
    protected virtual void OnTriggerStay(Collider other)
    {

    }
    #endregion
    #region weapon pickup
    public virtual bool hasOwner()
    {
        return equipped || isAttacking;
    }



    /// <summary>
    /// Refuses while the weapon is already held or in flight. The body goes kinematic, so physics
    /// does not pull the weapon off the hand it is parented to.
    /// </summary>
    public virtual bool Pickup(PlayerObject picker, float duration = 0.5f)
    {
        if (equipped)
            return false;
        if (airborne)
            return false;
        equipped = true;
        pivot.parent = picker.weaponPosition;
        pivot.position = picker.weaponPosition.position;
        // Zeroing local position and rotation seats the pivot on weaponPosition's origin and axes.
        pivot.localPosition = Vector3.zero;
        pivot.localRotation = Quaternion.Euler(Vector3.zero);
        triggerBody.isKinematic = true;
        StartCoroutine(_Pickup(picker.APRController.GetJoints()));
        return true;
    }
    /// <summary>
    /// Returns the total seconds of the pickup frames; WarHammerData's single frame gives 0.5.
    /// </summary>
    public virtual float GetPickupDuration()
    {
        float sum = 0f;
        for (int i = 0; i < weaponData.pickupDuration.Count; i++)
        {
            sum += weaponData.pickupDuration[i];
        }
        return sum;
    }
    protected virtual IEnumerator _Pickup(ConfigurableJoint[] aprjoints)
    {
        for (int i = 0; i < weaponData.pickup.Count; i++)
        {
            for (int j = 0; j < weaponData.pickup[i].Length; j++)
            {
                if (weaponData.pickup[i][j] != null)
                {
                    aprjoints[j].targetRotation = weaponData.pickup[i][j].data;
                }
            }
            yield return new WaitForSeconds(weaponData.pickupDuration[i]);
        }

    }
    #endregion
    #region use weapon
    /// <summary>
    /// Returns 0 and starts nothing if a swing is already running. Otherwise it returns the frame
    /// total, 0.5 seconds for WarHammerData's four frames. isAttacking stays true until the
    /// coroutine finishes.
    /// </summary>
    public virtual float RightHandLightAttack(ConfigurableJoint[] aprjoints)
    {
        if (isAttacking)
            return 0f;
        isAttacking = true;

        float sum = 0f;
        for (int i = 0; i < weaponData.rightHandAttackDuration.Count; i++)
        {
            sum += weaponData.rightHandAttackDuration[i];
        }
        StartCoroutine(_RightHandLightAttack(aprjoints));
        return sum;
    }
    protected virtual IEnumerator _RightHandLightAttack(ConfigurableJoint[] aprjoints)
    {
        for (int i = 0; i < weaponData.rightHandAttack.Count; i++)
        {
            for (int j = 0; j < weaponData.rightHandAttack[i].Length; j++)
            {
                if (weaponData.rightHandAttack[i][j] != null)
                    aprjoints[j].targetRotation = weaponData.rightHandAttack[i][j].data;
            }
            yield return new WaitForSeconds(weaponData.rightHandAttackDuration[i]);
        }
        isAttacking = false;
    }
    #endregion
    #region launch weapon
    /// <summary>
    /// Plays nothing; it only reports the light attack's total duration.
    /// </summary>
    public virtual float RightHandHeavyAttack(ConfigurableJoint[] aprjoints)
    {
        float sum = 0f;
        for (int i = 0; i < weaponData.rightHandAttackDuration.Count; i++)
        {
            sum += weaponData.rightHandAttackDuration[i];
        }
        return sum;

    }
    /// <summary>
    /// Sums the launch frame seconds, 0.1 for PlungerData, and starts the pose coroutine.
    /// </summary>
    public virtual float Launch(ConfigurableJoint[] aprjoints, Transform launchPosition, Vector3 direction)
    {
        float sum = 0f;
        for (int i = 0; i < weaponData.launchDuration.Count; i++)
        {
            sum += weaponData.launchDuration[i];
        }
        StartCoroutine(_Launch(aprjoints));
        return sum;
    }
    public virtual float Launch(ConfigurableJoint[] aprjoints, Transform launchPosition, Transform target)
    {
        float sum = 0f;
        for (int i = 0; i < weaponData.launchDuration.Count; i++)
        {
            sum += weaponData.launchDuration[i];
        }
        StartCoroutine(_Launch(aprjoints));
        return sum;
    }
    protected virtual IEnumerator _Launch(ConfigurableJoint[] aprjoints)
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
        // After the last frame the weapon is no longer held, and physics takes it over.
        equipped = false;
        triggerBody.isKinematic = false;
    }
    #endregion
}
