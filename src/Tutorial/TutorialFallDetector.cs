using System;
using UnityEngine;

/// <summary>
/// The tutorials' kill volume (its object is named "FallDetector"): tells who fell into it
/// </summary>
public class TutorialFallDetector : MonoBehaviour
{
    public event Action<GameObject> TriggerEntered;

    private void OnTriggerEnter(Collider other)
    {
        // the tutorials look at the entering collider's own object: "APR_Root" (with its PlayerAPRRoot),
        // a mannequin (with its Tutorial01Mannequin) or a missile
        TriggerEntered?.Invoke(other.gameObject);
    }
}
