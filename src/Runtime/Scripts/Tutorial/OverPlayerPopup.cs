/*
 * Pops a notice image over a player, adds a cross sprite after showCrossDelay, holds it for
 * stayDuration, and then fades both out over about fadeDuration. Afterwards it hides everything
 * and restores full alpha so the next call starts opaque, and isRunning blocks overlapping calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OverPlayerPopup : MonoBehaviour
{
    [SerializeField]
    private Transform playerRoot;

    [SerializeField]
    private Image noticeImage;

    [SerializeField]
    private Image crossSprite;

    [SerializeField]
    private float startOffset = 5f;

    [SerializeField]
    private float showCrossDelay = .5f;

    [SerializeField]
    private float stayDuration = .5f;

    [SerializeField]
    private float fadeDuration = .5f;

    private Camera mainCam;

    public virtual bool isRunning { get; private set; }

    public virtual void ShowNotice()
    {
        if (isRunning)
        {
            throw new InvalidOperationException("Over player popup is still running!");
        }
        isRunning = true; mainCam = Camera.main;
        var pos = playerRoot.position;
        pos.y += startOffset;
        // The screen position is taken once, startOffset above the player root, so the popup does
        // not follow the player while it animates.
        var img_pos = mainCam.WorldToScreenPoint(pos);
        noticeImage.transform.position = img_pos;
        gameObject.SetActive(true);
        StartCoroutine(_ShowNotice());
    }

    IEnumerator _ShowNotice()
    {
        noticeImage.gameObject.SetActive(true);
        yield return new WaitForSeconds(showCrossDelay);
        crossSprite.gameObject.SetActive(true);
        yield return new WaitForSeconds(stayDuration);

        // A fadeDuration of 0.5 gives 2 alpha per second, so an image starting at alpha 1 fades in
        // about 0.5 s; both images lose the same amount each frame.
        float speed = 1f / fadeDuration;

        var imgColor = noticeImage.color;
        var crossColor = crossSprite.color;

        while (imgColor.a > 0)
        {
            // The colour is written before it is lowered, so the last alpha applied is still above
            // zero when the loop exits.
            noticeImage.color = imgColor;
            crossSprite.color = crossColor;

            imgColor.a -= Time.deltaTime * speed;
            crossColor.a -= Time.deltaTime * speed;
            yield return null;
        }

        gameObject.SetActive(false);

        noticeImage.gameObject.SetActive(false);
        crossSprite.gameObject.SetActive(false);

        // Alpha goes back to 1 while the images are hidden, ready for the next ShowNotice.
        noticeImage.color = new Color(noticeImage.color.r, noticeImage.color.g,
            noticeImage.color.b, 1);
        crossSprite.color = new Color(crossSprite.color.r, crossSprite.color.g,
            crossSprite.color.b, 1);

        isRunning = false;
    }
}
