/*
 * Shows one eliminated player's card and its animations. SetData stores a PlayerData, and Start
 * uses it to pick the icon sprite by character ID and set the label. The first DoAnim runs once:
 * it slides the card to a given position, draws two red crosses, pops the eliminated stamp and
 * plays a sound. It then waits two seconds and slides the card off to (1000, -50), calling the
 * optional callbacks at each stage. The second DoAnim fades the icon and label to a given alpha.
 */
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StruckOutItemRenderer : ItemRenderer
{
    public Image icon;
    public Image rightRedCrossImg;
    public Image leftRedCrossImg;
    public Text nameTxt;
    public Image weedOutImg;//被淘汰
    public RectTransform rect;
    public AudioSource struckAudio;
    /// <summary>
    /// Init returns early while this is null, so SetData must be called before Start to fill the
    /// card.
    /// </summary>
    PlayerData data;
    /// <summary>
    /// Set by the first positional DoAnim and never cleared here, so any later call to that
    /// overload does nothing.
    /// </summary>
    bool isDoAnim;
    /// <summary>
    /// Both sprite arrays are per-instance caches, loaded on the first GetRoleSprite call and
    /// reused after that.
    /// </summary>
    private Sprite[] roleSprites;
    private Sprite[] roleSprites2;

    public void SetData(PlayerData data)
    {
        this.data = data;
    }
    private void Start()
    {
        Init();
    }

    private void Init()
    {
        if (data == null) return;
        icon.sprite = GetRoleSprite(data.Character.ID);
        icon.SetNativeSize();
        nameTxt.text = "被淘汰";
    }

    /// <summary>
    /// 获取角色Sprite
    /// </summary>
    /// <param name="modelID">模型ID</param>
    /// <returns></returns>
    public Sprite GetRoleSprite(int modelID)//"Sprites/Lobby/Role/1"
    {
        if (roleSprites == null)
        {
            roleSprites = Resources.LoadAll<Sprite>("Sprites/Lobby/Role");
        }
        if (roleSprites2 == null)
        {
            roleSprites2 = Resources.LoadAll<Sprite>("Sprites/Lobby/Role2");
        }
        // Matches on a sprite name equal to the ID in decimal, so ID 12 finds a sprite named "12".
        // The Role folder is searched first, then Role2; the result is null if neither has it.
        Sprite temp = roleSprites.FirstOrDefault(x => x.name == modelID.ToString());
        if (temp != null)
        {
            return temp;
        }
        else
        {
            return roleSprites2.FirstOrDefault(x => x.name == modelID.ToString());
        }
    }

    public void DoAnim(Vector2 anchorPos, Action onStart = null, Action onComplete = null, Action onDelay = null, Action onAnimWasOver = null)
    {
        if (!isDoAnim)
        {
            isDoAnim = true;
            Sequence sequence = DOTween.Sequence();
            // onStart fires only when the slide-in ends, and the crosses are activated here, just
            // before their fill tweens run.
            sequence.Append(rect.DOAnchorPos(anchorPos, 0.5f).OnComplete(() =>
            {
                onStart?.Invoke();
                rightRedCrossImg.gameObject.SetActive(true);
                leftRedCrossImg.gameObject.SetActive(true);
            }));
            sequence.Append(rightRedCrossImg.DOFillAmount(1, 0.1f));
            sequence.Append(rightRedCrossImg.rectTransform.DOAnchorPos(Vector2.zero, 0.2f));
            sequence.Append(leftRedCrossImg.DOFillAmount(1, 0.1f));
            // When the second cross settles, the stamp scales in without being part of the
            // sequence, and onAnimWasOver runs before the sound plays.
            sequence.Append(leftRedCrossImg.rectTransform.DOAnchorPos(Vector2.zero, 0.2f).OnComplete(() =>
            {
                weedOutImg.gameObject.SetActive(true);
                weedOutImg.transform.DOScale(1, 0.5f);
                onAnimWasOver?.Invoke();
                struckAudio.Play();
            }));
            sequence.AppendInterval(2f);
            // After the two-second hold, onDelay fires first. onComplete fires only when the
            // separate exit slide finishes.
            sequence.AppendCallback(() =>
            {
                onDelay?.Invoke();
                rect.DOAnchorPos(new Vector2(1000, -50), 0.5f).onComplete = () =>
                {
                    onComplete?.Invoke();
                };
            });
        }
    }
    /// <summary>
    /// Tweens to white with alpha a, so any other tint on the icon or label is replaced. Only the
    /// icon tween reports completion.
    /// </summary>
    public void DoAnim(float a, float speed, Action onComplete = null)
    {
        icon.DOColor(new Color(1, 1, 1, a), speed).onComplete = () =>
        {
            onComplete?.Invoke();
        };
        nameTxt.DOColor(new Color(1, 1, 1, a), speed);
    }
}
