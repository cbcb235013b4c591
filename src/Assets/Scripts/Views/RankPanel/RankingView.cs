/*
 * Shows the end-of-match ranking panel, reachable through a static instance. Show sorts players by
 * total score, descending, creates rows for up to ten of them, and stores the one-based position
 * of the player with ally 1 in GameController.Rank. The Marathon variant sorts by elapsed race
 * time, ascending, and hides the details of rows slower than the reference player. The confirm
 * button loads the Main scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RankingView : MonoBehaviour
{
    public static RankingView instance;

    public GameObject panel;

    public RankItem rankItemPrefab;
    private int showRankingCount = 10;

    public Transform content;

    public Button confirmBtn;

    private void Awake()
    {
        instance = this;
        confirmBtn.onClick.AddListener(OnConfirm);
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public void Show()
    {
        panel.gameObject.SetActive(true);
        ShowRanking();
    }

    public void ShowInMarathonMode()
    {
        Debug.LogError("test");
        panel.gameObject.SetActive(true);
        ShowRankingInMarathonMode();
    }

    private void ShowRanking()
    {
        Utils.Singleton<PlayerManager>.Instance.GetPlayers().Sort((a, b) => { return b.totalScore.CompareTo(a.totalScore); });
        if(Utils.Singleton<PlayerManager>.Instance.GetPlayers().Count < showRankingCount)
        {
            showRankingCount = Utils.Singleton<PlayerManager>.Instance.GetPlayers().Count;
        }
        // Rows are created in sorted order, so index 0 holds the highest score. The first three
        // rows use sprites named "0" to "2" from Sprites/Rank; the rest share the White
        // background.
        for (int i = 0; i < showRankingCount; i++)
        {
            PlayerData playerData = Utils.Singleton<PlayerManager>.Instance.GetPlayers()[i];
            var rankItem = Instantiate(rankItemPrefab, content);
            rankItem.scoreTxt.text = playerData.totalScore.ToString();
            rankItem.nickNameTxt.text = playerData.nickName.ToString();
            rankItem.icon.sprite = Resources.Load<Sprite>("Sprites/Rank/" + playerData.Character.ID.ToString());
            rankItem.gameObject.SetActive(true);
            if (i < 3)
            {
                rankItem.bg.sprite = Resources.Load<Sprite>("Sprites/Rank/" + i.ToString());
            }
            else
            {
                rankItem.bg.sprite = Resources.Load<Sprite>("Sprites/Rank/White");
            }
            if(playerData.ally == 1)
            {
                rankItem.majorImg.gameObject.SetActive(true);
            }
        }

        // Rank is one-based: a player with ally 1 at index 2 of the sorted list gives Rank 3. If
        // no player has ally 1, Rank keeps its previous value.
        for (int i = 0; i < Utils.Singleton<PlayerManager>.Instance.GetPlayers().Count; i++)
        {
            if (Utils.Singleton<PlayerManager>.Instance.GetPlayers()[i].ally == 1)
            {
                GameController.instance.Rank = i + 1;
                break;
            }
        }
        Debug.Log("本局排名:" + GameController.instance.Rank.ToString());

    }

    private void ShowRankingInMarathonMode()
    {
        Utils.Singleton<PlayerManager>.Instance.GetPlayers().Sort((a, b) => { return a.marathonCostTimer.CompareTo(b.marathonCostTimer); });

        // The time of the player returned by GetPlayer(1), truncated to an integer, is the
        // threshold. A row whose truncated time is greater shows only the racing background. For
        // example, with a threshold of 95, a row at 97.8 becomes 97 and shows only that
        // background, while a row at 95.9 becomes 95 and is shown in full.
        var playerTimer = (int)Utils.Singleton<PlayerManager>.Instance.GetPlayer(1).marathonCostTimer;
        // Creates at most ten rows, or fewer when there are fewer players.
        for (int i = 0; i < 10 && i < Utils.Singleton<PlayerManager>.Instance.GetPlayers().Count; i++)
        {
            PlayerData playerData = Utils.Singleton<PlayerManager>.Instance.GetPlayers()[i];
            var timer = (int)playerData.marathonCostTimer;
            
            RankItem rankItem = Instantiate(rankItemPrefab, content);
            
            if(timer > playerTimer)
            {
                rankItem.bg.sprite = Resources.Load<Sprite>("Sprites/Marathon/Raceing");
                
                rankItem.scoreTxt.gameObject.SetActive(false);
                rankItem.nickNameTxt.gameObject.SetActive(false);
                rankItem.icon.gameObject.SetActive(false);
                rankItem.gameObject.SetActive(true);
                rankItem.bg.SetNativeSize();
            }
            else
            {
                rankItem.scoreTxt.text = timer.ToString();
            
                rankItem.nickNameTxt.text = playerData.nickName.ToString();
                Debug.Log(playerData.Character.ID);
                rankItem.icon.sprite = Resources.Load<Sprite>("Sprites/Rank/" + playerData.Character.ID.ToString());
                rankItem.gameObject.SetActive(true);
                
                if (i < 3)
                {
                    rankItem.bg.sprite = Resources.Load<Sprite>("Sprites/Rank/" + i.ToString());
                }
                else
                {
                    rankItem.bg.sprite = Resources.Load<Sprite>("Sprites/Rank/White");
                }
            }
            

            if (playerData.ally == 1)
            {
                rankItem.majorImg.gameObject.SetActive(true);
            }
        }
    }
    
    private void OnConfirm()
    {
        // Loads the Main scene by name, which leaves this scene.
        SceneManager.LoadScene("Main");
    }
}
