using UnityEngine;

/// <summary>
/// Tutorial01's guidance animation: its object (whose Animator plays as it is shown) appears on screen over a
/// point of the world
/// </summary>
public class TutorialAnimator1 : MonoBehaviour
{
    public void Run(Vector3 worldPosition)
    {
        transform.position = Camera.main.WorldToScreenPoint(worldPosition);
        gameObject.SetActive(true);
    }
}
