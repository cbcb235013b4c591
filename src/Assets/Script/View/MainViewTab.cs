/*
 * A tab button that slides its view panel open or shut with DOTween. Start records the view's
 * original sizeDelta and anchored position, then collapses it to height 0 at y 193. OpenView
 * tweens back to the recorded values over 0.5 s, and CloseView tweens back to the collapsed state.
 * A click shows the collection's mask, refreshes the role item for LastModelId and toggles this
 * tab; opening it collapses any other tab whose view is active. Tab index 0 also shows the main
 * view's property rect and skill description image, and every other tab hides them.
 */
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.Events;

public class MainViewTab : ItemRenderer
{
    public int index;
    public MainViewTabCollection mainViewTabCollection;
    public Button button;
    public RectTransform view;
    public MainView mainView;
    public Image mask;
    bool isActive;

    private Vector2 viewOriginSizeDelta;
    private Vector2 viewOriginAncordPos;

    private Vector3 originCameraPos;

    void Start()
    {
        button.onClick.AddListener(OnButtonClick);

        //原始的sizeDelta
        viewOriginSizeDelta = view.sizeDelta;
        //隐藏时的sizeDelta
        view.sizeDelta = new Vector2(viewOriginSizeDelta.x, 0);

        //原始的位置
        viewOriginAncordPos = view.anchoredPosition;
        //隐藏时的位置
        view.anchoredPosition = new Vector2(viewOriginAncordPos.x, 193);

        // Captured before any tab can move the camera.
        originCameraPos = Camera.main.transform.position;
    }

    void OnDestroy()
    {
        button.onClick.RemoveAllListeners();
    }

    public void OnButtonClick()
    {
        // The mask goes up on every click; the closing branch turns it off again right away.
        mainViewTabCollection.SetMaskActive(true);
        mainView.OnEquipmentMask(false);//隐藏装备mask
        mainView.GetRoleItem(mainView.LastModelId).OnButtonClick();
        // isActive holds the result of the last OpenView or CloseView call, so a second click on
        // an open tab closes it.
        if (isActive)
        {
            CloseView();
            mainViewTabCollection.SetMaskActive(false);
            
            DoCloseCamera();
        }
        else
        {
            OpenView();

            view.gameObject.SetActive(true);

            //隐藏其他打开的情调
            foreach (var item in mainViewTabCollection.mainViewTabs)
            {
                if (item.index != index)
                {
                    // Only tabs whose view GameObject is active are deactivated and collapsed; the
                    // others are already hidden.
                    if (item.view.gameObject.activeSelf)
                    {
                        item.view.gameObject.SetActive(false);
                        item.CloseView();
                    }
                }
            }
        }
    }

    void OpenView()
    {
        isActive = true;
        view.DOAnchorPos(viewOriginAncordPos, 0.5f);
        view.DOSizeDelta(viewOriginSizeDelta, 0.5f);
        mask.gameObject.SetActive(true);
        if (index==0)
        {
            DoOpenCamera();            
        }
        else
        {
            DoCloseCamera();
        }
        
    }

    public void CloseView()
    {
        isActive = false;
        view.DOAnchorPos(new Vector2(viewOriginAncordPos.x, 193), 0.5f);
        view.DOSizeDelta(new Vector2(viewOriginSizeDelta.x, 0), 0.5f);
        mask.gameObject.SetActive(false);
    }

    void DoCamera(float endValue, float speed)
    {
        Camera.main.transform.DOMoveY(endValue, speed);
    }

    /// <summary>
    /// Only toggles the two main view panels; the camera is not moved here.
    /// </summary>
    void DoOpenCamera()
    {
        mainView.propertyRect.gameObject.SetActive(true);
        mainView.skillDesImg.gameObject.SetActive(true);
    }
    public void DoCloseCamera()
    {
        mainView.propertyRect.gameObject.SetActive(false);
        mainView.skillDesImg.gameObject.SetActive(false);
    }
}
