/*
 * Shows one selectable role in the lobby role list and drives the shared main view when that role
 * is clicked. SetData must run before Start, because HandleData reads the stored data when Start
 * sets the sprites, cost text and gray or normal material from IsUnlocked. A click highlights this
 * item and rebuilds the preview model and its equipment only when the role differs from
 * GameController's chosen one. It then records the new choice and switches main view controls
 * according to the lock state. Recover undoes the highlight.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RoleItemRenderer : ItemRenderer
{
    public Image head;
    public Image nick;
    public Text unlockedCostTxt;
    public Button button;
    public Material grayMat;
    public Image border;
    public Image unlockedCostBg;
    public Image lockImg;
    public MainView mainView;
    public bool IsUnlocked { get; set; }
    public bool IsDisplayHighestScore { get; set; }
    public bool IsDisplayHighestTitle { get; set; }
    public Image bg;
    /// <summary>
    /// Scale the item tweens to when selected. Recover tweens back to originScale instead.
    /// </summary>
    Vector3 targetScale = new Vector3(0.65f,0.65f,0.65f);
    
    ObjectProperty data;
    Material headOriginMat;
    Vector3 originScale;

    public void SetData(ObjectProperty data)
    {
        this.data = data;
        // Taken here, before any selection tween, so Recover has the resting scale to return to.
        originScale = transform.localScale;
    }

    public ObjectProperty GetData()
    {
        return data;
    }

    private void Start()
    {
        // Caches the head's starting material before HandleData may swap in grayMat. The unlocked
        // branch restores both head and bg from this cache.
        headOriginMat = head.material;
        HandleData();
        button.onClick.AddListener(OnButtonClick);

        head.SetNativeSize();
        // After SetNativeSize the head is drawn at twice its sprite size, e.g. a 100x120 sprite
        // gets a 200x240 rect.
        head.rectTransform.sizeDelta = head.rectTransform.sizeDelta * 2f;
    }

    private void OnDestroy()
    {
        button.onClick.RemoveListener(OnButtonClick);
    }

    /// <summary>
    /// Takes the head sprite from mainView and loads the nickname sprite from Resources by role ID.
    /// A locked role grays its head and background; an unlocked one restores the cached material
    /// and hides the cost text and its background. Refresh calls this again so that a changed
    /// IsUnlocked is shown.
    /// </summary>
    private void HandleData()
    {
        head.sprite = mainView.GetRoleSprite(data.ID);
        nick.sprite = Resources.Load<Sprite>("Sprites/Lobby/RoleNicks/"+ data.ID);
        unlockedCostTxt.text = data.UnlockCost.ToString();
        
        if(!IsUnlocked)
        {
            head.material = grayMat;
            bg.material = grayMat;
            lockImg.gameObject.SetActive(false);
        }
        else
        {
            head.material = headOriginMat;
            bg.material = headOriginMat;
            unlockedCostBg.gameObject.SetActive(false);
            unlockedCostTxt.gameObject.SetActive(false);
            lockImg.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Forwards to mainView only when this role is not the one currently chosen in GameController.
    /// </summary>
    void SwitchCharacterMask()
    {
        if (data.ID != GameController.instance.ChooseModeID)
        {
            mainView.SwitchCharacterMask();
        }

    }

    /// <summary>
    /// 刷新UI状态
    /// </summary>
    private void RefreshUI()
    {
        
        // Before this item's own cost is hidden, every locked item in the list gets its cost text
        // shown again and its cost background hidden. This resets whichever item was selected
        // before.
        foreach (var item in mainView.GetRoleItems())
        {
            if (!item.IsUnlocked)
            {
                item.unlockedCostBg.gameObject.SetActive(false);
                item.unlockedCostTxt.gameObject.SetActive(true);
            }
        }
        
        unlockedCostBg.gameObject.SetActive(false);
        unlockedCostTxt.gameObject.SetActive(false);
        // Locked role: the unlock button, carrying this role's cost, replaces the start button,
        // and the map, user, store and equipment panels are hidden.
        if (!IsUnlocked)
        {
            mainView.OnEquipmentMask(true);
            mainView.unlockRoleBtn.gameObject.SetActive(true);
            mainView.startGameBtn.gameObject.SetActive(false);
            mainView.unlockRoleTxt.text = data.UnlockCost.ToString();
            mainView.mapGo.gameObject.SetActive(false);
            mainView.userGo.gameObject.SetActive(false);
            mainView.storeBtn.gameObject.SetActive(false);
            mainView.equipmentGo.gameObject.SetActive(false);
            mainView.equipmentMaskBtn.gameObject.SetActive(false);
            mainView.roleUnlockedImg.gameObject.SetActive(true);
        }
        else
        {
            mainView.unlockRoleBtn.gameObject.SetActive(false);
            // Unlocked role: the main panels come back only while the equipment mask is inactive.
            // The mask button is shown when the user panel is still hidden.
            if (!mainView.IsEquipmentMaskActive())
            {
                mainView.startGameBtn.gameObject.SetActive(true);
                mainView.mapGo.gameObject.SetActive(true);
                mainView.userGo.gameObject.SetActive(true);
                mainView.storeBtn.gameObject.SetActive(true);
                mainView.equipmentGo.gameObject.SetActive(true);
            }

            if (!mainView.userGo.gameObject.activeSelf)
            {
                mainView.equipmentMaskBtn.gameObject.SetActive(true);
            }
            mainView.roleUnlockedImg.gameObject.SetActive(false);
        }

        border.gameObject.SetActive(true);
        transform.DOScale(targetScale, 0.5f);
        mainView.RecoverRoleItem();
        nick.gameObject.SetActive(true);
        
        int lastMapIndex = MapSeriesManager.GetIndex(GameController.instance.LastChooseMapData);
        int mapIndex = MapSeriesManager.GetIndex(GameController.instance.ChooseMapData);
        if (lastMapIndex != mapIndex)
        {
            mainView.highestScoreBg.gameObject.SetActive(false);
            mainView.highestTitleBg.gameObject.SetActive(false);
        }
        else
        {
            if (IsDisplayHighestScore)
            {
                mainView.highestScoreBg.gameObject.SetActive(false);
            }
            else
            {
                mainView.highestScoreBg.gameObject.SetActive(false);
            }
            if (IsDisplayHighestTitle)
            {
                mainView.highestTitleBg.gameObject.SetActive(false);
            }
            else
            {
                mainView.highestTitleBg.gameObject.SetActive(false);
            }
        }
        
        mainView.equipBtn.gameObject.SetActive(false);
        mainView.disboardBtn.gameObject.SetActive(false);
        mainView.replaceBtn.gameObject.SetActive(false);
        
        

        // Properties are refreshed for this role after all visibility changes.
        mainView.UpdateProperty(data.ID);
    }

    /// <summary>
    /// Loads this role's model into the main view and updates its map round, then re-applies the
    /// equipment saved for the role.
    /// </summary>
    private void RefreshModel()
    {
     
        mainView.AddPlayer(data.ID);
        mainView.UpdateMapRound(data.ID);
        Equip();
    }

    public void OnButtonClick()
    {
        mainView.SetEquipmentItemsClickBgActive();
        mainView.DoRect(Index);
        GameController.instance.audioManager.Play("ButtonClick", 1);
        // Only roles in the user's unlocked list become LastModelId. Previewing a locked role
        // therefore leaves the last usable model recorded.
        if(Utils.Singleton<UserManager>.Instance.GetUnlockedRoles().Contains(data.ID))
        {
            mainView.LastModelId = data.ID;
        }
        
        //如果不是走同一个ModeID则整个model进行刷新
        if (data.ID != GameController.instance.ChooseModeID)
        {
            
            mainView.ClearModel();
            RefreshModel();
        }
        // The choice is stored after the comparison above, so the model is rebuilt only when the
        // ID actually changes. RefreshUI still runs on every click, including repeated clicks on
        // the same role.
        GameController.instance.ChooseModeID = data.ID;
        
        RefreshUI();
        
        
    }

    /// <summary>
    /// Reapplies the data to the visuals, then replays a full click. That also plays the click
    /// sound and makes this the chosen role.
    /// </summary>
    public void Refresh()
    {
        HandleData();
        OnButtonClick();
    }

    public void Recover()
    {
        border.gameObject.SetActive(false);
        nick.gameObject.SetActive(false);

        transform.DOScale(originScale, 0.5f);
    }

    /// <summary>
    /// Clears the equipment item renderers, then handles each equipment ID the user holds for this
    /// role. An item renderer is spawned only while the equipment mask is active, and the equipment
    /// is applied through mainView.Equip. Properties are refreshed after each piece. With no
    /// equipment, only the UpdateProperty call before the loop runs.
    /// </summary>
    public void Equip()
    {
        mainView.ClearEquipmentItemRenderer();
        var equipments = Utils.Singleton<UserManager>.Instance.GetEquipmentsById(data.ID);
        mainView.UpdateProperty(data.ID);
        foreach (var id in equipments)
        {
            if (mainView.IsEquipmentMaskActive())
            {
                mainView.InstantiateEquipmentItem(id);
            }
            mainView.Equip(data.ID, id, true, false);
            mainView.UpdateProperty(data.ID);
              
        }


    }
}
