/*
 * Fills the inherited WeaponData lists with a four-frame right-hand swing and a one-frame pickup
 * pose. Each frame is a 13-slot array whose slot positions must match the joint order of the array
 * it is applied to, because MeleeWeapon sets joint j from slot j. Null slots leave a joint's
 * target as it was. Subclasses such as PlungerData inherit these entries because this constructor
 * runs before theirs.
 */
using UnityEngine;

public class WarHammerData : WeaponData
{

    public WarHammerData()
    {
        // This call is to a private method, so it always binds to WarHammerData's own method. That
        // holds even on a PlungerData instance that declares a private method of the same name.
        AddRightHandLightAttackData();
        AddPickupData();
    }

    private void AddRightHandLightAttackData()
    {
        // Wind-up frame. Only slots 1, 3, 4, 5 and 6 carry targets, so every other joint keeps
        // whatever the previous move left. Slot 6 holds the same rotation in all four frames, so
        // that joint stays fixed through the swing.
        JointData[] attackData00 = new JointData[]{null,
                                                               new JointData(new Quaternion(-0.05f,-0.22f,0,1)),
                                                               null,
                                                               new JointData(new Quaternion(-0.62f,-2.35f,-0.26f,1)),
                                                               new JointData(new Quaternion(0.04f,-0.29f,0.36f,1)),
                                                               new JointData(new Quaternion(0.01f,-0.83f,-0.5f,1)),
                                                               new JointData(new Quaternion(-0.15f,0f,-0.27f,1)),
                                                               null,
                                                               null,
                                                               null,
                                                               null,
                                                               null,
                                                               null};

        // Middle frame; attackData03 repeats these exact values, so the swing passes back through
        // this pose.
        JointData[] attackData01 = new JointData[]{null,
                                                               new JointData(new Quaternion(0,0.14f,0,1)),
                                                               null,
                                                               new JointData(new Quaternion(-0.11f,-1.18f,0.83f,1)),
                                                               new JointData(new Quaternion(-0.18f,-0.13f,0.45f,1)),
                                                               new JointData(new Quaternion(0.71f,-0.48f,-0.28f,1)),
                                                               new JointData(new Quaternion(-0.15f,0f,-0.27f,1)),
                                                               null,
                                                               null,
                                                               null,
                                                               null,
                                                               null,
                                                               null};

        // Third frame; slot 5 takes its largest values of the sequence here.
        JointData[] attackData02 = new JointData[]{null,
                                                               new JointData(new Quaternion(0,0.29f,0,1)),
                                                               null,
                                                               new JointData(new Quaternion(0.31f,-1.09f,1.31f,1)),
                                                               new JointData(new Quaternion(-0.81f,-0.24f,0.26f,1)),
                                                               new JointData(new Quaternion(-2.89f,-1.85f,0.55f,1)),
                                                               new JointData(new Quaternion(-0.15f,0f,-0.27f,1)),
                                                               null,
                                                               null,
                                                               null,
                                                               null,
                                                               null,
                                                               null};

        // Has the same values as attackData01, so the sequence runs 00, 01, 02, 01.
        JointData[] attackData03 = new JointData[]{null,
                                                               new JointData(new Quaternion(0,0.14f,0,1)),
                                                               null,
                                                               new JointData(new Quaternion(-0.11f,-1.18f,0.83f,1)),
                                                               new JointData(new Quaternion(-0.18f,-0.13f,0.45f,1)),
                                                               new JointData(new Quaternion(0.71f,-0.48f,-0.28f,1)),
                                                               new JointData(new Quaternion(-0.15f,0f,-0.27f,1)),
                                                               null,
                                                               null,
                                                               null,
                                                               null,
                                                               null,
                                                               null};

        // Frames play in list order, each held for the duration at the same index.
        rightHandAttack.Add(attackData00);
        rightHandAttack.Add(attackData01);
        rightHandAttack.Add(attackData02);
        rightHandAttack.Add(attackData03);
        // The durations sum to 0.15 + 0.1 + 0.15 + 0.1 = 0.5 seconds, the value
        // RightHandLightAttack returns.
        rightHandAttackDuration.Add(0.15f);
        rightHandAttackDuration.Add(0.1f);
        rightHandAttackDuration.Add(0.15f);
        rightHandAttackDuration.Add(0.1f);
    }

    /// <summary>
    /// Builds a pickup pose that moves only two joints. The array is sized 13 to match the attack
    /// frames.
    /// </summary>
    private void AddPickupData()
    {
        JointData[] jdata = new JointData[13];
        for (int i = 0; i < jdata.Length; i++)
        {
            jdata[i] = null;
        }
        // Indexing by JointType ties these slots to that enum's values, so they must agree with
        // the joint array's order.
        jdata[(int)JointType.LeftUpperArm] = new JointData(new Quaternion(-0.2f, 0.0f, 0.0f, 1f));
        jdata[(int)JointType.LeftForeArm] = new JointData(new Quaternion(0.51f, -0.18f, 0.1f, 1f));

        pickup.Add(jdata);
        // Held 0.5 seconds, which GetPickupDuration reports and Plunger waits out before
        // KeepStanding.
        pickupDuration.Add(0.5f);
    }
}
