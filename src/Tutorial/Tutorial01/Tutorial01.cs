/*
 * Runs the first tutorial scene as one long coroutine: opening dialog, a popup, a coin goal, a
 * mannequin-pushing goal, then credits and the stage-clear panel. Callbacks from the fall detector
 * and the coin only set flags, which the coroutine polls each frame. Two side coroutines run
 * alongside it: HandleFallen respawns the player after each fall, and MannequinWatcher activates
 * more mannequins in batches. Start must subscribe the callbacks and hide the mannequins before
 * the sequence begins.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Tutorial01 : MonoBehaviour
{
    /// <summary>
    /// These are set by CollectCoin and OnObjectFallen. RunTutorial01 and HandleFallen poll them to
    /// move between phases and to pick the respawn point.
    /// </summary>
    public bool collectCoinCompleted = false;
    public bool pushMannequinCompleted = false;

    [SerializeField]
    private PlayerObject roosterTutor;

    [SerializeField]
    private GameObject[] mannequins;

    [SerializeField]
    private PlayerObject playerCharacter;

    [SerializeField]
    private APRController playerAprController;

    [SerializeField]
    private Vector3 spawnPoint1;

    [SerializeField]
    private Vector3 spawnPoint2;

    [SerializeField]
    private Text dialogContent;

    [SerializeField]
    private string[] dialogStrings;

    [SerializeField]
    private TutorialGoal[] goals;

    [SerializeField]
    private string[] popupStrings;

    [SerializeField]
    private string[] fallenText;

    [SerializeField]
    private TutorialFallDetector fallDetector;

    [SerializeField]
    private DialogPrinter dialogPrinter;

    [SerializeField]
    private Tutorial01Coin tutorialCoin;

    [SerializeField]
    private Image dialogBg;

    [SerializeField]
    private AudioClip[] dialogClips;

    [SerializeField]
    private PopupPrinter popupPrinter;

    [SerializeField]
    private GoalPrinter goalPrinter;

    [SerializeField]
    private OverPlayerPopup overPlayerPopup;

    [SerializeField]
    private GameObject stageClearPanel;

    [SerializeField]
    private GameObject joyStick;

    [SerializeField]
    private Rigidbody playerRigidbody;    

    [SerializeField]
    private TutorialAnimator1 tutorialAnimator;

    [SerializeField]
    private Animator dialogBgAnimator;

    [SerializeField]
    private float spawnInterval = 3f;

    [SerializeField]
    private GameObject joyStickBg;

    [SerializeField]
    private GameObject bgmPlayer;

    [SerializeField]
    private GameObject endCredit;

    [SerializeField]
    private GameObject starBurst;

    [SerializeField]
    private float fadeOutDuration = 2f;

    [SerializeField]
    private TutorialCam tutorialCam;

    [SerializeField]
    private GameObject[] tutStars;

    [SerializeField]
    private AudioSource singleGoalAudio;

    [SerializeField]
    private AudioSource multiGoalAudio;

    [SerializeField]
    private float soundInterval = 0.5f;

    /// <summary>
    /// OnObjectFallen sets this flag and HandleFallen clears it, so each fall is handled once.
    /// </summary>
    private bool playerFallen = false;

    private bool tutorialOver = false;

    /// <summary>
    /// This is a cursor into dialogStrings that is advanced after each read. RunTutorial01 prints
    /// five lines in order, so indices 0 to 4 must exist.
    /// </summary>
    private int lineIndex;

    private int popupIndex;

    /// <summary>
    /// After each AppendGoal this points one past the active goal, which is why the active goal is
    /// read as goals[goalIndex - 1].
    /// </summary>
    private int goalIndex;

    private int fallenMannequinCount;

    /// <summary>
    /// Stays at 0 during the coin phase and becomes 1 once the coin is collected. It selects the
    /// fall message from fallenText.
    /// </summary>
    private int fallenTextIndex;

    private int availableMannequinCount;

    /// <summary>
    /// Stays zero until the first mannequin falls. MannequinWatcher does not start its spawn
    /// countdown before then.
    /// </summary>
    private float lastDropTime;

    private int mannequinIndex;

    private int playerFallenCount;

    private float gameStartTime;

    private float lastCompleteTime;

    private float completionCount;

    private Queue<int> playerFallenQueue = new Queue<int>();

    private void Start()
    {
        // The dialog background starts fully opaque. It is brightened and hidden after the first
        // line.
        var color = dialogBg.color;
        color.a = 1f;
        dialogBg.color = color;

        // Ally 1 identifies the player. The fall handler and the coin trigger both check for it.
        roosterTutor.ally = 2;
        playerCharacter.ally = 1;

        PlayerData playerData = new PlayerData();
        playerData.Character = new ObjectProperty();
        playerData.Character.VelocityLevel = 7;
        playerCharacter.SetPlayerData(playerData);

        // Both callbacks are subscribed before the tutorial coroutine starts, so falls and the
        // pickup are never missed.
        fallDetector.TriggerEntered += OnObjectFallen;
        tutorialCoin.OnPlayerEntered += CollectCoin;

        goalPrinter.gameObject.SetActive(false);
        joyStick.SetActive(false);

        for (int i = 0; i < mannequins.Length; i++)
        {
            mannequins[i].SetActive(false);
        }

        StartCoroutine(RunTutorial01());
    }

    private IEnumerator RunTutorial01()
    {
        // Fall handling runs in parallel for the whole tutorial.
        StartCoroutine(HandleFallen());

        gameStartTime = Time.time;

        dialogBgAnimator.gameObject.SetActive(true);

        dialogPrinter.Print(dialogStrings[lineIndex++], GetClip());

        while (dialogPrinter.isRunning)
        {
            yield return null;
        }

        bgmPlayer.SetActive(true);

        dialogBgAnimator.SetBool("brighten", true);
        yield return new WaitForSeconds(fadeOutDuration);
        dialogBgAnimator.gameObject.SetActive(false);

        dialogPrinter.Print(dialogStrings[lineIndex++], GetClip());

        // Unlike the other waits, this one lasts until the printer object has been deactivated,
        // not just until printing stops.
        while (dialogPrinter.gameObject.activeSelf)
        {
            yield return null;
        }

        popupPrinter.Print(popupStrings[popupIndex++]);

        while (popupPrinter.isRunning)
        {
            yield return null;
        }

        dialogPrinter.Print(dialogStrings[lineIndex++], GetClip());

        while (dialogPrinter.isRunning)
        {
            yield return null;
        }

        tutorialCoin.gameObject.SetActive(true);

        tutorialAnimator.Run(playerCharacter.playerRoot.gameObject.transform.position);

        joyStick.SetActive(true);

        yield return new WaitForSeconds(1f);

        goalPrinter.Init();
        goalPrinter.AppendGoal(goals[goalIndex++]);

        while (!collectCoinCompleted)
        {
            yield return null;
        }

        // The fall count is reset here, so the final report covers only falls during the mannequin
        // phase.
        playerFallenCount = 0;

        fallenTextIndex++;

        // goalIndex is 1 at this point, so this completes goals[0], the coin goal.
        goalPrinter.CompleteGoal(goals[goalIndex - 1]);

        joyStick.SetActive(false);
        joyStickBg.SetActive(false);
        joyStick.GetComponent<VariableJoystick>().Reset();

        // The player is frozen while the notice shows. StopPlayer zeroes every body's velocity
        // each frame until the joystick is turned on again further down.
        playerCharacter.playerState = Player.PlayerState.SkillFocus;
        overPlayerPopup.ShowNotice();
        playerRigidbody.velocity = Vector3.zero;
        StartCoroutine(StopPlayer());

        while (overPlayerPopup.isRunning)
        {
            yield return null;
        }

        // This needs at least three mannequins. Setting mannequinIndex to 3 makes MannequinWatcher
        // continue from the fourth one.
        for (int i = 0; i < 3; i++)
        {
            mannequins[i].SetActive(true);
        }

        availableMannequinCount = 3;
        mannequinIndex = 3;
        StartCoroutine(MannequinWatcher());

        dialogPrinter.Print(dialogStrings[lineIndex++], GetClip());

        while (dialogPrinter.isRunning)
        {
            yield return null;
        }

        // goalIndex becomes 2, so goals[1] is the goal that each mannequin fall completes in
        // OnObjectFallen.
        goalPrinter.AppendGoal(goals[goalIndex++]);

        playerCharacter.playerState = Player.PlayerState.Normal;
        joyStick.SetActive(true);

        while (!pushMannequinCompleted)
        {
            yield return null;
        }

        // Null entries are skipped, including stars that have already been destroyed.
        for (int i = 0; i < tutStars.Length; i++)
        {
            if (tutStars[i] != null)
            {
                Destroy(tutStars[i]);
            }
        }

        overPlayerPopup.ShowNotice();

        while (overPlayerPopup.isRunning)
        {
            yield return null;
        }

        dialogPrinter.Print(dialogStrings[lineIndex++], GetClip());

        endCredit.SetActive(true);
        starBurst.SetActive(true);

        while (dialogPrinter.isRunning)
        {
            yield return null;
        }

        stageClearPanel.SetActive(true);

        // Elapsed time is truncated to whole seconds, so 95.8 s is reported as 95.
        Management.ManagementTools.Instance.GameEventVerification.OnTutorialFinish(0, 3, playerFallenCount, 0, (int)(Time.time - gameStartTime), 0, "tutorial01 passed");

        yield return null;
    }

    private IEnumerator FadeDialogImage()
    {
        yield return null;
    }

    private IEnumerator HandleFallen()
    {
        while (!tutorialOver)
        {
            // The loop yields first, so the fall check runs at most once per frame.
            yield return null;

            if (playerFallen)
            {
                playerFallen = false;

                playerFallenCount++;

                // Disabling the detector stops further fall events until the respawn below has
                // finished.
                fallDetector.gameObject.SetActive(false);

                playerAprController.gameObject.GetComponent<PlayerObject>().playerState = Player.PlayerState.SkillFocus;

                joyStick.SetActive(false);
                joyStickBg.SetActive(false);
                joyStick.GetComponent<VariableJoystick>().Reset();

                // A fall message is printed only while a goal is still incomplete, and only after
                // any running dialog has ended.
                if (!collectCoinCompleted || !pushMannequinCompleted)
                {
                    while (dialogPrinter.isRunning)
                    {
                        yield return null;
                    }

                    dialogPrinter.Print(fallenText[fallenTextIndex]);
                }

                while (dialogPrinter.isRunning)
                {
                    yield return null;
                }

                // Before the coin is collected the player returns to spawnPoint1, and after that
                // to spawnPoint2.
                if (!collectCoinCompleted)
                {
                    playerCharacter.playerRoot.transform.position = spawnPoint1;
                } 
                else
                {
                    playerCharacter.playerRoot.transform.position = spawnPoint2;
                }

                if (Management.ManagementTools.Instance != null)
                {
                    // Math.Max keeps the index at 0 if the player falls before the first goal is
                    // appended, when goalIndex is still 0.
                    Management.ManagementTools.Instance.GameEventVerification.OnTutorialFinish(0, 5, playerFallenCount, 0, (int)(Time.time - gameStartTime), 0, goals[System.Math.Max(goalIndex - 1, 0)].baseText);
                }                

                joyStick.SetActive(true);
                fallDetector.gameObject.SetActive(true);
                playerAprController.gameObject.GetComponent<PlayerObject>().playerState = Player.PlayerState.Normal;
            }
        }
    }

    private IEnumerator StopPlayer()
    {
        Rigidbody[] bodies = playerCharacter.APRController.APR_Bodies;

        // The loop ends when RunTutorial01 turns the joystick back on after the mannequin dialog.
        while (!joyStick.activeSelf)
        {
            for (int i = 0; i < bodies.Length; i++)
            {
                bodies[i].velocity = Vector3.zero;
            }

            yield return null;
        }
    }

    /// <summary>
    /// The countdown runs only after the first mannequin drop. Every spawnInterval seconds it
    /// activates up to three more mannequins. For example, with nine mannequins, 0 to 2 are already
    /// active, then 3 to 5 and 6 to 8 follow, and the loop exits once mannequinIndex reaches 9.
    /// </summary>
    private IEnumerator MannequinWatcher()
    {
        float countDown = 0f;

        do
        {
            yield return null;

            if (lastDropTime != 0f)
            {
                countDown += Time.deltaTime;
            }
            else
            {
                countDown = 0f;
            }

            if (countDown >= spawnInterval)
            {
                countDown = 0f;

                for (int i = 0; i < 3; i++)
                {
                    // This stops a batch early when the array runs out partway through.
                    if (mannequinIndex >= mannequins.Length)
                    {
                        break;
                    }

                    mannequins[mannequinIndex++].SetActive(true);
                }

                availableMannequinCount = 3;
            }
        }
        while (mannequinIndex < mannequins.Length);
    }

    private void OnObjectFallen(GameObject fallenObject)
    {
        // If the component is absent, playerRoot is left null. Any other object is then matched by
        // its name instead.
        fallenObject.TryGetComponent(out PlayerAPRRoot playerRoot);

        if (playerRoot != null && playerRoot.playerObject.ally == 1)
        {
            playerFallenQueue.Enqueue(1);

            playerFallen = true;
        }
        else if (fallenObject.name.Contains("Mannequin"))
        {
            // Only the first drop is recorded. From then on MannequinWatcher's countdown keeps
            // running.
            if (lastDropTime == 0f)
            {
                lastDropTime = Time.time;
            }

            availableMannequinCount --;
            
            goalPrinter.CompleteGoal(goals[goalIndex - 1]);

            // Sounds are throttled. The single sound plays when more than soundInterval has passed
            // since it last played. Otherwise quick completions are counted, and every fourth one
            // plays the multi sound. For example, with soundInterval 0.5 and falls at 10.0, 10.2,
            // 10.3, 10.4 and 10.45, the first plays the single sound and the fifth plays the multi
            // sound.
            if (Time.time - lastCompleteTime > soundInterval && singleGoalAudio != null)
            {
                lastCompleteTime = Time.time;
                singleGoalAudio.Play();
            }
            else
            {
                completionCount++;
                if (completionCount >= 4 && multiGoalAudio != null)
                {
                    multiGoalAudio.Play();
                    completionCount = 0;
                }
            }

            fallenMannequinCount++;

            // The goal completes on the exact fall that brings the count up to the goal's
            // stepCount.
            if (fallenMannequinCount == goals[goalIndex - 1].stepCount)
            {
                pushMannequinCompleted = true;
            }
        }
    }

    private void CollectCoin()
    {
        // Deactivating the coin triggers its OnDisable, which plays the pickup sound.
        tutorialCoin.gameObject.SetActive(false);
        collectCoinCompleted = true;
    }

    /// <summary>
    /// SceneManager.LoadScene finishes at the end of the frame, so the tutorial index is still
    /// stored after the call.
    /// </summary>
    public virtual void NextStage()
    {
        SceneManager.LoadScene("Tutorial02");
        Utils.Singleton<UserManager>.Instance.SetTutorialIndex(1);
    }

    /// <summary>
    /// Random.Range with integer arguments excludes the upper bound, so every clip is equally
    /// likely. The array must not be empty.
    /// </summary>
    private AudioClip GetClip()
    {
        int start = 0;
        int end = dialogClips.Length;

        var index = Random.Range(start, end);

        return dialogClips[index];
    }
}
