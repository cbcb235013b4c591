using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The human's jump and punch buttons in a match
/// </summary>
public class CharacterControlView : MonoBehaviour
{
    public static CharacterControlView instance;

    public Button jumpBtn;

    public Button punchBtn;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
