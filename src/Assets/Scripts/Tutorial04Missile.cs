/*
 * Missile variant that uses its inspector-assigned zoom camera and destroys itself instead of
 * recycling.
 */
using DG.Tweening;
using Player;
using UnityEngine;

public class Tutorial04Missile : Missile
{
    [SerializeField] ZoomCamera zoomCam;

    protected override void GetZoomCamera()
    {
        zoomCamera = zoomCam;
    }
    protected override void MagicRecycle()
    {
        Destroy(gameObject);
    }
}
