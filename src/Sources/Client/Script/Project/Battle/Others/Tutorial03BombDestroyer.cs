using UnityEngine;
using Utils;

/// <summary>
/// Start and Update have empty bodies, so this component does nothing at runtime.
/// </summary>
public class Tutorial03BombDestroyer : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
