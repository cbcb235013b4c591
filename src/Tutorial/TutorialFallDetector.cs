using System;
using UnityEngine;

/// <summary>
/// The tutorials' kill volume (its object is named "FallDetector"): tells which object fell into it
/// </summary>
public class TutorialFallDetector : MonoBehaviour
{
    public event Action<GameObject> TriggerEntered;

    private void OnTriggerEnter(Collider other)
    {
        TriggerEntered?.Invoke(other.gameObject);
    }
}
