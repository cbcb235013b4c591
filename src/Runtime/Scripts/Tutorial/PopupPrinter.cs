/*
 * Shows a banner: the background slides from hidePosition to showPosition while an image slides in
 * from leftHiddenPosition to centerPosition. Both then hold for stayDuration, fade out together,
 * and are reset. Start runs Setup one frame later, and Setup parks the background, derives
 * moveSpeed from the hide-to-show distance, hides the marker transforms and deactivates this
 * object. Print reactivates the object, so it needs Setup to have finished first, or moveSpeed is
 * still zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupPrinter : MonoBehaviour
{
    [SerializeField]
    private Image background; // move

    [SerializeField]
    private Text content;

    [SerializeField]
    private Transform hidePosition;

    [SerializeField]
    private Transform showPosition;

    [SerializeField]
    private Transform leftHiddenPosition;

    [SerializeField]
    private Transform centerPosition;

    [SerializeField]
    private Image contentImage; //move & fade

    [SerializeField]
    private float moveDuration = 2f;

    [SerializeField]
    private float stayDuration = 1f;

    [SerializeField]
    private float fadeOutDuration = 1f;

    private float moveSpeed; // move speed of background, set by Setup()

    public virtual bool isRunning { get; private set; }

    protected virtual void Start()
    {
        StartCoroutine(Setup());
    }

    IEnumerator Setup()
    {
        yield return null;
        background.transform.position = hidePosition.position;
        var distanceVector = hidePosition.position - showPosition.position;
        var distance = distanceVector.magnitude;
        // Setting the speed this way makes the background arrive in moveDuration; points 400 units
        // apart with a duration of 2 give 200 units per second.
        moveSpeed = distance / (moveDuration);
        Debug.Log("Popup Printer moveSpeed: " + moveSpeed.ToString());
        hidePosition.gameObject.SetActive(false);
        showPosition.gameObject.SetActive(false);

        gameObject.SetActive(false);
    }

    public virtual void Print(string str)
    {
        if (isRunning)
        {
            throw new InvalidOperationException("Popup printer is still printing last message");
        }
        // The image stays invisible until the coroutine moves it to the left start point one frame
        // later, so it does not appear at its previous position.
        var color = contentImage.color;
        color.a = 0;
        contentImage.color = color;
        gameObject.SetActive(true);
        isRunning = true;
        StartCoroutine(_Print(str));
    }

    public virtual void Print()
    {
        // Passing null keeps the image-only popup; when a content Text is assigned, its text is
        // set to null.
        Print(null);
    }

    IEnumerator _Print(string str)
    {
        if (content != null)
        {
            content.text = str;
        }
        yield return null;

        contentImage.transform.position = leftHiddenPosition.position;
        var contentColor = contentImage.color;
        contentColor.a = 1f;

        contentImage.color = contentColor;
        float _moveDuration = moveDuration;
        // The speed uses only the horizontal gap, so the image reaches centre in about
        // moveDuration when the two points share y and z.
        var leftMoveSpeed = ((centerPosition.position.x - contentImage.transform.position.x)
            / moveDuration);

        // The loop counts moveDuration down by deltaTime, and MoveTowards clamps at each target,
        // so neither element overshoots.
        while (_moveDuration > 0)
        {
            yield return null;
            background.transform.position = Vector3.MoveTowards(background.transform.position, showPosition.position,
                moveSpeed * Time.deltaTime);

            contentImage.transform.position = Vector3.MoveTowards(contentImage.transform.position, centerPosition.position,
                leftMoveSpeed * Time.deltaTime);
            _moveDuration -= Time.deltaTime;
        }

        yield return new WaitForSeconds(stayDuration);

        float _fadeOutDuration = fadeOutDuration;

        // The fade starts from the background's current alpha, at 1/fadeOutDuration per second,
        // and the content image copies the background alpha every frame.
        var fadeOutSpeed = 1 / fadeOutDuration;

        while (_fadeOutDuration > 0)
        {
            yield return null;
            _fadeOutDuration -= Time.deltaTime;
            var backgroundColor = background.color;
            backgroundColor.a -= fadeOutSpeed * Time.deltaTime;
            background.color = backgroundColor;
            var _alpha = backgroundColor.a;
            contentColor = contentImage.color;
            contentColor.a = _alpha;
            contentImage.color = contentColor;
        }

        gameObject.SetActive(false);

        // The background is parked off screen again and its alpha restored; the image's alpha is
        // zeroed by the next Print instead.
        background.transform.position = hidePosition.position;
        if (content != null)
        {
            contentColor = content.color;
            contentColor.a = 1;
            content.color = contentColor;
        }
        var imgColor = background.color;
        imgColor.a = 1;
        background.color = imgColor;

        isRunning = false;

    }
}
