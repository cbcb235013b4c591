/*
 * Collects tutorial mannequins standing in the bomb's trigger volume and, on Detonate, shows
 * pooled explosion FX, throws each collected mannequin outward and slightly upward, and pushes the
 * player when within radius. Detonation sets the exploded flag once, after which Detonate and the
 * stay and exit handlers return at once, so the list no longer changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utils;

public class Tutorial03BombTrigger : BombTrigger
{
    [SerializeField]
    float dummyForce = 40.0f;
    /// <summary>
    /// Kept without duplicates. Entries can turn null once a mannequin is destroyed, and Detonate
    /// skips those.
    /// </summary>
    List<Tutorial03Mannequin> mannequins = new List<Tutorial03Mannequin>();
    [SerializeField]
    Rigidbody playerBody;
    [SerializeField]
    float radius;

    protected override void OnTriggerExit(Collider other) {
        if (exploded) {
            return;
        }

        Tutorial03Mannequin mannequin;
        other.gameObject.TryGetComponent<Tutorial03Mannequin>(out mannequin);
        if (mannequin != null && mannequins.Contains(mannequin)) {
            mannequins.Remove(mannequin);
        }
    }

    protected override void OnTriggerStay(Collider other) {
        if (exploded) {
            return;
        }

        Tutorial03Mannequin mannequin;
        other.gameObject.TryGetComponent<Tutorial03Mannequin>(out mannequin);
        if (mannequin != null && !mannequins.Contains(mannequin)) {
            mannequins.Add(mannequin);
        }
    }

    public override void Detonate() {
        if (exploded) {
            return;
        }
        
        exploded = true;
        SceneObjectPool<FXObjectPool, FXObject>.Instance.Get("FX_CloudExplosionYellow", FXObject.FXType.Bomb).gameObject.transform.position = transform.position;

        for (int i=0; i < mannequins.Count; ++i) {
            if (mannequins[i] == null) {
                continue;
            }
            Vector3 direction = mannequins[i].transform.position - transform.position;
            direction.y = 0;
            direction.Normalize();
            // After the flat direction is normalized its horizontal length is 1, so y becomes 1/3.
            // Renormalizing gives about 18 degrees of lift: due east (1,0,0) ends as roughly
            // (0.95,0.32,0), then scaled by dummyForce.
            direction.y = direction.y = Mathf.Sqrt(direction.x*direction.x + direction.z*direction.z) / 3;
            direction.Normalize();
            mannequins[i].body.AddForce(direction * dummyForce, ForceMode.Impulse);
        }

        Vector3 dirToPlayer = playerBody.gameObject.transform.position - transform.position;
        float dist = dirToPlayer.magnitude;
        dirToPlayer.Normalize();
        // Uses the full 3D distance, so a player standing well above or below the bomb can fall
        // outside radius.
        if (dist < radius) {
            playerBody.AddForce(dirToPlayer * explosionForce, ForceMode.Impulse);
        }
        Debug.Log("calculated distance " + dist.ToString());
    }

    IEnumerator SelfDestruct() {
        yield return new WaitForSeconds(1.0f);
        Destroy(theBomb.gameObject);
    }
}
