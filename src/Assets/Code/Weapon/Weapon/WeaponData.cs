/*
 * Holds a weapon's pose sequences. Each action has a list of per-joint frames and a list of
 * seconds, paired by index. The fields are readonly, so the lists themselves are fixed, but
 * subclass constructors fill them with entries. Readers index the duration list with each frame's
 * index, so it needs at least as many entries as the frame list.
 */
using System.Collections.Generic;



public class WeaponData
{
    public readonly List<JointData[]> rightHandAttack = new List<JointData[]>();
    public readonly List<float> rightHandAttackDuration = new List<float>();
    public readonly List<JointData[]> leftHandAttack = new List<JointData[]>();
    public readonly List<float> leftHandAttackDuration = new List<float>();
    public readonly List<JointData[]> drop = new List<JointData[]>();
    public readonly List<float> dropDuration = new List<float>();
    public readonly List<JointData[]> launch = new List<JointData[]>();
    public readonly List<float> launchDuration = new List<float>();
    public readonly List<JointData[]> rightHandHold = new List<JointData[]>();
    public readonly List<float> rightHandHoldDuration = new List<float>();
    public readonly List<JointData[]> leftHandHold = new List<JointData[]>();
    public readonly List<float> leftHandHoldDuration = new List<float>();
    public readonly List<JointData[]> pickup = new List<JointData[]>();
    public readonly List<float> pickupDuration = new List<float>();

    public readonly List<JointData[]> weaponArt = new List<JointData[]>();
    public readonly List<float> weaponArtDuration = new List<float>();

}
