using UnityEngine;
using Utils;

public static class GameUtility
{
    private const string APRRootName = "APR_Root";

    // true with a chance of percent in 100
    public static bool GetProbability(int percent)
    {
        return GameRoll.WinRoll(percent, 100);
    }

    // value raised (increase) or lowered by ratio of itself
    public static float Calculate(float value, float ratio, bool increase)
    {
        return increase ? value * (1 + ratio) : value * (1 - ratio);
    }

    // the character's "APR_Root" above (or at) one of its parts, null if there is none
    public static GameObject FindAPRRootFromPart(GameObject part)
    {
        Transform current = part != null ? part.transform : null;
        while (current != null)
        {
            if (current.gameObject.name == APRRootName)
            {
                return current.gameObject;
            }
            current = current.parent;
        }
        return null;
    }

    // the local rotation as the inspector shows it, each angle in -180..180
    public static Vector3 GetInspectorRotationValue(Transform transform)
    {
        Vector3 angles = transform.localRotation.eulerAngles;
        return new Vector3(ToInspectorAngle(angles.x), ToInspectorAngle(angles.y), ToInspectorAngle(angles.z));
    }

    // seconds as "mm:ss", rounded up so that a countdown shows 00:00 only when it is over
    public static string TimeToString(float seconds)
    {
        int total = Mathf.CeilToInt(seconds);
        if (total < 0)
        {
            total = 0;
        }
        return string.Format("{0:00}:{1:00}", total / 60, total % 60);
    }

    private static float ToInspectorAngle(float angle)
    {
        angle %= 360f;
        if (angle > 180f)
        {
            angle -= 360f;
        }
        else if (angle <= -180f)
        {
            angle += 360f;
        }
        return angle;
    }
}
