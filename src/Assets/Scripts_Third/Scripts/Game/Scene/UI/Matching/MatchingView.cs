/*
 * Drives the matching screen. Start shows the promotion count and round badge for the chosen map,
 * then subscribes to MatchingScene's events. Each announced player gets a card: cards with no
 * delay are revealed at once, and delayed ones are queued and revealed one at a time by Update.
 * Every reveal advances the index/total counter, and when it reaches the count from onInit the
 * round's scene is loaded.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils;

public class MatchingView : MonoBehaviour
{
    public MatchingItemRenderer matchingItemPrefab;
    public RectTransform parent;
    public Text promotedPlayerCountTxt;
    public List<Badge> badges;
    public Text playerCountTxt;

    private int siblingIndex = 1;
    private int index;
    private int totalCount;
    private string sceneName;
    private List<MatchingItemRenderer> list;

    public void Start()
    {
        var map = GameController.instance.ChooseMapData;
        var mapRound = Singleton<UserManager>.Instance.GetRoleCurrentMapRound(GameController.instance.ChooseModeID,map.id);
        var mapData = map.maps[mapRound];
        sceneName = map.maps[mapRound].sceneName;
        promotedPlayerCountTxt.text = mapData.victoryLeague.ToString();
        // Loops forever between the original scale and 1.5x, half a second each way.
        promotedPlayerCountTxt.transform.DOScale(1.5f, 0.5f).SetLoops(-1, LoopType.Yoyo);

        badges.FirstOrDefault(x=>x.mapId==map.id).GetBadgeAnim(mapRound).gameObject.SetActive(true);

        // These subscriptions must exist before MatchingScene.Start raises the events. Otherwise
        // the calls reach no handler and the counter never reaches the total.
        MatchingScene.onInstantiate += InstantiateRender;
        MatchingScene.onInit += OnMatchingSceneInit;
        list=new List<MatchingItemRenderer>();
    }

    private void OnMatchingSceneInit(int totalPlayerCount)
    {
        totalCount = totalPlayerCount;
    }

    public void InstantiateRender(RenderTexture render, PlayerData data,float displayDelay)
    {
        var item = Instantiate(matchingItemPrefab,parent);
        item.SetPlayerData(data);
        item.gameObject.SetActive(true);

        item.rendererImg.texture = render;

        item.DisplayDelay = displayDelay;
        if (displayDelay>0)
        {
            list.Add(item);
            return;
        }

        // siblingIndex starts at 1 and grows only for non-major cards shown at once. Those stack
        // in arrival order after the first child, and the major card takes the current slot.
        item.transform.SetSiblingIndex(siblingIndex);

        if (item.GetData().ally == 1)
        {
            item.majorImg.gameObject.SetActive(true);
        }
        else
        {
            item.spawnedImg.gameObject.SetActive(true);
            siblingIndex++;
        }

        item.rendererImg.gameObject.SetActive(true);
        item.nickNameTxt.gameObject.SetActive(true);

        index++;

        playerCountTxt.text = index + "/" + totalCount;

        if (index == totalCount)
        {
            OnLoadCompelete();
        }
    }

    private void OnInstantiateCompelete()
    {
    }

    /// <summary>
    /// Only the head of the queue counts down, so delays add up. With queued delays of 0.3 and 0.2,
    /// the second card appears about 0.5 seconds after the first one starts waiting.
    /// </summary>
    private void Update()
    {
        if (list.Count>0)
        {
            var item= list[0];

            if (item.DisplayDelay > 0)
            {
                item.DisplayDelay -= Time.deltaTime;
            }
            else
            {
                if (item.GetData().ally == 1)
                {
                    item.majorImg.gameObject.SetActive(true);
                }
                else
                {
                    item.spawnedImg.gameObject.SetActive(true);
                }

                item.rendererImg.gameObject.SetActive(true);
                item.nickNameTxt.gameObject.SetActive(true);

                index++;

                playerCountTxt.text = index + "/" + totalCount;

                if (index == totalCount)
                {
                    OnLoadCompelete();
                }

                list.RemoveAt(0);
            }
        }
    }

    private void OnLoadCompelete()
    {
        SceneManager.LoadScene(sceneName);
    }
}
