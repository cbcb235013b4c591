/*
 * Destroys its GameObject once more than lifeTime seconds have passed since it was last enabled.
 */
using UnityEngine;

public class ShortLivedObject : MonoBehaviour
{
    private float startTime;
    public float lifeTime = 2f;

    protected virtual void OnEnable()
    {
        startTime = Time.time;
    }
    protected virtual void Update()
    {
        float elapsedTime = Time.time - startTime;

        if(elapsedTime > lifeTime)
        {
            Destroy(this.gameObject);
        }
    }
}
