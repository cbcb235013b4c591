/*
 * Casts a ray each frame along the object's forward axis. The object is stretched along Z to the
 * hit distance, or to laserLength on a miss. On a hit, the hitPoint marker is shown there and
 * OnAiming is raised with the collider that was hit.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class AimingLaser : MonoBehaviour
{
    [SerializeField]
    private Transform     hitPoint;
    [SerializeField]
    private float         laserLength = 300;

    private LineRenderer  line;

    public event Action<Collider> OnAiming;

    protected virtual void Start()
    {
        line = gameObject.GetComponent<LineRenderer>();
    }

    protected virtual void Update()
    {
        RaycastHit hit;

        // No maxDistance is passed, so a hit at any range counts.
        if (Physics.Raycast(transform.position, transform.forward, out hit))
        {
            var parent          = transform.parent;
            // Detaching first makes localScale equal to world scale. Reassigning the parent keeps
            // that world scale, so a hit 12 units away gives a world Z scale of 12 whatever the
            // parent's scale.
            transform.parent    = null;
            var scale           = line.transform.localScale;
            scale.z             = hit.distance;
            transform.localScale= scale;
            transform.parent    = parent;
            hitPoint.position   = hit.point;
            hitPoint.gameObject.SetActive(true);

            OnAiming?.Invoke(hit.collider);
        }
        else
        {
            var parent          = transform.parent;
            transform.parent    = null;
            var scale           = line.transform.localScale;
            scale.z             = laserLength;
            transform.localScale= scale;
            transform.parent    = parent;
            hitPoint.gameObject.SetActive(false);
        }
    }
}
