/*
 * Holds the tab list and a shared mask button. Start hides every tab view and wires up the mask.
 * Tapping the mask collapses all tabs, hides their panels, hides the mask and re-clicks the role
 * item for LastModelId.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 主界面-tab按钮集合
/// </summary>
public class MainViewTabCollection : MonoBehaviour
{
    public List<MainViewTab> mainViewTabs;
    public Button maskBtn;
    public MainView mainView;

    void Start()
    {
        foreach (var item in mainViewTabs)
        {
            item.view.gameObject.SetActive(false);
        }

        maskBtn.onClick.AddListener(OnMask);
    }

    public void OnMask()
    {        
        foreach (var item in mainViewTabs)
        {
            item.CloseView();
            item.DoCloseCamera();
        }
        SetMaskActive(false);
        mainView.GetRoleItem(mainView.LastModelId).OnButtonClick();
    }

    public void SetMaskActive(bool isActive)
    {
        maskBtn.gameObject.SetActive(isActive);
    }
}
