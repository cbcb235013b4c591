/*
 * Tutorial bomb: Launch raises the start point and steepens the throw before handing off to Bomb.
 * The first ground hit stops both bodies, and the bomb destroys itself when it drops below y or is
 * recycled.
 */
using System;
using UnityEngine;
using Utils;

public class Tutorial03Bomb : Bomb
{
    [SerializeField]
    float y;

    protected override void OnTriggerEnter(Collider other) {
        if (other.gameObject.layer == GameLayer.GetLayer(LayerType.Ground) && isFirstTriggerGround == false)
        {
            isFirstTriggerGround = true;
            rb.velocity = Vector3.zero;
            triggerBody.velocity = Vector3.zero;
        }
    }

    public override void Launch(Vector3 launchPosition, Vector3 direction)
    {
        Debug.Log($"Tutorial 03 bomb launch with direction");
        launchPosition.y += 1.5f;
        direction.Normalize();
        // Added after normalizing, so a flat aim of (1,0,0) becomes (1,6.6,0), a mostly vertical
        // lob.
        direction.y += 6.6f;

        base.Launch(launchPosition, direction);
    }

    void Update() {
        if (transform.position.y < y) {
            Destroy(gameObject);
        }
    }

    protected override void MagicRecycle()
    {
        Destroy(gameObject);
    }
}
