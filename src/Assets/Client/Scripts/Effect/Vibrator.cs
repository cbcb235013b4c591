/*
 * Every frame pushes each body in jointBodies with a random force whose X and Z parts lie between
 * 0 and strength and whose Y part is zero.
 */
using UnityEngine;

public class Vibrator : MonoBehaviour
{
    [SerializeField] protected float strength = 5f;
    [SerializeField] protected Rigidbody[] jointBodies;

    private void Update()
    {
        for (int i = 0; i < this.jointBodies.Length; i++)
        {
            this.jointBodies[i].AddForce(GetRandomSamllForce());
        }
    }

    private Vector3 GetRandomSamllForce()
    {
        return new Vector3(UnityEngine.Random.Range(0f, 1f) * strength, 0f, UnityEngine.Random.Range(0f, 1f) * strength);
    }
}
