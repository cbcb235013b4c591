/*
 * Moves this trigger onto the bomb's body every frame, and destroys the bomb's GameObject when the
 * trigger touches an object named FallDetector.
 */
using UnityEngine;

public class BombDestroyer : MonoBehaviour
{
    [SerializeField]
    private Tutorial03Bomb bomb;

    [SerializeField]
    private Transform bombBody;

    protected virtual void Update()
    {
        transform.position = bombBody.position;
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        // The name must match exactly and with the same letter case.
        if(other.gameObject.name == "FallDetector" && !(bomb.gameObject == null))
        {
            Debug.Log("other's name: " + other.gameObject.name);
            Destroy(bomb.gameObject);
        }
    }
}
