/*
 * While this body stays in contact with any object whose name contains mortalPlane, it turns on
 * bruteForceMoveMode for the referenced PlayerObject; the mode is turned off when that contact
 * ends.
 */
using UnityEngine;

public sealed class GravityBoots : MonoBehaviour
{
    public string mortalPlane = "Collider";

    [SerializeField]
    private PlayerObject mortalAnimal;

    private void OnCollisionStay(Collision other)
    {
        // This is a substring test, so the default "Collider" also matches a name such as
        // "FloorCollider".
        if (other.gameObject.name.Contains(mortalPlane))
        {
            mortalAnimal.bruteForceMoveMode = true;
        }
    }

    private void OnCollisionExit(Collision other)
    {
        // Leaving one matching object clears the mode even if another one is still touching;
        // OnCollisionStay sets it again on a later physics step.
        if (other.gameObject.name.Contains(mortalPlane))
        {
            mortalAnimal.bruteForceMoveMode = false;
        }
    }
}
