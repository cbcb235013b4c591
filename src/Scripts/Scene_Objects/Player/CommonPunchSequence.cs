/*
 * Builds a looping two-pose punch for 15 joint slots, holding each pose for 0.4 seconds. Only
 * slots 3, 4, 5, 6 and 13 receive rotations. The other slots stay null, so Play leaves those
 * joints at their current target while this sequence runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class CommonPunchSequence : APRActionSequence
{
    static int jointCount = 15;
    public override void CreateActions()
    {
        durations = new List<float>();
        actions=new List<JointData[]>();
        JointData[] data1 = new JointData[jointCount];
        for (int i = 0; i < data1.Length ; i++)
        {
            data1[i] = null;
        }
        data1[3] = new JointData(new Quaternion(0.7f,-0.5f,0.3f,1));
        data1[4] = new JointData(new Quaternion(0.3f,-0.5f,0.4f,1));
        data1[5] = new JointData(new Quaternion(0.7f,0.4f,-0.2f,1));
        data1[6] = new JointData(new Quaternion(-0.15f,0,-0.27f,1));
        data1[13] = new JointData(new Quaternion(-0.6f,0,0,1));
        actions.Add(data1);
        durations.Add(0.4f);
        JointData[] data2 = new JointData[jointCount];
        for (int i = 0; i < data2.Length ; i++)
        {
            data2[i] = null;
        }
        data2[3] = new JointData(new Quaternion(-0.7f,0.4f,-0.3f,1));
        data2[4] = new JointData(new Quaternion(0.2f,-0.6f,0.5f,1));
        data2[5] = new JointData(new Quaternion(-0.7f,-0.5f,-0.3f,1));
        data2[6] = new JointData(new Quaternion(-0.3f,-0.5f,-0.4f,1));
        data2[13] = new JointData(new Quaternion(0.4f,-0.7f,0.6f,1));
        actions.Add(data2);
        durations.Add(0.4f);
    }
}
