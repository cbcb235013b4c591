/*
 * Stops a player's controller for a duration, then restarts it and removes this component. A null
 * or inactive player is ignored, and the component then stays in place.
 */
using System.Collections;
using UnityEngine;

public class ParalysisEffect : MonoBehaviour
{
    public void Apply(PlayerObject player, float duration = 1f)
    {
        if (player && player.gameObject.activeSelf)
        {
            player.APRController.stopped = true;
            StartCoroutine(ApplyEffect(player, duration));
        }
    }

    IEnumerator ApplyEffect(PlayerObject player, float duration)
    {
        yield return new WaitForSeconds(duration);
        player.APRController.stopped = false;
        // Destroying the component earlier would end the coroutine, leaving stopped true.
        Destroy(this);
    }
}
