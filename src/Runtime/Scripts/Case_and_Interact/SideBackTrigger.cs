/*
 * Keeps a trigger volume two units behind the owning player. When another PlayerAPRRoot enters it,
 * that player is marked favourable and the owner is marked unfavourable; when it leaves, both
 * flags are cleared.
 */
using UnityEngine;
using Utils;

public class SideBackTrigger : MonoBehaviour
{
    public PlayerAPRRoot player;
    private Vector3 offset;
    void Start()
    {
        offset = player.transform.position - transform.position;
    }

    void OnTriggerEnter(Collider other)
    {
        // Only colliders that carry a PlayerAPRRoot count, and the owner's own flag is forced to
        // false in both callbacks.
        if (other.GetComponent<PlayerAPRRoot>())
        {
            other.GetComponent<PlayerAPRRoot>().IsFavorable = true;
            player.IsFavorable = false;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.GetComponent<PlayerAPRRoot>())
        {
            other.GetComponent<PlayerAPRRoot>().IsFavorable = false;
            player.IsFavorable = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        UpdatePos();
    }
    void UpdatePos()
    {
        // Recomputed every frame from the player's forward vector, so the trigger follows
        // rotation; a player at the origin facing +z puts it at (0, 0, -2).
        transform.position = player.transform.position - 2 * player.transform.forward;
    }
}
