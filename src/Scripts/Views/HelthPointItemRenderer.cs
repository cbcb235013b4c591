/*
 * Renders one health-point heart that can break and be restored. Twinkle blinks the icon, then
 * swaps it for a broken heart whose two halves slide apart and tilt before hiding. It calls
 * onComplete at the end of the right half's sequence. Recover shows the whole icon again and puts
 * the halves back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HelthPointItemRenderer : ItemRenderer
{
    public Image icon;  //图标
    public Image mask;
    public GameObject heartBrokenGo;
    public Image leftHeartImg;  //左心
    public Image rightHeartImg; //右心
    public RectTransform rect;

    //两个心在爆炸之前的位置
    private Vector2 originLeftHeartAncorPos;
    private Vector2 originRightHeartAncorPos;

    public int Ally
    {
        get;
        set;
    }

    //闪烁效果（生命点受到伤害的效果）
    public void Twinkle(Action onComplete = null)
    {
        // Three 0.5 s Yoyo loops fade to half alpha, back to full, then to half again. The icon
        // ends at 0.5 alpha after 1.5 s, and Recover fades it back to full.
        icon.DOColor(new Color(1, 1, 1, 0.5f), 0.5f).SetLoops(3, LoopType.Yoyo).onComplete = () =>
        {
            //获得两个心原始所在的位置
            originLeftHeartAncorPos = leftHeartImg.rectTransform.anchoredPosition;
            originRightHeartAncorPos = rightHeartImg.rectTransform.anchoredPosition;
            icon.gameObject.SetActive(false);
            heartBrokenGo.gameObject.SetActive(true);
            leftHeartImg.gameObject.SetActive(true);
            rightHeartImg.gameObject.SetActive(true);
            Sequence leftMoveAndRotation = DOTween.Sequence();

            //左边的心向左移动，同时反向旋转
            var leftHeartLocalMovePoint = new Vector2(originLeftHeartAncorPos.x - 10, originLeftHeartAncorPos.y);
            // Each half moves 10 units outward in 0.3 s, then turns 15 degrees away in another 0.3
            // s. Both sequences run in parallel, so onComplete fires about 0.6 s after the blink
            // ends.
            leftMoveAndRotation.Append(leftHeartImg.rectTransform.DOAnchorPos(leftHeartLocalMovePoint, 0.3f));
            leftMoveAndRotation.Append(leftHeartImg.transform.DORotate(new Vector3(0, 0, 15), 0.3f));
            leftMoveAndRotation.AppendCallback(() =>
            {
                leftHeartImg.gameObject.SetActive(false);
            });

            //右边的心向右移动，同时反向旋转
            Sequence rightMoveAndRotation = DOTween.Sequence();
            var rightHeartLocalMovePoint = new Vector2(originRightHeartAncorPos.x + 10, originRightHeartAncorPos.y);
            rightMoveAndRotation.Append(rightHeartImg.rectTransform.DOAnchorPos(rightHeartLocalMovePoint, 0.3f));
            rightMoveAndRotation.Append(rightHeartImg.transform.DORotate(new Vector3(0, 0, -15), 0.3f));
            rightMoveAndRotation.AppendCallback(() =>
            {
                rightHeartImg.gameObject.SetActive(false);

                if (onComplete != null)
                {
                    onComplete.Invoke();
                }
            });
        };
    }
    //还原生命点爆炸后的样子
    public void Recover()
    {
        icon.gameObject.SetActive(true);
        heartBrokenGo.SetActive(false);
        leftHeartImg.rectTransform.anchoredPosition = originLeftHeartAncorPos;
        rightHeartImg.rectTransform.anchoredPosition = originRightHeartAncorPos;
        icon.DOColor(new Color(1, 1, 1, 1), 0.5f);
    }
}
