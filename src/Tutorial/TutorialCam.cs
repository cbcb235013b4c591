using UnityEngine;

/// <summary>
/// The tutorial scenes' camera rig: keeps the camera on the player, as GameCamera does in matches.
/// ZoomCamera (after Init) pulls it back through ZoomFactor.
/// </summary>
public class TutorialCam : MonoBehaviour
{
    [SerializeField]
    private PlayerObject player;

    /// <summary>
    /// The camera's position from the player; when left zero it is taken from the scene's placement
    /// </summary>
    [SerializeField]
    private Vector3 offset;

    /// <summary>
    /// How far the camera is pulled back from its offset (1: not zoomed), set by ZoomCamera
    /// </summary>
    public float ZoomFactor { get; set; } = 1f;

    private bool hasOffset;

    private void Start()
    {
        TakeOffset();
    }

    private void LateUpdate()
    {
        Transform target = GetTarget();
        if (target == null)
        {
            return;
        }

        if (!hasOffset)
        {
            TakeOffset();
        }

        transform.position = target.position + offset * ZoomFactor;
    }

    private void TakeOffset()
    {
        if (hasOffset)
        {
            return;
        }

        if (offset.sqrMagnitude > 0f)
        {
            hasOffset = true;
            return;
        }

        Transform target = GetTarget();
        if (target == null)
        {
            return;
        }

        offset = transform.position - target.position;
        hasOffset = true;
    }

    private Transform GetTarget()
    {
        if (player == null || player.playerRoot == null)
        {
            return null;
        }
        return player.playerRoot.transform;
    }
}
