/*
 * Bobbing arrow that marks a weapon lying on the ground. It follows followTarget's x and z while
 * moving up for moveDuration seconds, then down for as long. It stays hidden for about one second
 * after Start and removes itself once the weapon has an owner or, at enable time, has been
 * launched.
 */
using UnityEngine;

public class Tutorial03WeaponArrow : MonoBehaviour
{
    [SerializeField]
    Transform followTarget;

    [SerializeField]
    float highOffset;

    [SerializeField]
    float lowOffset;

    [SerializeField]
    MapObject weapon;

    [SerializeField]
    float moveDuration = 1.0f;

    [SerializeField]
    MeshRenderer mRenderer;

    /// <summary>
    /// True while moving up; flipped each time duration reaches moveDuration.
    /// </summary>
    bool direction = true;

    float duration;
    float speed;
    float startPoint;

    protected virtual void Start()
    {
        Vector3 t = followTarget.position;
        t.y += lowOffset;
        transform.position = t;

        // direction up
        speed = (highOffset - lowOffset)/moveDuration;

        // OnEnable runs before Start and shows the renderer, so this hides it again until Update
        // re-enables it one second after startPoint.
        mRenderer.enabled = false;
        
        startPoint = Time.time; //wait time for initial weapon emit(turn on initial physics)
    }

    protected virtual void OnEnable()
    {
        if (weapon.launched || weapon.HasOwner()) {
            Destroy(gameObject);
            return;
        }

        mRenderer.enabled = true;
    }

    protected virtual void OnDisable()
    {
        mRenderer.enabled = false;
    }

    void Update() {
        if (weapon.HasOwner()) {
            Destroy(gameObject);
            return;
        }

        if (!mRenderer.enabled && Time.time - startPoint > 1.0f) {
            mRenderer.enabled = true;
        }

        transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 90f));
        Vector3 t = followTarget.position;
        // Height carries over from the last frame and changes only by speed times deltaTime. For
        // example, offsets 1 and 2 with moveDuration 1 give one unit per second each way.
        t.y = transform.position.y; // fix arrow height

        duration += Time.deltaTime;
        if (direction) {
            t.y += Time.deltaTime*speed;
            transform.position = t;
            if (duration >= moveDuration) {
                direction = !direction;
                duration = 0;
                return;
            }
        }
        else {
            t.y -= Time.deltaTime*speed;
            transform.position = t;
            if (duration >= moveDuration) {
                duration = 0;
                direction = !direction;
            }
        }
    }
}
