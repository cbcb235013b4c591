using UnityEngine;

/// <summary>
/// A matching spawn point's portrait camera: keeps the character's head framed from where it first saw it
/// </summary>
public class FaceFollowCamera : MonoBehaviour
{
    /// <summary>
    /// The character's head
    /// </summary>
    public Transform target;

    private Transform framed;
    private Vector3 offset;

    /// <summary>
    /// Runs after Update, so the head has already moved this frame.
    /// </summary>
    private void LateUpdate()
    {
        if (target == null)
        {
            return;
        }

        // The offset is taken only when the target changes. Assigning a new head re-bases from the
        // camera's current position.
        if (target != framed)
        {
            framed = target;
            offset = transform.position - target.position;
        }

        transform.position = target.position + offset;
        transform.LookAt(target);
    }
}
