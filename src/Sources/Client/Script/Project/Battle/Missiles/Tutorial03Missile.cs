/*
 * Tutorial missile that tracks mannequins entering and leaving its trigger, detonates on direct
 * contact with one or when it falls below y, and knocks every tracked mannequin outward. Detonate
 * deactivates the object, which runs OnDisable and destroys it. It also sets exploded, which the
 * scene controller polls to know when to spawn a replacement.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using Utils;

public class Tutorial03Missile : Missile
{
    [SerializeField]
    protected float y = -5.0f;
    [SerializeField]
    ZoomCamera serializedZoomCamera;
    [HideInSubClassAttribute]
    public float dummyForce = 40.0f;

    public bool exploded {
        get;
        private set;
    }

    List<Tutorial03Mannequin> mannequins = new List<Tutorial03Mannequin>();

    protected override void GetZoomCamera() {
        zoomCamera = serializedZoomCamera;
    }

    /// <summary>
    /// Restores the camera zoom if one was started and not finished, then destroys this object, so
    /// any deactivation ends the missile's life.
    /// </summary>
    protected override void OnDisable()
    {
        boxCollider.enabled = true;
        travelDuration = 0.0f;
        if (calledCameraZoomAndNotDone && zoomCamera != null) {
            zoomCamera.ZoomIn();
        }

        Destroy(gameObject);
    }

    protected override void ProcessTarget(Collider other, TriggerEvent eventType) {
        Tutorial03Mannequin otherTarget;
        other.gameObject.TryGetComponent<Tutorial03Mannequin>(out otherTarget);

        if (otherTarget == null) {
            return;
        }
        switch (eventType) {
            case TriggerEvent.enter:
                if (!mannequins.Contains(otherTarget)) {
                    mannequins.Add(otherTarget);
                }
                break;
            case TriggerEvent.exit:
                if (mannequins.Contains(otherTarget)) {
                    mannequins.Remove(otherTarget);
                }
                break;
        }
    }

    /// <summary>
    /// Adds the hit mannequin first so it is pushed even if no enter event recorded it. Contacts
    /// with anything else are ignored.
    /// </summary>
    protected override void CheckCollision(Collider other, TriggerEvent eventType) {
        Tutorial03Mannequin otherTarget;
        other.gameObject.TryGetComponent<Tutorial03Mannequin>(out otherTarget);

        if (otherTarget != null) {
            if (!mannequins.Contains(otherTarget)) {
                    mannequins.Add(otherTarget);
            }
            Detonate();
        }
    }

    public override void Detonate() {
        flyingSound.Stop();
        missleTrail.SetActive(false);
        Instantiate(explosionEffect).transform.position = transform.position;

        for (int i=0; i < mannequins.Count; ++i) {
            if (mannequins[i] == null) {
                continue;
            }
            Vector3 direction = mannequins[i].transform.position - transform.position;
            direction.y = 0;
            direction.Normalize();
            // The upward part is set after normalizing and is not renormalized, so due east gives
            // (1,0.3,0) and, at the default dummyForce of 40, an impulse of (40,12,0).
            direction.y = 0.3f;
            mannequins[i].body.AddForce(direction * dummyForce, ForceMode.Impulse);
        }
        if (picker && picker.IsMajor() && calledCameraZoomAndNotDone) {
            zoomCamera.ZoomIn();
            calledCameraZoomAndNotDone = false;
        }

        // OnDisable runs right away and queues destruction for the end of the frame, so the next
        // line still executes.
        gameObject.SetActive(false);
        exploded = true;
    }

    protected override void Update() {
        if (transform.position.y < y) {
            Detonate();
        }
        base.Update();
    }
}
