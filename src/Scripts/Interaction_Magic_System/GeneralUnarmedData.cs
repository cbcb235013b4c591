/// <summary>
/// Builds the joint pose tables for unarmed actions at construction: a four-frame punch and a
/// one-frame pickup. Each frame is a 13-slot JointData array indexed by joint. Only some slots get
/// a Quaternion target, and the rest stay null. Each frame list is filled alongside a list of
/// durations in the same order, so the nth frame sits at the same position as the nth duration.
/// </summary>
public class GeneralUnarmedData : UnarmedData
{
    public GeneralUnarmedData() : base()
    {
        // Both helpers call Add on lists inherited from UnarmedData, so those lists must already
        // exist when the base constructor returns.
        AddPunchData();
        AddPickupData();
    }

    private void AddPunchData()
    {
        // First punch frame: only slots 3 and 5 get targets. The explicit null assignments just
        // spell out the array defaults, which keeps all 13 slots visible.
        JointData[] r_joint1 = new JointData[13];
        r_joint1[0] = null;
        r_joint1[1] = null;
        r_joint1[2] = null;
        r_joint1[3] = new JointData(new UnityEngine.Quaternion(-0.37f, -0.91f, -0.1f, 1.0f));
        r_joint1[4] = null;
        r_joint1[5] = new JointData(new UnityEngine.Quaternion(0.66f, -0.49f, -0.23f, 1.0f));
        r_joint1[6] = null;
        r_joint1[7] = null;
        r_joint1[8] = null;
        r_joint1[9] = null;
        r_joint1[10] = null;
        r_joint1[11] = null;
        r_joint1[12] = null;
        punch.Add(r_joint1);

        // The second frame also fills slots 1, 2, 4 and 6. The fourth frame repeats slot 2 and
        // gives slot 1 the opposite y sign.
        JointData[] r_joint2 = new JointData[13];
        r_joint2[0] = null;
        r_joint2[1] = new JointData(new UnityEngine.Quaternion(0.0f, 0.35f, 0.0f, 1.0f));
        r_joint2[2] = new JointData(new UnityEngine.Quaternion(0.0f, 0.25f, 0.0f, 1.0f));
        r_joint2[3] = new JointData(new UnityEngine.Quaternion(0.75f, -0.82f, 0.85f, 1.0f));
        r_joint2[4] = new JointData(new UnityEngine.Quaternion(0.32f, 0.0f, 0.27f, 1.0f));
        r_joint2[5] = new JointData(new UnityEngine.Quaternion(1.64f, 0.63f, 0.91f, 1.0f));
        r_joint2[6] = new JointData(new UnityEngine.Quaternion(-0.15f, 0.0f, -0.27f, 1.0f));
        r_joint2[7] = null;
        r_joint2[8] = null;
        r_joint2[9] = null;
        r_joint2[10] = null;
        r_joint2[11] = null;
        r_joint2[12] = null;
        punch.Add(r_joint2);

        JointData[] r_joint3 = new JointData[13];
        r_joint3[0] = null;
        r_joint3[1] = null;
        r_joint3[2] = null;
        r_joint3[3] = new JointData(new UnityEngine.Quaternion(-0.2f, -0.04f, 0.16f, 1.0f));
        r_joint3[4] = null;
        r_joint3[5] = new JointData(new UnityEngine.Quaternion(-0.86f, -0.65f, -0.42f, 1.0f));
        r_joint3[6] = null;
        r_joint3[7] = null;
        r_joint3[8] = null;
        r_joint3[9] = null;
        r_joint3[10] = null;
        r_joint3[11] = null;
        r_joint3[12] = null;
        punch.Add(r_joint3);

        JointData[] r_joint4 = new JointData[13];
        r_joint4[0] = null;
        r_joint4[1] = new JointData(new UnityEngine.Quaternion(0.0f, -0.35f, 0.0f, 1.0f));
        r_joint4[2] = new JointData(new UnityEngine.Quaternion(0.0f, 0.25f, 0.0f, 1.0f));
        r_joint4[3] = new JointData(new UnityEngine.Quaternion(-1.23f, -1.65f, -2.22f, 1.0f));
        r_joint4[4] = new JointData(new UnityEngine.Quaternion(-0.43f, 0.0f, 0.64f, 1.0f));
        // Slot 5 reuses the exact values of slot 5 in the third frame.
        r_joint4[5] = new JointData(new UnityEngine.Quaternion(-0.86f, -0.65f, -0.42f, 1.0f));
        r_joint4[6] = new JointData(new UnityEngine.Quaternion(-0.18f, -0.14f, -0.11f, 1.0f));
        r_joint4[7] = null;
        r_joint4[8] = null;
        r_joint4[9] = null;
        r_joint4[10] = null;
        r_joint4[11] = null;
        r_joint4[12] = null;
        punch.Add(r_joint4);

        // These are four durations for the four frames above, totalling 0.1 + 0.15 + 0.1 + 0.15 =
        // 0.5 seconds. Adding a frame without a duration would leave the two lists at different
        // lengths.
        punchDuration.Add(0.1f);
        punchDuration.Add(0.15f);
        punchDuration.Add(0.1f);
        punchDuration.Add(0.15f);
    }

    private void AddPickupData()
    {
        JointData[] joints = new JointData[13];
        joints[0] = null;
        joints[1] = new JointData(new UnityEngine.Quaternion(-0.32f, 0f, 0f, 1f));
        joints[2] = null;
        joints[3] = new JointData(new UnityEngine.Quaternion(1.04f, -0.18f, 0.45f, 1f));
        joints[4] = null;
        joints[5] = null;
        joints[6] = null;
        joints[7] = null;
        joints[8] = null;
        joints[9] = null;
        joints[10] = null;
        joints[11] = null;
        joints[12] = null;
        pickup.Add(joints);

        // One pickup frame with a 0.5-second duration, matching the single entry added to pickup.
        pickupDuration.Add(0.5f);
    }

    private void AddLaunchData()
    {
        JointData[] joints = new JointData[13];
    }
}
