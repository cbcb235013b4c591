/*
 * Tutorial bomb that destroys itself instead of recycling and launches from higher up, aimed
 * mostly upward.
 */
using DG.Tweening;
using Player;
using UnityEngine;

public class Tutorial04Bomb : Bomb
{
    protected override void MagicRecycle()
    {
        Destroy(gameObject);
    }

    public override void Launch(Vector3 launchPosition, Vector3 direction)
    {
        Debug.Log("Tutorial 03 bomb launch with direction");
        launchPosition.y += 1.5f;
        direction = direction.normalized;
        // E.g. (3,0,4) normalizes to (0.6,0,0.8), then becomes (0.6,7,0.8).
        direction.y += 7f;
        base.Launch(launchPosition, direction);
    }
}
