/*
 * Holds the plunger's pose data. The WarHammerData constructor runs first, so the plunger also
 * gets its four right-hand attack frames and its pickup frame. This constructor then adds two
 * weapon-art frames and one launch frame. Each frame is an array indexed by joint and is applied
 * onto a joint array of the same order. A null slot leaves that joint's target rotation unchanged.
 */
using UnityEngine;

public class PlungerData : WarHammerData
{
    public PlungerData()
    {

        AddWeaponArtData();
        AddLaunchData();
    }

    private void AddRightHandLightAttackData()
    {
        rightHandAttack.Add(new JointData[]
        {
               null,//base
               new JointData(new Quaternion(-0.1f,0.0f,0.0f,1f)),//leftUpperArm
               null,//rightUpperArm
               new JointData(new Quaternion(0.41f,-0.59f,1.14f,1f)),//leftForeArm
               new JointData(new Quaternion(-0.11f,0.05f,0.33f,1f)),//rightForeArm
               new JointData(new Quaternion(1.01f,-0.69f,0.2f,1f)),//leftHand
               null,//rightHand
               null,//hip
               null,//chest
               null,//spine
               null,//thighs
               null,//shins
               null,
               new JointData(new Quaternion(-0.17f,-0.11f,0f,1f))//head
        });
        rightHandAttackDuration.Add(0.15f);
    }

    /// <summary>
    /// Plunger applies these to the stuck target's joints, not the wielder's. There are two 0.5
    /// second frames, so one pass of the weapon-art loop takes 1 second.
    /// </summary>
    private void AddWeaponArtData()
    {
        weaponArt.Add(new JointData[]{
            null,//base
            new JointData(new Quaternion(0.1f,0f,0f,1f)),//leftUpperArm
            null,//rightUpperArm
            new JointData(new Quaternion(1f,-0.93f,0.53f,1f)),//leftForeArm
            null,//rightForeArm
            new JointData(new Quaternion(-1f,-1.25f,-0.79f,1f)),//leftHand
            null,//rightHand
            null,//hip
            null,//chest
            null,//spine
            null,//thighs
            null,//shins
            null//head
        });
        weaponArt.Add(new JointData[]{
            null,//base
            new JointData(new Quaternion(0f,0f,0f,1f)),//leftUpperArm
            null,//rightUpperArm
            new JointData(new Quaternion(1f,-1.45f,0.78f,1f)),//leftForeArm
            new JointData(new Quaternion(0.42f,-0.63f,0.83f,1f)),//rightForeArm
            new JointData(new Quaternion(-1f,-1.49f,-0.79f,1f)),//leftHand
            new JointData(new Quaternion(-0.37f,-0.15f,-0.27f,1f)),//rightHand
            null,//hip
            null,//chest
            null,//spine
            null,//thighs
            null,//shins
            null//head
        });
        // Durations pair with the frames above by index, so one must be added for each frame.
        weaponArtDuration.Add(0.5f);
        weaponArtDuration.Add(0.5f);
    }
    /// <summary>
    /// This single frame poses the wielder before the plunger is released. The base Launch sums its
    /// duration to 0.1 seconds.
    /// </summary>
    private void AddLaunchData()
    {
        launch.Add(new JointData[]{
            null,//base
            new JointData(new Quaternion(-0.05f,0f,-0.1f,1f)),//leftUpperArm
            null,//rightUpperArm
            new JointData(new Quaternion(1.41f,-3.57f,-0.63f,1f)),//leftForeArm
            new JointData(new Quaternion(0.1f,-0.27f,0.12f,1f)),//rightForeArm
            null,//leftHand
            null,//rightHand
            null,//hip
            null,//chest
            null,//spine
            null,//thighs
            null,//shins
            null//head
        });
        launchDuration.Add(0.1f);

    }
}
