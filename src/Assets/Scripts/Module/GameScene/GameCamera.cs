using UnityEngine;

/// <summary>
/// The main camera in a match: follows the human player at its offset from him
/// </summary>
public class GameCamera : MonoBehaviour
{
    public static GameCamera instance;

    /// <summary>
    /// The camera's place seen from the player it watches (camera position = player position + NormalVision)
    /// </summary>
    public Vector3 NormalVision = new Vector3(0f, 15f, -12f);

    /// <summary>
    /// While false (the human is dead and waits to revive) the camera holds still
    /// </summary>
    public bool isLookAtPlayer = true;

    /// <summary>
    /// How far the camera is pulled back from its offset (1: not zoomed), set by ZoomCamera
    /// </summary>
    public float ZoomFactor { get; set; } = 1f;

    private Transform target;

    // target position minus camera position, as PlayerObject computes its CameraOffset
    private Vector3 offset;

    // the body of the human who died: the camera no longer follows it
    private Transform diedTarget;

    private Quaternion originRotation;

    private void Awake()
    {
        instance = this;
        offset = -NormalVision;
        originRotation = transform.rotation;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    private void LateUpdate()
    {
        if (!isLookAtPlayer)
        {
            return;
        }
        Follow();
    }

    /// <summary>
    /// Follows the target, the camera staying at target position - offset
    /// </summary>
    public void SetTarget(Transform target, Vector3 offset)
    {
        if (target == null || target == diedTarget)
        {
            return;
        }
        this.target = target;
        this.offset = offset;
    }

    /// <summary>
    /// The camera takes its normal vision from its target (after the opening)
    /// </summary>
    public void SetOffset()
    {
        offset = -NormalVision;
        Follow();
    }

    /// <summary>
    /// Back to the normal camera when the human revives: the first rotation, and the next target set is followed
    /// </summary>
    public void ResetTransform()
    {
        transform.rotation = originRotation;
        target = null;
    }

    /// <summary>
    /// The human died: the camera stays where it is and does not follow his body
    /// </summary>
    public void WhenPlayerDied()
    {
        if (target != null)
        {
            diedTarget = target;
        }
        target = null;
    }

    private void Follow()
    {
        if (target == null)
        {
            return;
        }
        transform.position = target.position - offset * ZoomFactor;
    }
}
