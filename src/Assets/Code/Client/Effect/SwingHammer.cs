/*
 * Holds inspector links to a SwingArm and a HammerHead; Start does nothing.
 */
using UnityEngine;

public class SwingHammer : MonoBehaviour
{
    [SerializeField] private SwingArm swingArm;
    [SerializeField] private HammerHead hammerHead;

    void Start()
    {

    }
}
