/*
 * Shows tutorial dialog lines in a panel and advances only when OnDialogClicked is called. Every
 * public Print overload throws while isRunning is set, then activates the panel and starts a
 * coroutine. That coroutine polls the shared waitForClick flag each frame, sets it back to true
 * after each click, and at the end hides the panel and clears isRunning. The narrated overloads
 * also play clips through the single audioPlayer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogPrinter : MonoBehaviour
{
    [SerializeField]
    private Text content;

    [SerializeField]
    private GameObject dialogNode;

    [SerializeField]
    private bool fastMode = true;

    [SerializeField]
    private AudioSource audioPlayer;

    public virtual bool isRunning { get; private set; }

    /// <summary>
    /// True means waiting, and all coroutines share this flag. A click that arrives while no poll
    /// loop is running, such as during a WaitForSeconds or between tasks, stays pending and ends
    /// the next wait at once.
    /// </summary>
    private bool waitForClick = true;

    #region With Delegate

    public virtual void Print(IEnumerable<string> strings)
    {
        if (isRunning)
        {
            throw new InvalidOperationException("dialog printer hasn't finished printed last task");
        }
        isRunning = true;
        dialogNode.SetActive(true);
        StartCoroutine(_Print(strings));
    }

    /// <summary>
    /// Returns the same enumerator it passed to StartCoroutine.
    /// </summary>
    public virtual IEnumerator Print(string str)
    {
        if (isRunning)
        {
            throw new InvalidOperationException("dialog printer hasn't finished printed last task");
        }
        isRunning = true;
        dialogNode.SetActive(true);
        var coroutine = _Print(str);
        StartCoroutine(coroutine);
        return coroutine;
    }

    IEnumerator _Print(string str)
    {
        content.text = str;

        while (waitForClick)
        {
            yield return null;
        }
        waitForClick = true;

        dialogNode.SetActive(false);
        isRunning = false;
    }

    #endregion

    #region With Narration

    public virtual void Print(string str, AudioClip clip)
    {
        if (isRunning)
        {
            throw new InvalidOperationException("dialog printer hasn't finished printed last task");
        }
        // The text is set here because the narrated coroutine below never assigns it.
        content.text = str;
        isRunning = true;
        dialogNode.SetActive(true);
        StartCoroutine(_Print(str, clip));
    }

    IEnumerator _Print(string str, AudioClip clip)
    {
        audioPlayer.clip = clip;
        audioPlayer.Play();
        // In fastMode, only the fixed 0.4 s delay comes before the click poll. Otherwise the whole
        // clip plays first, so a 3 s clip gives 3.4 s before the panel can close.
        if (!fastMode)
        {
            yield return new WaitForSeconds(clip.length);
        }

        yield return new WaitForSeconds(0.4f);

        while (waitForClick)
        {
            yield return null;
        }
        waitForClick = true;

        dialogNode.SetActive(false);
        isRunning = false;
    }

    IEnumerator _Print(IEnumerable<string> strings)
    {
        foreach(var str in strings)
        {
            content.text = str;
            while (waitForClick)
            {
                yield return null;
            }
            waitForClick = true;
        }
        dialogNode.SetActive(false);
        isRunning = false;
    }

    public virtual void Print(string[] strings, AudioClip[] clips)
    {
        if (isRunning)
        {
            throw new InvalidOperationException("dialog printer hasn't finished printed last task");
        }
        // Clip i narrates line i, so the two arrays must pair one to one.
        if(strings.Length != clips.Length)
        {
            throw new ArgumentOutOfRangeException("dialog length and audio clip length aren't equal");
        }
        isRunning = true;
        dialogNode.SetActive(true);
        StartCoroutine(_Print(strings, clips));
    }

    IEnumerator _Print(string[] strings, AudioClip[] clips)
    {
        for (int i = 0; i < strings.Length; i++)
        {
            content.text = strings[i];
            float duration = clips[i].length;
            audioPlayer.clip = clips[i];
            audioPlayer.Play();
            // Each line blocks for the full length of its clip before a click can move on to the
            // next line.
            yield return new WaitForSeconds(duration);

            while (waitForClick)
            {
                yield return null;
            }
            waitForClick = true;
        }
        dialogNode.SetActive(false); 
        isRunning = false;
    }

    #endregion

    /// <summary>
    /// called by UI
    /// </summary>
    public virtual void OnDialogClicked()
    {
        waitForClick = false;
    }
}
