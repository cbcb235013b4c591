/*
 * Destroys its GameObject lifeTime seconds after Start, which is one second by default.
 */
using UnityEngine;

public class LifeTimeBehaviour : MonoBehaviour
{
    public float lifeTime = 1;

    private void Start()
    {
        Destroy(gameObject, lifeTime);
    }
}
