/*
 * Runs a scripted tutorial stage as one coroutine that steps through dialog lines, a ring of
 * mannequins, and then a refilled field of randomly placed mannequins. Start builds the player
 * data and starts that coroutine. Fall events from the detector reach OnObjectFallen, which counts
 * fallen mannequins and sets the wave flags that the coroutine polls each frame. A fall by the
 * player starts a separate freeze, dialog and respawn sequence. Update refills skill energy once
 * per second, OnFuckClicked checks that energy before a push, and clearing the stage loads the
 * next scene and records progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Tutorial02 : MonoBehaviour
{
    [SerializeField]
    private float skillRadius = 10f;
    [SerializeField]
    private float firstFuckForce = 100f;
    [SerializeField]
    private float normalFuckForce = 40f;

    [SerializeField]
    private float soundInterval = 0.5f;

    [SerializeField]
    private Animator bgAnimator;
    [SerializeField]
    private PopupPrinter popup;
    [SerializeField]
    private Transform playerSpawnPoint;
    [SerializeField]
    private string[] dialogs;
    [SerializeField]
    private string[] fallenDialogs;
    [SerializeField]
    private AudioClip[] dialogClips;
    [SerializeField]
    private DialogPrinter dialogPrinter;
    [SerializeField]
    private PlayerObject playerCharacter;
    [SerializeField]
    private Joystick joyStick;
    [SerializeField]
    private GameObject fingerTip;
    [SerializeField]
    private Transform[] mannequinSpawnPoints;
    [SerializeField]
    private Transform[] circleSpawnPoints;
    [SerializeField]
    private GoalPrinter goalPrinter;
    [SerializeField]
    private TutorialGoal[] goals;
    [SerializeField]
    private TutorialFallDetector fallDetector;
    [SerializeField]
    private GameObject stageClear;
    [SerializeField]
    private OverPlayerPopup overPlayerPopup;
    [SerializeField]
    private AudioSource skillAudio;
    [SerializeField]
    private Tutorial01Mannequin mannequinPrefab;

    [SerializeField]
    private Transform spawnCircleCenter;
    [SerializeField]
    private GameObject joyStickBg;

    [SerializeField]
    private AudioClip[] fallenDialogClips;

    [SerializeField]
    private Button skillButton;

    [SerializeField]
    private GameObject applaudingEffect;

    [SerializeField]
    private GameObject highContrastBg;

    /// <summary>
    /// Post-incremented at each Print in RunTutorial02, so dialogs and dialogClips each need at
    /// least four entries.
    /// </summary>
    private int dialogIndex;
    /// <summary>
    /// Nothing in this class changes it, so every player fall prints the same fallenDialogs entry.
    /// </summary>
    private int fallenDialongIndex;
    /// <summary>
    /// Live mannequins that pushes act on. OnObjectFallen removes entries, and SecondWaveWatcher
    /// uses Count to top the field back up to 20.
    /// </summary>
    private List<Tutorial01Mannequin> mannequins = new List<Tutorial01Mannequin>();
    private int availableMannequinCount;
    private int goalIndex;
    private int spawnedMannequinCount;
    private int fallenMannequinCount;
    /// <summary>
    /// Set by the first successful skill click or by the fifth fallen mannequin, whichever comes
    /// first.
    /// </summary>
    private bool firstWaveCompleted;
    private bool firstFuck = true;
    private bool secondWaveCompleted;
    /// <summary>
    /// Debounces player falls, so repeated detector hits within 0.5 s start only one
    /// OnPlayerFallen.
    /// </summary>
    private float lastPlayerFallenTime;

    [SerializeField]
    private int playerId;
    [SerializeField]
    private PlayerObject currentPlayer;

    /// <summary>
    /// Stays false until the second wave begins, so earlier falls never complete goal steps.
    /// </summary>
    private bool firstHiddenGoal;

    private float gameStartTime;

    private int playerFallenCount;

    [SerializeField]
    AudioSource singleGoalAudio;

    [SerializeField]
    AudioSource multiGoalAudio;

    /// <summary>
    /// Time of the last single-goal sound, used with soundInterval to throttle goal sounds.
    /// </summary>
    float lastCompleteTime;

    float completionCount;

    protected virtual void Start()
    {
        var objProperty = new ObjectProperty();
        var playerData = new PlayerData();

        playerData.Character = objProperty;
        objProperty.VelocityLevel = 7;
        playerCharacter.ally = 1;

        playerCharacter.SetPlayerData(playerData);

        Player.AprMotionFactory.Init();

        Utils.Singleton<CharacterManager>.Instance.InitCharacterData();

        // playerId must match an entry in PlayerSkills; otherwise PlayerSkill is null and the next
        // line throws.
        var characterData = new PlayerData()
        {
            Character = Utils.Singleton<CharacterManager>.Instance.GetCharacterDataById
                (playerId),
            PlayerSkill = Player.PlayerSkill.PlayerSkills.FirstOrDefault(
                            s => s.ID == playerId)?.Clone()
        };

        characterData.PlayerSkill.EnergyCost = 3;
        characterData.Character.SetEquipmentBonus(currentPlayer.equipmentBonus);
        // Adds energy equal to the skill cost, so currentPlayer starts with a charged skill.
        characterData.AddEnergy(characterData.GetSkillEnergyCost());
        characterData.playerObject = currentPlayer;
        currentPlayer.SetPlayerData(characterData);

        joyStick.gameObject.SetActive(false);

        fallDetector.TriggerEntered += OnObjectFallen;

        bgAnimator.gameObject.SetActive(true);

        fingerTip.SetActive(false);
        goalPrinter.Init();

        skillButton.interactable = false;
        StartCoroutine(RunTutorial02());

        goalPrinter.gameObject.SetActive(false);

        gameStartTime = Time.time;
    }

    private float skillTimer = 0f;
    /// <summary>
    /// Subtracting 1 keeps the leftover time, so a frame ending at 1.02 s carries 0.02 s forward.
    /// At most one energy grant happens per frame.
    /// </summary>
    private void Update()
    {
        skillTimer += Time.deltaTime;

        if (skillTimer >= 1f)
        {
            skillTimer -= 1f;
            currentPlayer.GetPlayerData().AddEnergy(currentPlayer.GetPlayerData().Character.EnergyRecover);
        }
    }

    IEnumerator RunTutorial02()
    {
        // Defers the rest of the sequence by one frame, because StartCoroutine runs the body
        // synchronously until its first yield.
        yield return null;

        bgAnimator.SetTrigger("brighten");
        yield return new WaitForSeconds(0.5f);

        bgAnimator.gameObject.SetActive(false);

        skillButton.gameObject.SetActive(false);
        dialogPrinter.Print(dialogs[dialogIndex], dialogClips[dialogIndex++]);
        while (dialogPrinter.isRunning)
            yield return null;

        popup.Print();
        while (popup.isRunning)
            yield return null;

        dialogPrinter.Print(dialogs[dialogIndex], dialogClips[dialogIndex++]);
        while (dialogPrinter.isRunning)
            yield return null;

        skillButton.gameObject.SetActive(true);

        var playerObjPos = playerCharacter.playerRoot.transform.position;

        // Moves the circle center under the player horizontally while keeping its own height.
        playerObjPos.y = spawnCircleCenter.position.y;
        spawnCircleCenter.position = playerObjPos;

        // spawn circle mannequins
        for (int i = 0; i < circleSpawnPoints.Length; i++)
        {
            var instance = Instantiate(mannequinPrefab, circleSpawnPoints[i].position,
                mannequinPrefab.transform.rotation);
            mannequins.Add(instance);
            instance.gameObject.SetActive(true);
        }

        skillButton.interactable = true;

        highContrastBg.SetActive(true);

        fingerTip.SetActive(true);
        // Ends on the first successful skill click or after five mannequins have fallen.
        while (!firstWaveCompleted)
            yield return null;

        overPlayerPopup.ShowNotice();
        skillButton.interactable = false;

        while (overPlayerPopup.isRunning)
            yield return null;

        skillButton.gameObject.SetActive(false);

        dialogPrinter.Print(dialogs[dialogIndex], dialogClips[dialogIndex++]);
        goalPrinter.gameObject.SetActive(true);
        while (dialogPrinter.isRunning)
            yield return null;
        skillButton.gameObject.SetActive(true);
        skillButton.interactable = true;

        firstHiddenGoal = true;

        // firstHiddenGoal is set before this spawn, and no yield comes before AppendGoal, so
        // goals[goalIndex - 1] exists when any of these mannequins falls.
        SpawnMannequins(10);

        playerCharacter.playerState = Player.PlayerState.Normal;
        joyStick.gameObject.SetActive(true);
        currentPlayer.APRController.IsWalk = true;

        goalPrinter.AppendGoal(goals[goalIndex++]);

        yield return new WaitForSeconds(2f);

        // The watcher keeps the field topped up, and its completion releases the wait below.
        StartCoroutine(SecondWaveWatcher());

        while (!secondWaveCompleted)
            yield return null;

        foreach (var star in GameObject.FindGameObjectsWithTag("tutstar"))
        {
            star.GetComponent<MeshRenderer>().enabled = false;
        }

        // Freezes the player for the closing dialog by switching state, disabling walking and
        // zeroing every body velocity.
        playerCharacter.playerState = Player.PlayerState.SkillFocus;
        var playerRbs = playerCharacter.APRController.APR_Bodies;

        joyStick.gameObject.SetActive(false);
        currentPlayer.APRController.IsWalk = false;
        for (int i = 0; i < playerRbs.Length; i++)
        {
            playerRbs[i].velocity = Vector3.zero;
        }

        overPlayerPopup.ShowNotice();
        while (overPlayerPopup.isRunning)
            yield return null;

        skillButton.gameObject.SetActive(false);

        // Waits for a fall dialog that may still be printing before the final line starts.
        while (dialogPrinter.isRunning)
            yield return null;

        dialogPrinter.Print(dialogs[dialogIndex], dialogClips[dialogIndex++]);
        while (dialogPrinter.isRunning)
            yield return null;

        stageClear.gameObject.SetActive(true);

        // The cast truncates elapsed time, so 12.9 s is reported as 12.
        Management.ManagementTools.Instance.GameEventVerification.OnTutorialFinish(1, 3,
            playerFallenCount, 0, (int)(Time.time - gameStartTime), 0, "tutorial02 passed");

        applaudingEffect.SetActive(true);
        yield break;
    }

    /// <summary>
    /// Acts only when the current energy covers the skill cost. The first success pushes every
    /// mannequin and ends the first wave at once, and later successes push only nearby ones. The
    /// sound starts 0.3 s after the click, and the force lands after 0.5 s.
    /// </summary>
    public virtual void OnFuckClicked()
    {
        if (playerCharacter.GetPlayerData().GetCurrentEnergy()
            >= playerCharacter.GetPlayerData().GetSkillEnergyCost())
        {
            skillAudio.PlayDelayed(0.3f);

            if (firstFuck == true)
            {
                firstFuck = false;
                StartCoroutine(RunFirstFuck());
                firstWaveCompleted = true;
            }
            else
            {
                StartCoroutine(RunPlayerSkill());
            }
        }
    }

    /// <summary>
    /// Reads the player position after the wait. The distance check compares squared lengths, so a
    /// radius of 10 accepts offsets under 100. For offset (3,5,4), flattening gives (0.6,0,0.8),
    /// and adding y 0.4 and renormalising tilts the push about 22° upward. A mannequin straight
    /// above the player has a zero horizontal part and is pushed straight up.
    /// </summary>
    IEnumerator RunPlayerSkill()
    {
        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < mannequins.Count; i++)
        {
            var dir = (mannequins[i].transform.position
                - playerCharacter.playerRoot.transform.position);
            if (dir.sqrMagnitude < skillRadius * skillRadius)
            {
                dir.y = 0f;
                dir.Normalize();
                dir.y = 0.4f;
                dir.Normalize();
                mannequins[i].roosterBody.AddForce(dir * normalFuckForce, ForceMode.Impulse);
            }
        }
    }

    /// <summary>
    /// For a mannequin, the fall counts, the object is destroyed and it is dropped from the list.
    /// Destroy takes effect at frame end, so the list removal still matches the reference. Other
    /// objects count only if named APR_Root.
    /// </summary>
    private void OnObjectFallen(GameObject obj)
    {
        Tutorial01Mannequin mannequin;
        if (obj.TryGetComponent(out mannequin) && mannequin != null)
        {
            fallenMannequinCount++;
            Debug.Log(obj.name + " fallen!");
            Destroy(obj);
            if (mannequins.Contains(mannequin))
            {
                mannequins.Remove(mannequin);
            }
            if (firstWaveCompleted == false && fallenMannequinCount >= 5)
            {
                firstWaveCompleted = true;
            }
            else if (firstWaveCompleted == true && secondWaveCompleted == false
                    && firstHiddenGoal == true)
            {
                // The first fall after a gap longer than soundInterval plays the single sound.
                // Quicker falls are counted, and every fourth plays the multi sound. With falls
                // 0.1 s apart starting at 0, the single sound plays at 0 and the multi sound at
                // 0.4.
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
                // Each counted fall completes one step of the goal appended last.
                goalPrinter.CompleteGoal(goals[goalIndex - 1]);
            }
        }
        else if (obj.name == "APR_Root" && Time.time - lastPlayerFallenTime > 0.5f)
        {
            lastPlayerFallenTime = Time.time;

            StartCoroutine(OnPlayerFallen());
        }
    }

    /// <summary>
    /// Freezes and hides the controls, reports the fall, waits out any dialog, prints the fall
    /// line, and then teleports the player root back to the spawn point before restoring control.
    /// </summary>
    IEnumerator OnPlayerFallen()
    {
        playerCharacter.playerState = Player.PlayerState.SkillFocus;

        playerFallenCount++;

        Management.ManagementTools.Instance.GameEventVerification.OnTutorialFinish(1, 5,
            playerFallenCount, 0, (int)(Time.time - gameStartTime), 0,
            goals[goalIndex - 1].baseText);

        joyStick.gameObject.SetActive(false);
        currentPlayer.APRController.IsWalk = false;
        for (int i = 0; i < playerCharacter.APRController.APR_Bodies.Length; i++)
        {
            playerCharacter.APRController.APR_Bodies[i].velocity = Vector3.zero;
        }
        joyStickBg.SetActive(false);
        joyStick.Reset();
        skillButton.gameObject.SetActive(false);

        while (dialogPrinter.isRunning)
            yield return null;

        dialogPrinter.Print(fallenDialogs[fallenDialongIndex],
            fallenDialogClips[fallenDialongIndex]);
        while (dialogPrinter.isRunning)
            yield return null;

        playerCharacter.playerRoot.transform.position = playerSpawnPoint.position;
        joyStick.gameObject.SetActive(true);
        currentPlayer.APRController.IsWalk = true;
        playerCharacter.playerState = Player.PlayerState.Normal;
        skillButton.gameObject.SetActive(true);
        yield break;
    }

    IEnumerator SecondWaveWatcher()
    {
        // fallenMannequinCount also includes the ring wave, so the ring size is added. For
        // example, 8 ring points and stepCount 10 wait for 18 falls.
        int totalFallenMannequinCount = circleSpawnPoints.Length
                                        + goals[goalIndex - 1].stepCount;
        while (fallenMannequinCount < totalFallenMannequinCount)
        {
            // Tops the field up to 20 every 2 s. SpawnMannequins throws if the shortfall exceeds
            // the number of spawn points.
            int availableMannequinCount = 20 - mannequins.Count;
            if (availableMannequinCount > 0)
            {
                SpawnMannequins(availableMannequinCount);
            }
            yield return new WaitForSeconds(2f);
        }
        secondWaveCompleted = true;
    }

    /// <summary>
    /// Captures the player position before the wait, and pushes every mannequin regardless of
    /// distance with a 0.3 upward component.
    /// </summary>
    IEnumerator RunFirstFuck()
    {
        Vector3 playerPos = playerCharacter.playerRoot.transform.position;

        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < mannequins.Count; i++)
        {
            Vector3 dir = (mannequins[i].transform.position - playerPos);
            dir.y = 0f;
            dir.Normalize();
            dir.y = 0.3f;
            dir.Normalize();
            mannequins[i].roosterBody.AddForce(dir * firstFuckForce, ForceMode.Impulse);
        }
    }

    private void SpawnMannequins(int count)
    {
        // count must not exceed the number of spawn points, because each mannequin takes a
        // distinct point.
        if (count > mannequinSpawnPoints.Length)
        {
            throw new InvalidOperationException("you are trying to spawn too " +
                "many mannequins at the same time");
        }
        // Fisher–Yates shuffle done in place on the serialized array, so the first count entries
        // are distinct random points. The shuffled order carries over to later calls.
        for (int i = 0; i < mannequinSpawnPoints.Length; i++)
        {
            int randomIndex = UnityEngine.Random.Range(0, i + 1);
            Transform temp = mannequinSpawnPoints[i];
            mannequinSpawnPoints[i] = mannequinSpawnPoints[randomIndex];
            mannequinSpawnPoints[randomIndex] = temp;
        }
        for (int i = 0; i < count; i++)
        {
            var instance = Instantiate(mannequinPrefab, mannequinSpawnPoints[i].position,
                mannequinPrefab.transform.rotation);
            mannequins.Add(instance);
            instance.transform.position = mannequinSpawnPoints[i].position;
            // The prefab needs a direct child named Base. Its x and z follow the spawn point while
            // it keeps its own height.
            var baseTransform = instance.transform.Find("Base");
            var currentPos = baseTransform.position;
            currentPos.x = mannequinSpawnPoints[i].position.x;
            currentPos.z = mannequinSpawnPoints[i].position.z;
            baseTransform.position = currentPos;
            instance.gameObject.SetActive(true);
        }
    }

    public virtual void OnStageCleared()
    {
        // LoadScene finishes on a later frame, so the progress update below still runs.
        SceneManager.LoadScene("Tutorial03");
        Utils.Singleton<UserManager>.Instance.SetTutorialIndex(2);
    }
}
