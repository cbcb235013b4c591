/*
 * Shows a panel and a mask in one of two layouts: with isActiveConfirm only the confirm button is
 * shown, otherwise yes and no are shown. No closes the popup. Open returns this so the caller can
 * chain calls.
 */
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.Events;

public class PopupView : MonoBehaviour
{
    public Button confirmBtn;
    public Button yesBtn;
    public Button noBtn;
    public GameObject panel;
    public GameObject mask;

    void Start()
    {
        // Only noBtn gets a listener in this class; confirm and yes get none here.
        noBtn.onClick.AddListener(OnExit);
    }

    public PopupView Open(bool isActiveConfirm = false)
    {
        panel.gameObject.SetActive(true);
        mask.gameObject.SetActive(true);
        if (isActiveConfirm)
        {
            confirmBtn.gameObject.SetActive(true);
            yesBtn.gameObject.SetActive(false);
            noBtn.gameObject.SetActive(false);
        }
        else
        {
            confirmBtn.gameObject.SetActive(false);
            yesBtn.gameObject.SetActive(true);
            noBtn.gameObject.SetActive(true);
        }
        
        return this;
    }

    public void Close()
    {
        panel.gameObject.SetActive(false);
        mask.gameObject.SetActive(false);
    }


    void OnExit()
    {
        Close();
    }
}
