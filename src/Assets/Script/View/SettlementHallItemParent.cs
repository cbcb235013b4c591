/*
 * Animates one map series' progress track, made of a fill bar, stop items and a character icon.
 * Items are stored in reverse round order, so GetSettlementHallItem maps round r to item
 * Count-1-r. SetData stores the round and that map's victoryLeague, then calls Move. Move places
 * the gold and confirm widgets for the series id and sets the fill. It then either holds the icon
 * on the current stop, when Rank is above victoryLeague or the round is the last one, or slides
 * the icon to the next stop. Either way, the confirm button shows at the end, either directly or
 * after the main view's GetGold animation when gold was earned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SettlementHallItemParent : MonoBehaviour
{
    public int id;
    public List<SettlementHallItem> settlementHallItems;
    public Image fillImg;
    public Image characterIconRect;
    public MainView mainView;
    public List<CharacterIcon> roleHappyIcons;
    public List<CharacterIcon> characterSideIcons;
    public Image promotedImg;

    public SettlementHall settlementHall;
    /// <summary>
    /// Faded together with the stop items' graphics by GradientGraphics.
    /// </summary>
    public List<MaskableGraphic> graphics;

    [Serializable]
    public class CharacterIcon
    {
        public int id;
        public Sprite sprite;
    }

    public class Data
    {
        public int currentRound;
        public MapSeriesData currentMap;
    }

    /// <summary>
    /// Set only by SetData; if Move is called directly, it keeps its earlier value, or 0 if SetData
    /// never ran.
    /// </summary>
    int victoryLeague;
    Data data;
    public void SetData(Data data)
    {
        this.data = data;
        // currentRound must be a valid index into currentMap.maps.
        victoryLeague = data.currentMap.maps[data.currentRound].victoryLeague;
        Move(data);
    }

    public void Move(Data data, bool isUpdateEnjoy = true)
    {
        this.data = data;
        DoRect(this.data.currentMap.id);
        Debug.Log(this.data.currentRound);
        int currentRound = this.data.currentRound;

        // Each gap between stops is an equal share of the bar: with 5 items perAmount is 0.25, so
        // round 2 fills to 0.5.
        float perAmount = 1 / (float)(settlementHallItems.Count - 1);
        fillImg.fillAmount = currentRound * perAmount;
        // The icon stays put when Rank exceeds victoryLeague or the round is already the last;
        // otherwise it advances one stop.
        if (GameController.instance.Rank > victoryLeague || currentRound >= this.data.currentMap.maps.Count - 1)
        {
            // With isUpdateEnjoy false the current sprite is kept, but SetNativeSize still resizes
            // the icon to it.
            if (isUpdateEnjoy)
            {
                characterIconRect.sprite = GetCharacterSideSprite(GameController.instance.ChooseModeID);
            }
            characterIconRect.SetNativeSize();

            SettlementHallItem target = GetSettlementHallItem(currentRound);
            Vector2 rect = new Vector2(characterIconRect.rectTransform.anchoredPosition.x, target.rect.localPosition.y);
            characterIconRect.rectTransform.anchoredPosition = rect;
            // The 3-loop yoyo ends at alpha 0, so both completion paths fade the icon back to 1
            // before showing confirm.
            characterIconRect.DOColor(new Color(1, 1, 1, 0), 0.5f).SetLoops(3, LoopType.Yoyo).onComplete = () =>
            {
                if (GameController.Data.EachGameGetGold <= 0)
                {                    
                    characterIconRect.DOColor(new Color(1,1,1,1), 0.5f).onComplete = () => {
                        mainView.settlementHall.confirmBtn.gameObject.SetActive(true);
                    };
                }
                else
                {
                    mainView.getGoldGo.gameObject.SetActive(true);
                    mainView.GetGold(this.data.currentMap,this.data.currentRound,()=> {
                        //播放完获取金币动画后播放结算大厅动画
                        characterIconRect.DOColor(new Color(1, 1, 1, 1), 0.5f).onComplete = () =>
                        {
                            mainView.settlementHall.confirmBtn.gameObject.SetActive(true);
                        };
                        
                    });
                }
                
            };                       
        }
        else
        {
            if (isUpdateEnjoy)
            {
                characterIconRect.sprite = GetCharacterHappySprite(GameController.instance.ChooseModeID);
            }
            characterIconRect.SetNativeSize();

            // One share past the current fill; for example, round 1 with 5 items goes from 0.25 to
            // 0.5.
            float fill = fillImg.fillAmount + perAmount;
            SettlementHallItem target = GetSettlementHallItem(this.data.currentRound + 1);
            SettlementHallItem settlementHallItem = GetSettlementHallItem(this.data.currentRound);
            Vector2 rect = new Vector2(characterIconRect.rectTransform.anchoredPosition.x, settlementHallItem.rect.localPosition.y);
            // The icon is snapped to the current stop first, so the tween below always starts from
            // there.
            characterIconRect.rectTransform.anchoredPosition = rect;//把角色设置在终点
            
            // Declared before the coroutines so the move's completion callback can stop the
            // scaling loop.
            Coroutine scaleCoroutine = null;
            StartCoroutine(MoveCharacterIcon());
            scaleCoroutine = StartCoroutine(ScaleItemsNearIcon());
            IEnumerator MoveCharacterIcon()
            {               
                // After a 0.5 s pause, the fill and the icon move together over 3 s.
                yield return new WaitForSeconds(0.5f);
                fillImg.DOFillAmount(fill, 3);//地图滚动
                characterIconRect.rectTransform.
                DOAnchorPos(new Vector2(characterIconRect.rectTransform.anchoredPosition.x, 
                target.rect.localPosition.y), 3).onComplete = () =>
                {
                    if (GameController.Data.EachGameGetGold <= 0)
                    {                            
                        mainView.settlementHall.confirmBtn.gameObject.SetActive(true);
                    }
                    else
                    {
                        
                        mainView.getGoldGo.gameObject.SetActive(true);
                        mainView.GetGold(this.data.currentMap, this.data.currentRound, () => {
                            mainView.settlementHall.confirmBtn.gameObject.SetActive(true);
                        });
                    }
                    // Ends the per-frame scaling; the tweens already started still run, so the
                    // target stop is left enlarged.
                    if (scaleCoroutine != null)
                    {
                        StopCoroutine(scaleCoroutine);
                    }
                    
                };//角色立绘滚动
                
            }

            IEnumerator ScaleItemsNearIcon()
            {
                // Each frame, every item within 10 units of the icon's local y tweens to its
                // origin scale plus 0.25 on each axis, and every other item tweens back to its
                // origin scale, each tween lasting 0.5 s.
                while (true)
                {
                    yield return null;
                    foreach (var item in settlementHallItems)
                    {
                        float upPos = item.rect.localPosition.y + 10;
                        float downPos = item.rect.localPosition.y - 10;
                        Vector3 originScale = item.GetOriginScale();
                        if (characterIconRect.rectTransform.localPosition.y>=downPos&&
                            characterIconRect.rectTransform.localPosition.y<=upPos)
                        {
                            item.transform.DOScale(new Vector3(originScale.x + 0.25f, originScale.y + 0.25f, originScale.z + 0.25f), 0.5f);
                        }
                        else
                        {
                            item.transform.DOScale(originScale, 0.5f);
                        }
                    }
                }

            }
        }
    }

    public SettlementHallItem GetSettlementHallItem(int index)
    {
        // Reverses and clamps the index: with 5 items, index 0 gives item 4, index 4 gives item 0,
        // index 7 gives item 0, and index -2 gives item 4.
        int last = settlementHallItems.Count - 1 - index;
        if (last < 0)
        {
            last = 0;
        }
        else if (last > settlementHallItems.Count - 1)
        {
            last = settlementHallItems.Count - 1;
        }
        return settlementHallItems[last];
    }

    public List<SettlementHallItem> GetSettlementHallItems()
    {
        return settlementHallItems;
    }

    Sprite GetCharacterHappySprite(int id)
    {
        // ChooseModeID needs a matching entry; otherwise .sprite is read from a null
        // CharacterIcon.
        return roleHappyIcons.FirstOrDefault(x => x.id == id).sprite;
    }

    Sprite GetCharacterSideSprite(int id)
    {
        return characterSideIcons.FirstOrDefault(x => x.id == id).sprite;
    }

    public void SetCharacterIconRect()
    {
        characterIconRect.sprite = GetCharacterSideSprite(GameController.instance.ChooseModeID);
        characterIconRect.SetNativeSize();
    }

    public void SetCharacterHappyIconRect()
    {
        characterIconRect.sprite = GetCharacterHappySprite(GameController.instance.ChooseModeID);
        characterIconRect.SetNativeSize();
    }

    /// <summary>
    /// 渐变
    /// </summary>
    /// <param name="a"></param>
    public void GradientGraphics(float a, Action onComplete =null)
    {
        // Waits 0.5 s to match the graphics' tween, which is longer than the items' 0.25 s fade.
        IEnumerator CompleteAfterFade()
        {
            yield return new WaitForSeconds(0.5f);
            if (onComplete!=null)
            {
                onComplete();
            }
            
        }
        foreach (var item in settlementHallItems)
        {
            item.Gradient(a);
        }

        foreach (var item in graphics)
        {
            item.DOColor(new Color(1, 1, 1, a), 0.5f);
        }

        StartCoroutine(CompleteAfterFade());
    }

    void DoRect(int id)
    {
        RectTransform goldGo = mainView.getGoldGo.GetComponent<RectTransform>();
        RectTransform confirmGo = settlementHall.confirmBtn.GetComponent<RectTransform>();
        // Places gold and confirm for each listed series id within 0.01 s; any other id leaves
        // both where they are.
        switch (id)
        {
            case 9001:
                goldGo.DOAnchorPos(new Vector2(-56, -486), 0.01f);
                confirmGo.DOAnchorPos(new Vector2(0, -736), 0.01f);
                break;
            case 9002:
                goldGo.DOAnchorPos(new Vector2(-56, -577), 0.01f);
                confirmGo.DOAnchorPos(new Vector2(0, -827), 0.01f);
                break;
            case 9003:
                goldGo.DOAnchorPos(new Vector2(-56, -618), 0.01f);
                confirmGo.DOAnchorPos(new Vector2(0, -868), 0.01f);
                break;
            case 9004:
                goldGo.DOAnchorPos(new Vector2(-56, -817), 0.01f);
                confirmGo.DOAnchorPos(new Vector2(0, -1034), 0.01f);
                break;
            case 9005:
                goldGo.DOAnchorPos(new Vector2(-56, -940), 0.01f);
                confirmGo.DOAnchorPos(new Vector2(0, -1129), 0.01f);
                break;
        }                       
    }
}
