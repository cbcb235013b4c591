using UnityEngine;

/// <summary>
/// The tutorial scenes' camera rig: keeps the camera on the player at the distance the scene placed it,
/// as GameCamera does in matches. ZoomCamera pulls it back through ZoomFactor.
/// </summary>
public class TutorialCam : MonoBehaviour
{
    [SerializeField]
    private PlayerObject player;

    /// <summary>
    /// How far the camera is pulled back from its distance (1: not zoomed), set by ZoomCamera
    /// </summary>
    public float ZoomFactor { get; set; } = 1f;

    private Vector3 offset;

    private void Start()
    {
        offset = transform.position - player.playerRoot.transform.position;
    }

    private void LateUpdate()
    {
        transform.position = player.playerRoot.transform.position + offset * ZoomFactor;
    }
}
