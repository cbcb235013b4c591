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
        promotedPlayerCountTxt.transform.DOScale(1.5f, 0.5f).SetLoops(-1, LoopType.Yoyo);

        badges.FirstOrDefault(x=>x.mapId==map.id).GetBadgeAnim(mapRound).gameObject.SetActive(true);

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
        var temp = Instantiate(matchingItemPrefab,parent);
        temp.SetPlayerData(data);
        temp.gameObject.SetActive(true);

        temp.rendererImg.texture = render;

        temp.DisplayDelay = displayDelay;
        if (displayDelay>0)
        {
            list.Add(temp);
            return;
        }

        temp.transform.SetSiblingIndex(siblingIndex);

        if (temp.GetData().ally == 1)
        {
            temp.majorImg.gameObject.SetActive(true);
        }
        else
        {
            temp.spawnedImg.gameObject.SetActive(true);
            siblingIndex++;
        }

        temp.rendererImg.gameObject.SetActive(true);
        temp.nickNameTxt.gameObject.SetActive(true);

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

    private void Update()
    {
        if (list.Count>0)
        {
            var temp= list[0];

            if (temp.DisplayDelay > 0)
            {
                temp.DisplayDelay -= Time.deltaTime;
            }
            else
            {
                if (temp.GetData().ally == 1)
                {
                    temp.majorImg.gameObject.SetActive(true);
                }
                else
                {
                    temp.spawnedImg.gameObject.SetActive(true);
                }

                temp.rendererImg.gameObject.SetActive(true);
                temp.nickNameTxt.gameObject.SetActive(true);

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
