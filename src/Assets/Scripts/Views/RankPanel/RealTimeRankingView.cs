/*
 * Shows an in-match live ranking list, reachable through a static instance. Start builds one row
 * per player ordered by total score, descending, and hides the whole panel while video recording
 * is on. UpdateRanking destroys the active rows and rebuilds them in the order PlayerManager's
 * SortPlayers leaves. Each row shows score, nickname and character icon, with a crown sprite for
 * the top three and a numbered sprite for the rest. The row of the player with ally 1 gets its
 * background shown and white name text.
 */
using System.Collections.Generic;
using UnityEngine;

public class RealTimeRankingView : MonoBehaviour
{
    public static RealTimeRankingView instance;
    public GameObject panel;

    public RankItem rankItemPrefab;

    public Transform content;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        InitRealTimeRanking();
        
        if (GameController.instance && GameController.instance.IsVedioRecording)
        {
            panel.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        instance = null;
    }

    private void InitRealTimeRanking()
    {
        List<PlayerData> playerDatas = Utils.Singleton<PlayerManager>.Instance.GetPlayers();

        // Comparing b to a puts the highest totalScore first. Ties have no guaranteed order,
        // because List.Sort is not stable.
        playerDatas.Sort((a, b) => { return b.totalScore.CompareTo(a.totalScore); });

        for (int i = 0; i < playerDatas.Count; i++)
        {
            PlayerData playerData = playerDatas[i];
            var rankItem = Instantiate(rankItemPrefab, content);
            rankItem.scoreTxt.text = playerData.totalScore.ToString();
            rankItem.nickNameTxt.text = playerData.nickName.ToString();
            rankItem.icon.sprite = Resources.Load<Sprite>("Sprites/Rank/" + playerData.Character.ID.ToString());
            rankItem.gameObject.SetActive(true);

            if (i < 3)
            {
                // Rank sprites are one-based, e.g. index 0 loads Crown1 and index 4 loads "5".
                rankItem.rankIcon.sprite = Resources.Load<Sprite>("Sprites/Rank/Crown"+ (i + 1));   
            }
            else
            {
                rankItem.rankIcon.sprite = Resources.Load<Sprite>("Sprites/Rank/" + (i + 1));   
            }
            
            if (playerData.ally == 1)
            {
                rankItem.bg.gameObject.SetActive(true);
                rankItem.nickNameTxt.color = Color.white;
            }
        }
    }

    /// <summary>
    /// 更新实时排名
    /// </summary>
    public void UpdateRanking()
    {
        Utils.Singleton<PlayerManager>.Instance.SortPlayers();

        // Only active children are destroyed, so an inactive child stays in place. Destroy takes
        // effect at the end of the frame, which keeps the child count and indices valid during
        // this loop.
        for (int i = 0; i < content.transform.childCount; i++)
        {
            if (content.transform.GetChild(i).gameObject.activeSelf)
            {
                Destroy(content.transform.GetChild(i).gameObject);
            }
        }

        // Rows are numbered by whatever order SortPlayers leaves in this list.
        List<PlayerData> playerDatas = Utils.Singleton<PlayerManager>.Instance.GetPlayers();

        for (int i = 0; i < playerDatas.Count; i++)
        {
            PlayerData playerData = playerDatas[i];
            var rankItem = Instantiate(rankItemPrefab, content);
            rankItem.scoreTxt.text = playerData.totalScore.ToString();
            rankItem.nickNameTxt.text = playerData.nickName.ToString();
            rankItem.icon.sprite = Resources.Load<Sprite>("Sprites/Rank/" + playerData.Character.ID.ToString());
            rankItem.gameObject.SetActive(true);

            if (i < 3)
            {
                rankItem.rankIcon.sprite = Resources.Load<Sprite>("Sprites/Rank/Crown"+ (i + 1));   
            }
            else
            {
                rankItem.rankIcon.sprite = Resources.Load<Sprite>("Sprites/Rank/" + (i + 1));   
            }
            
            if (playerData.ally == 1)
            {
                rankItem.bg.gameObject.SetActive(true);
                rankItem.nickNameTxt.color = Color.white;
            }

            
            
        }
    }
}
