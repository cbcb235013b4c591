using UnityEngine;

/// <summary>
/// Unity component holding an interval and a JointData, without behaviour.
/// </summary>
public class JointAction : MonoBehaviour
{
    public float interval;
    JointData data;
}
