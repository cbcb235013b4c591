/*
 * Holds pose sequences for punch, pickup, drop and launch. Each is a list of per-joint frames
 * paired by index with a list of seconds for each frame.
 */
using System.Collections.Generic;

public class UnarmedData
{
    public List<JointData[]> punch = new List<JointData[]>();
    public List<float> punchDuration = new List<float>();

    public List<JointData[]> pickup = new List<JointData[]>();
    public List<float> pickupDuration = new List<float>();

    public List<JointData[]> drop = new List<JointData[]>();
    public List<float> dropDuration = new List<float>();

    public List<JointData[]> launch = new List<JointData[]>();
    public List<float> launchDuration = new List<float>();

}
