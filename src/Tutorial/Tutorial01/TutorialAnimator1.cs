using UnityEngine;

/// <summary>
/// Tutorial01's guidance animation, shown on screen over a point of the world
/// </summary>
public class TutorialAnimator1 : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    /// <summary>
    /// The state played by Run; when empty the animator plays its default state
    /// </summary>
    [SerializeField]
    private string stateName;

    private Vector3 worldPosition;

    private bool isRunning;

    public void Run(Vector3 worldPosition)
    {
        this.worldPosition = worldPosition;
        isRunning = true;

        gameObject.SetActive(true);
        UpdatePos();

        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }

        if (animator)
        {
            animator.enabled = true;
            if (!string.IsNullOrEmpty(stateName))
            {
                animator.Play(stateName);
            }
        }
    }

    private void LateUpdate()
    {
        // stays over the same point of the world while the camera moves
        if (isRunning)
        {
            UpdatePos();
        }
    }

    private void UpdatePos()
    {
        Camera mainCam = Camera.main;
        if (mainCam == null)
        {
            return;
        }

        Vector3 screenPoint = mainCam.WorldToScreenPoint(worldPosition);
        transform.position = screenPoint;
    }
}
