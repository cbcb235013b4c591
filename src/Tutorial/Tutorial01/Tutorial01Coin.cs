/*
 * Spins the pickup every frame and reports the player's touch through OnPlayerEntered. Tutorial01
 * uses that event to deactivate the coin, and deactivation plays the pickup sound in OnDisable.
 * Touching any object whose name contains "Collider" shows the guide arrow.
 */
using UnityEngine;

public class Tutorial01Coin : MonoBehaviour
{
    [SerializeField]
    private Vector3 rotation = new Vector3(0f, 90f, 0f);

    [SerializeField]
    private GameObject arrow;

    [SerializeField]
    private BouncingArrow bouncingArrow;

    [SerializeField]
    private AudioSource source;

    public event System.Action OnPlayerEntered;

    protected virtual void Start()
    {
        arrow.SetActive(false);
        // This keeps the bouncing arrow from turning along with the coin's rotation.
        bouncingArrow.keepRotation = true;
    }

    protected virtual void Update()
    {
        transform.Rotate(rotation * Time.deltaTime, Space.Self);
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        other.gameObject.TryGetComponent(out PlayerAPRRoot playerRoot);

        if (playerRoot != null && playerRoot.playerObject.ally == 1)
        {
            OnPlayerEntered?.Invoke();
        }
        else if (other.gameObject.name.Contains("Collider"))
        {
            arrow.SetActive(true);
        }
    }

    protected virtual void OnDisable()
    {
        source.Play();
    }
}
