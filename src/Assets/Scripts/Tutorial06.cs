/*
 * Plays a three-line rooster dialog over a high-contrast background once after the tutorial is
 * passed. Awake checks the TutorialCompleted key for the value Tutorial05 stores, starts
 * RunTutorial06 and resets the key to 0, so later loads skip the dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;

public class Tutorial06 : MonoBehaviour
{
    [SerializeField] Animator bgAnimator;
    [SerializeField] GameObject highContrastBg;
    [SerializeField] DialogPrinter dialogPrinter;
    [SerializeField] string[] dialogs;
    [SerializeField] AudioClip[] roosterClips;
    int dialogIndex;

    private void Awake()
    {
        // Any other stored value, including 0 for a missing key, leaves the background and printer
        // untouched.
        if(PlayerPrefs.GetInt("TutorialCompleted") != 1984)
        {
            return;
        }
        highContrastBg.gameObject.SetActive(true);
        dialogPrinter.gameObject.SetActive(true);

        StartCoroutine(RunTutorial06());
        PlayerPrefs.SetInt("TutorialCompleted", 0);
    }

    IEnumerator RunTutorial06()
    {
        yield return null;
        dialogPrinter.gameObject.SetActive(true);

        dialogPrinter.Print(dialogs[dialogIndex++], GetClip());
        while (dialogPrinter.isRunning)
        {
            yield return null;
        }

        dialogPrinter.Print(dialogs[dialogIndex++], GetClip());
        while (dialogPrinter.isRunning)
        {
            yield return null;
        }

        dialogPrinter.Print(dialogs[dialogIndex++], GetClip());
        while (dialogPrinter.isRunning)
        {
            yield return null;
        }

        // The background is hidden only after the third line has finished.
        highContrastBg.gameObject.SetActive(false);
    }
    AudioClip GetClip()
    {
        int last = roosterClips.Length - 1;
        int randVal = Random.Range(0, last + 1);
        return roosterClips[randVal];
    }
}
