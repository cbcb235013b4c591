using System.Collections;
using UnityEngine;

public class ParalysisEffect : MonoBehaviour
{
    public void Apply(PlayerObject player, float duration = 1f)
    {
        player.APRController.stopped = true;
        if (player && player.gameObject.activeSelf)
        {
            StartCoroutine(ApplyEffect(player, duration));
        }
    }

    IEnumerator ApplyEffect(PlayerObject player, float duration)
    {
        yield return new WaitForSeconds(duration);
        player.APRController.stopped = false;
        Destroy(this);
    }
}
