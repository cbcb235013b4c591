/*
 * Timed tip showing two player nicknames. Awake publishes the component through the static
 * instance and OnDestroy clears it. Show fills both names, shows the content object and restarts a
 * three-second hide timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TipText : MonoBehaviour
{
    public static TipText instance;
    public Text contentTxt;
    public Text leftNameTxt;//左边玩家昵称
    public Text rightNameTxt;//右边玩家昵称
    
    void Awake()
    {
        instance = this;
    }
    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// 展示
    /// </summary>
    /// <param name="leftContent"></param>
    /// <param name="rightContent"></param>
    /// <returns></returns>
    public TipText Show(string leftContent, string rightContent)
    {
        contentTxt.gameObject.SetActive(true);
        leftNameTxt.text = leftContent;
        rightNameTxt.text = rightContent;
        // Stopping earlier timers lets repeated Show calls restart the countdown, instead of an
        // older coroutine hiding the new tip early.
        StopAllCoroutines();
        StartCoroutine(DelayDisappeared());
        // Returns itself so callers can chain further calls.
        return this;
    }
    /// <summary>
    /// 等delay秒后隐藏
    /// </summary>
    /// <returns></returns>
    public IEnumerator DelayDisappeared(float delay = 3)
    {
        yield return new WaitForSeconds(delay);
        contentTxt.gameObject.SetActive(false);
    }

}
