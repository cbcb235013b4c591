/*
 * Spawn slot holding a render camera, and a follow camera aimed through SetCameraTarget.
 */
using UnityEngine;

public class MatchingSpawnPoint : MonoBehaviour
{
    public Camera renderCamera;
    public FaceFollowCamera followCamera;

    public void SetCameraTarget(Transform trans)
    {
        followCamera.target = trans;
    }
}
