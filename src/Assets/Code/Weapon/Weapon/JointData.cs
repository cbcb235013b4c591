/*
 * Stores one joint's target rotation within a pose; the constructor leaves duration at zero.
 */
using System;
using UnityEngine;


[Serializable]
public class JointData
{
    public Quaternion data;
    public float duration;

    public JointData(Quaternion d)
    {
        data = d;
    }
}
