/*
 * Plays a badge's Animator and fades its listed graphics. DoAnim turns the Animator on or off, and
 * OnAnimWasOver forwards to the onAnimWasOver hook. Gradient tweens every graphic to white at the
 * target alpha over 1.2 seconds. A coroutine then waits the same time, runs the callback, and
 * hides the object when the target alpha is zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BadgeAnim : MonoBehaviour
{
    public Animator anim;
    public List<MaskableGraphic> graphics;
    public Action onAnimWasOver;


    // Called by animation clip
    public void OnAnimWasOver()
    {
        Debug.Log("Anim WasOver");
        if (onAnimWasOver != null)
        {
            onAnimWasOver();
        }
    }

    /// <summary>
    /// 播放动画
    /// </summary>
    /// <param name="isPlay">If set to <c>true</c> is play.</param>
    public void DoAnim(bool isPlay = true)
    {
        anim.enabled = isPlay;
        Debug.Log("Do Anim");
    }

    #region       //背景渐变

    /// <summary>
    /// 背景淡入淡出
    /// </summary>
    /// <param name="a">目标透明度，0为淡出</param>
    /// <param name="callback">Callback.</param>
    public void Gradient(float a, Action callback = null)
    {
        // The same duration drives both the tweens and the coroutine's wait, so the callback runs
        // as the fades finish.
        float spped = 1.2f;
        foreach (var graphin in graphics)
        {
            graphin.DOColor(new Color(1, 1, 1, a), spped);
        }
        StartCoroutine(ie_Gradient(spped, callback, a));
    }

    /// <summary>
    /// 渐变结束后执行回调，淡出时隐藏
    /// </summary>
    private IEnumerator ie_Gradient(float spped, Action callback, float a)
    {
        yield return new WaitForSeconds(spped);
       
        if (callback != null)
        {
            callback();
        }
        // This is an exact comparison: only a target of exactly 0 hides the object, while a fade
        // to 0.01 leaves it active.
        if (a == 0) { 
        gameObject.SetActive(false);
        }
    
    }

    #endregion
}
