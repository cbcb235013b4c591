/*
 * Draws one tutorial goal row. SetText with a start position moves the text to that x and slides
 * it horizontally onto the target over moveDuration. SetText without a position swaps the text and
 * fires the animator's "scale" trigger. CrossOut shows or hides the strike line and the cross
 * marker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GoalElement : MonoBehaviour
{
    [SerializeField]
    private GameObject imageLine;

    [SerializeField]
    private Text content;

    [SerializeField]
    private RectTransform target;

    [SerializeField]
    private float moveDuration = 1f;

    [SerializeField]
    private Color normalColor;

    [SerializeField]
    private Color crossedOutColor;

    [SerializeField]
    private GameObject cross;

    [SerializeField]
    private Animator animator;

    public void CrossOut(bool should)
    {
        // Alpha is forced to 1 so the crossed-out text is opaque whatever alpha the serialized
        // colour holds.
        crossedOutColor.a = 1f;
        imageLine.SetActive(should);
        if (should)
        {
            content.color = crossedOutColor;
            cross.SetActive(true);
        }
        else
        {
            cross.SetActive(false);
        }
    }


    public void SetText(string str, Vector3 startPosition)
    {
        // Only x is taken from the start position; the text keeps its own y and z, so the slide is
        // purely horizontal.
        startPosition.y = content.transform.position.y;
        startPosition.z = content.transform.position.z;
        content.transform.position = startPosition;
        content.text = str;
        // The slide target takes the text's size.
        target.sizeDelta = content.GetComponent<RectTransform>().sizeDelta;

        StartCoroutine(SlideIn());
    }

    public void SetText(string str)
    {
        content.text = str;
        animator.SetTrigger("scale");
    }

    IEnumerator SlideIn()
    {
        yield return null;
        // The speed is chosen so the distance is covered in moveDuration; with a 300-unit gap and
        // a duration of 1, that is 300 units per second. MoveTowards clamps at the target, so the
        // text never overshoots.
        float moveSpeed = (target.position.x - content.transform.position.x) / moveDuration;
        moveSpeed = Mathf.Abs(moveSpeed);
        var targetPosition = content.transform.position;
        targetPosition.x = target.position.x;

        for (var _moveDuration = moveDuration; _moveDuration > 0; _moveDuration -= Time.deltaTime)
        {
            yield return null;
            content.transform.position = Vector3.MoveTowards(content.transform.position,
                targetPosition, (Time.deltaTime * moveSpeed));
        }

    }
}
