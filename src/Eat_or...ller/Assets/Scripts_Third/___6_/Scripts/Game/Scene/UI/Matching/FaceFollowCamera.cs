using UnityEngine;

/// <summary>
/// A matching spawn point's portrait camera: keeps the character's head framed
/// </summary>
public class FaceFollowCamera : MonoBehaviour
{
    /// <summary>
    /// The character's head
    /// </summary>
    public Transform target;

    /// <summary>
    /// The camera's position from the head; when left zero it is taken from where the camera stands
    /// when it first sees its target
    /// </summary>
    [SerializeField]
    private Vector3 offset;

    private bool hasOffset;

    private void LateUpdate()
    {
        if (target == null)
        {
            return;
        }

        if (!hasOffset)
        {
            if (offset.sqrMagnitude <= 0f)
            {
                offset = transform.position - target.position;
            }
            hasOffset = true;
        }

        transform.position = target.position + offset;
        transform.LookAt(target);
    }
}
