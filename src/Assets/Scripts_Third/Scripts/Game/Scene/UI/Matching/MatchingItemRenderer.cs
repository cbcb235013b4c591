/*
 * UI card for one matched player. It keeps the PlayerData given to SetPlayerData, writes the
 * nickname on Start, and exposes DisplayDelay for the view to count down before the card is
 * revealed.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchingItemRenderer : MonoBehaviour
{
    public Image        beforeSpawnImg;
    public Image        spawnedImg;
    public RawImage     rendererImg;
    public Image        majorImg;
    public Text         nickNameTxt;

    private PlayerData data;

    public float DisplayDelay { get; set; }

    public void SetPlayerData(PlayerData playerData)
    {
        data = playerData;
    }

    public PlayerData GetData()
    {
        return data;
    }

    private void Start()
    {
        // Data has to be set before Start runs. MatchingView calls SetPlayerData right after
        // Instantiate, which happens before Start.
        if (data == null)
        {
            return;
        }
        Init();
    }

    void Init()
    {
        nickNameTxt.text = data.nickName;
    }
}
