using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A map series' badge: one BadgeAnim per round, and a light that plays when a new badge is won
/// </summary>
public class Badge : MonoBehaviour
{
    public int mapId;

    /// <summary>
    /// The round animations, in round order
    /// </summary>
    public List<BadgeAnim> badgeAnims;

    /// <summary>
    /// The light, hidden until it plays
    /// </summary>
    public LightAnim lightAnim;

    public BadgeAnim GetBadgeAnim(int round)
    {
        return badgeAnims[round];
    }

    /// <summary>
    /// Shows or hides the round animations
    /// </summary>
    public void SetChildActive(bool isActive)
    {
        foreach (BadgeAnim badgeAnim in badgeAnims)
        {
            badgeAnim.gameObject.SetActive(isActive);
        }
    }

    public void PlayLightAnim()
    {
        lightAnim.gameObject.SetActive(true);
    }
}
