using UnityEngine;

/// <summary>
/// On the main camera: pulls the camera back while the human holds a throwable.
/// It zooms the camera's follower: the TutorialCam given to Init, else the GameCamera.
/// </summary>
public class ZoomCamera : MonoBehaviour
{
    private TutorialCam tutorialCam;

    private PlayerObject holder;

    private bool isZoomedOut;

    private bool isZooming;

    private float fromZoom = 1f;

    private float toZoom = 1f;

    private float currentZoom = 1f;

    private float smoothTime;

    private float zoomTimer;

    public void Init(TutorialCam tutorialCam)
    {
        this.tutorialCam = tutorialCam;
    }

    /// <summary>
    /// Pulls the camera back to zoomLevel times its distance over smoothTime seconds
    /// </summary>
    public void ZoomOut(PlayerObject holder, float zoomLevel, float smoothTime)
    {
        this.holder = holder;
        isZoomedOut = true;
        StartZoom(zoomLevel > 0f ? zoomLevel : 1f, smoothTime);
    }

    /// <summary>
    /// Brings the camera back to its distance; does nothing when it is not zoomed out
    /// </summary>
    public void ZoomIn()
    {
        holder = null;
        if (!isZoomedOut)
        {
            return;
        }
        isZoomedOut = false;
        StartZoom(1f, smoothTime);
    }

    private void StartZoom(float zoom, float time)
    {
        fromZoom = currentZoom;
        toZoom = zoom;
        smoothTime = time;
        zoomTimer = 0f;
        isZooming = true;
        if (smoothTime <= 0f)
        {
            SetZoom(toZoom);
            isZooming = false;
        }
    }

    private void Update()
    {
        // the holder is gone (destroyed) while the camera is zoomed out
        if (isZoomedOut && holder == null)
        {
            ZoomIn();
        }

        if (!isZooming)
        {
            return;
        }

        zoomTimer += Time.deltaTime;
        float t = Mathf.Clamp01(zoomTimer / smoothTime);
        if (t >= 1f)
        {
            SetZoom(toZoom);
            isZooming = false;
            return;
        }

        // smooth start and end
        t = t * t * (3f - 2f * t);
        SetZoom(fromZoom + (toZoom - fromZoom) * t);
    }

    private void SetZoom(float zoom)
    {
        currentZoom = zoom;
        if (tutorialCam != null)
        {
            tutorialCam.ZoomFactor = currentZoom;
        }
        else if (GameCamera.instance != null)
        {
            GameCamera.instance.ZoomFactor = currentZoom;
        }
    }
}
