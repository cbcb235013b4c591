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

        if (Physics.Raycast(transform.position, transform.forward, out hit))
        {
            var temp            = transform.parent;
            transform.parent    = null;
            var temp2           = line.transform.localScale;
            temp2.z             = hit.distance;
            transform.localScale= temp2;
            transform.parent    = temp;
            hitPoint.position   = hit.point;
            hitPoint.gameObject.SetActive(true);

            OnAiming?.Invoke(hit.collider);
        }
        else
        {
            var temp            = transform.parent;
            transform.parent    = null;
            var temp2           = line.transform.localScale;
            temp2.z             = laserLength;
            transform.localScale= temp2;
            transform.parent    = temp;
            hitPoint.gameObject.SetActive(false);
        }
    }
}
