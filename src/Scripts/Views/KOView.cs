/*
 * Places screen-space markers over world objects. ShowGetCoinTimer clones a template image under
 * this object with the given sprite and sets it at the target's screen position plus an offset.
 * Update keeps the clone there every frame until DestroyCoinTimerImg removes it. Update also moves
 * KO and stun images to follow their targets, but only when both the image and target fields are
 * set.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class KOView : MonoBehaviour
{
    public static KOView instance;

    public Image koImg;
    public Image stunImg;

    private Image ko;
    private Transform koTrans;
    private Vector3 koOffset;
    private bool isMajor;

    private Image stun;
    private Transform stunTrans;
    private Vector3 stunOffset;

    public Image getCoinTimerImg;
    private Image currentCoinTimerImg;
    private Vector3 getCoinTimerOffset;
    private Transform getCoinTrans;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    //显示KO图
    public void ShowKO(Transform trans, Vector3 offset, int playerId, bool isMajor =  false)
    {
    }

    //显示小怪眩晕图
    public void ShowStun(Transform trans, Vector3 offset, bool isMajor = false)
    {
    }

    //隐藏眩晕图
    public void HideStun()
    {
    }

    //显示获得接力棒计时器
    public void ShowGetCoinTimer(Sprite sprite, Transform trans, Vector3 offset)
    {
        getCoinTimerOffset = offset;
        getCoinTrans = trans;
        // Only the latest clone is tracked. A second call replaces the reference, so
        // DestroyCoinTimerImg removes only the newest one.
        currentCoinTimerImg = Instantiate(getCoinTimerImg, transform);
        currentCoinTimerImg.preserveAspect = true;
        currentCoinTimerImg.sprite = sprite;
        currentCoinTimerImg.gameObject.SetActive(true);

        Vector3 screenPoint = Camera.main.WorldToScreenPoint(trans.position);
        currentCoinTimerImg.transform.position = screenPoint + offset;
    }

    public void DestroyCoinTimerImg()
    {
        // Unity's bool check is false for a null or destroyed image, so a repeat call, or a call
        // with no timer shown, does nothing.
        if (currentCoinTimerImg)
        {
            Destroy(currentCoinTimerImg.gameObject);
        }
    }

    private void UpdateGetCoinTimerImgPos()
    {
        if (currentCoinTimerImg && getCoinTrans)
        {
            Vector3 screenPoint = Camera.main.WorldToScreenPoint(getCoinTrans.position);
            currentCoinTimerImg.transform.position = screenPoint + getCoinTimerOffset;
        }
    }

    private void Update()
    { 
        // KO images follow their target only when isMajor is false, and stun images only when it
        // is true.
        if (ko && koTrans && !isMajor )
        {
            Vector3 screenPoint = Camera.main.WorldToScreenPoint(koTrans.position);
            ko.transform.position = screenPoint + koOffset;
        }

        if (stun && stunTrans && isMajor)
        {
            Vector3 screenPoint = Camera.main.WorldToScreenPoint(stunTrans.position);
            stun.transform.position = screenPoint + stunOffset;
        }

        UpdateGetCoinTimerImgPos();
    }

    private IEnumerator DestroyKOImage(GameObject go, float delay = 1f)
    {
        yield return new WaitForSeconds(delay);
        Destroy(go);
    }
}
