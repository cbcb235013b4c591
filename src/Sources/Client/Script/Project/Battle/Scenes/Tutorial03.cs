/*
 * Runs the third tutorial scene as one scripted sequence. Awake sets up the player, camera and
 * fall detector and starts RunTutorial03, which plays dialogs, runs a bomb goal and then a missile
 * goal, reports completion and shows the credit window. Each goal starts helper coroutines that
 * respawn the weapon, refill mannequins and show a finger hint; they loop until bombGoalCompleted
 * or missileGoalCompleted, which only RunTutorial03 sets. OnObjectFallen, called by the fall
 * detector, advances the current goal for each fallen mannequin and handles player falls.
 * dialogIndex and goalIndex advance with every step, so dialogs, dialogClips and goals need enough
 * entries.
 */
using System;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;
using UnityEngine.UI;
using Management;

public class Tutorial03 : MonoBehaviour
{
    [SerializeField]
    Animator bgAnimator;

    [SerializeField]
    PopupPrinter popup;

    [SerializeField]
    GameObject bomb;

    [SerializeField]
    GameObject missile;

    [SerializeField]
    Transform[] spawnPoints;

    [SerializeField]
    string[] dialogs;
    
    [SerializeField]
    string[] fallenDialogs;

    [SerializeField]
    AudioClip[] dialogClips;

    [SerializeField]
    AudioClip[] fallenDialogClips;

    [SerializeField]
    DialogPrinter dialogPrinter;

    [SerializeField]
    Joystick joyStick;

    [SerializeField]
    PlayerObject playerCharacter;

    [SerializeField]
    ZoomCamera zoomCamera;

    [SerializeField]
    TutorialCam tutorialCamera;

    [SerializeField]
    Transform[] fingerTipPoints;

    [SerializeField]
    Transform fingerTip;

    [SerializeField]
    Transform[] mannequinSpawnPoints;

    [SerializeField]
    GameObject mannequinPrefab;

    [SerializeField]
    GoalPrinter goalPrinter;

    [SerializeField]
    TutorialGoal[] goals;

    [SerializeField]
    TutorialFallDetector fallDetector;

    [SerializeField]
    float bombTipDelay = 3.0f;

    [SerializeField]
    float mannequinSpawnInterval = 3.0f;

    [SerializeField]
    OverPlayerPopup overPlayerPopup;

    [SerializeField]
    GameObject creditWindow;

    [SerializeField]
    Transform[] weaponSpawnPoints;

    [SerializeField]
    GameObject joyStickBg;

    [SerializeField]
    AudioSource singleGoalAudio;

    [SerializeField]
    AudioSource multiGoalAudio;
    
    [SerializeField]
    float soundInterval = 0.5f;

    List<int> uniqueValues = new List<int>();
    int spawnIndex;
    int dialogIndex;
    /// <summary>
    /// Points one past the active goal, so goals[goalIndex - 1] is the goal being played.
    /// </summary>
    int goalIndex;
    int fallenDialogIndex;
    bool bombGoalCompleted;
    bool missileGoalCompleted;
    int availableMannequinCount;
    int bombGoalFallenMannequinCount;
    int missileGoalFallenMannequinCount;
    Tutorial03Bomb spawnedBomb;
    Tutorial03Missile spawnedMissile;
    float keepBombTime;
    float lastPlayerFallenTime;
    float keepMissileTime;
    int bombSpawnIndex;
    int missileSpawnIndex;
    float gameStartTime;
    int playerFallenCount;
    /// <summary>
    /// lastCompleteTime and completionCount throttle goal sounds in OnObjectFallen.
    /// </summary>
    float lastCompleteTime;
    float completionCount;

    protected virtual void Awake()
    {
        playerCharacter.ally = 1;
        PlayerData playerData = new PlayerData();
        playerData.Character = new ObjectProperty();
        playerData.Character.VelocityLevel = 7;
        playerCharacter.SetPlayerData(playerData);
        zoomCamera.Init(tutorialCamera);
        // The coroutine runs up to its first yield right here, which only records the start time
        // and shows the background. So goalPrinter.Init below still runs before any goal is
        // appended.
        StartCoroutine(RunTutorial03());
        goalPrinter.gameObject.SetActive(false);
        fallDetector.TriggerEntered += OnObjectFallen;
        for (int i = 10; i < 200; i++) {
            uniqueValues.Add(i);
        }

        goalPrinter.Init();
    }

    IEnumerator RunTutorial03()
    {
        gameStartTime = Time.time;
        bgAnimator.gameObject.SetActive(true);
        yield return null;
        bomb.SetActive(false);
        bgAnimator.SetTrigger("brighten");
        yield return new WaitForSeconds(0.5f);
        // Post-increment prints entry 0 with clip 0 and leaves dialogIndex at 1 for the next step.
        dialogPrinter.Print(dialogs[dialogIndex], dialogClips[dialogIndex++]);
        while(dialogPrinter.isRunning) {
        yield return null;
        }
        popup.Print();
        while(popup.isRunning) {
            yield return null;
        }
        while(dialogPrinter.isRunning) {
            yield return null;
        }

        dialogPrinter.Print(dialogs[dialogIndex], dialogClips[dialogIndex++]);
            while(dialogPrinter.isRunning) {
                yield return null;
            }
        bgAnimator.gameObject.SetActive(false);
        // The first bomb uses spawn point 0; BombWatcher continues from index 1 and wraps.
        GameObject nBomb = Instantiate(bomb, weaponSpawnPoints[bombSpawnIndex++].position, bomb.transform.rotation);
        nBomb.SetActive(true);
        spawnedBomb = nBomb.GetComponent<Tutorial03Bomb>();

        SpawnMannequins(5);
        availableMannequinCount = 5;
        dialogPrinter.Print(dialogs[dialogIndex], dialogClips[dialogIndex++]);
            while(dialogPrinter.isRunning) {
                yield return null;
            }
        goalPrinter.gameObject.SetActive(true);
        goalPrinter.AppendGoal(goals[goalIndex++]);
        StartCoroutine(BombWatcher());
        StartCoroutine(BombTipWatcher());
        StartCoroutine(BombGoalMannequinWatcher());

        int maxGoalStep = goals[goalIndex - 1].stepCount;

        // Polled each frame. Once the goal is complete the leftover bomb is destroyed, and the
        // bomb watchers stop on their next check.
        while (!bombGoalCompleted) {
            bombGoalCompleted = goalPrinter.IsCompleted(goals[goalIndex - 1]);
            if (bombGoalCompleted && spawnedBomb != null) {
                Destroy(spawnedBomb.gameObject);   
            }
            yield return null;
        }

        playerFallenCount = 0;
        playerCharacter.playerState = Player.PlayerState.SkillFocus;
        joyStick.gameObject.SetActive(false);
        joyStickBg.gameObject.SetActive(false);
        joyStick.Reset();
        overPlayerPopup.ShowNotice();
        // Waits only for the notice to start, then for any dialog still playing.
        while (!overPlayerPopup.isRunning) {
            yield return null;
        }
        while(dialogPrinter.isRunning) {
            yield return null;
        }
        dialogPrinter.Print(dialogs[dialogIndex], dialogClips[dialogIndex++]);
            while(dialogPrinter.isRunning) {
                yield return null;
            }
        joyStick.gameObject.SetActive(true);
        playerCharacter.playerState = Player.PlayerState.Normal;
        goalPrinter.AppendGoal(goals[goalIndex++]);
        var nMissile = Instantiate(missile, weaponSpawnPoints[missileSpawnIndex++].position, missile.transform.rotation);
        nMissile.SetActive(true);
        spawnedMissile = nMissile.GetComponent<Tutorial03Missile>();

        // Tops the field up to 10 mannequins: with 7 standing it spawns 3, and with 10 or more
        // nothing is spawned.
        if (10 - availableMannequinCount > 0) {
            SpawnMannequins(10 - availableMannequinCount);
            availableMannequinCount = 10;
        }

        StartCoroutine(MissileWatcher());
        StartCoroutine(MissileGoalMannequinWatcher());

        dialogPrinter.Print(dialogs[dialogIndex], dialogClips[dialogIndex++]);
            while(dialogPrinter.isRunning) {
                yield return null;
            }

        StartCoroutine(MissileTipWatcher());

        while (!missileGoalCompleted) {
            missileGoalCompleted = goalPrinter.IsCompleted(goals[goalIndex - 1]);
            yield return null;
        }

        // Hides the renderers of every object tagged tutstar once the missile goal is done.
        foreach (var star in GameObject.FindGameObjectsWithTag("tutstar"))
        {
            star.GetComponent<MeshRenderer>().enabled = false;
        }

        joyStick.Reset();
        overPlayerPopup.ShowNotice();
        while(!overPlayerPopup.isRunning) {
            yield return null;
        }
        while(dialogPrinter.isRunning) {
            yield return null;
        }
        dialogPrinter.Print(dialogs[dialogIndex], dialogClips[dialogIndex++]);
            while(dialogPrinter.isRunning) {
                yield return null;
            }

        //GameEvent
        ManagementTools.Instance.GameEventVerification.OnTutorialFinish(2, 3, playerFallenCount, 0, (int)((Time.time - gameStartTime)), 0, "tutorial03 passed");

        creditWindow.SetActive(true);
    }

    void OnObjectFallen(GameObject obj) {
        if (obj.name.Contains("Mannequin")) {
            Destroy(obj);
            availableMannequinCount -= 1;
            // The clamp keeps index 0 while goalIndex is still 0, before the first goal is
            // appended.
            goalPrinter.CompleteGoal(goals[Math.Max(goalIndex - 1, 0)]);
            // A fall more than soundInterval after the last single sound plays that sound again.
            // Quicker falls are counted, and every fourth plays the multi sound: five falls within
            // 0.3 s give one single and one multi sound.
            if (Time.time - lastCompleteTime > soundInterval && singleGoalAudio != null) {
                lastCompleteTime = Time.time;
                singleGoalAudio.Play();
            } else {
                completionCount = completionCount + 1.0f;
                if (completionCount >= 4.0f && multiGoalAudio != null) {
                    multiGoalAudio.Play();
                    completionCount = 0.0f;
                }
            }
            // Falls count toward the bomb phase until it completes, then toward the missile phase.
            if (!bombGoalCompleted) {
                bombGoalFallenMannequinCount ++;
            }
            else if (!missileGoalCompleted) {
                missileGoalFallenMannequinCount ++;
            }
          } else if (obj.name == "APR_Root" && Time.time - lastPlayerFallenTime > 0.5f) {
              // Player falls within 0.5 s of the last handled one are ignored, so one fall starts
              // only one OnPlayerFallen.
              lastPlayerFallenTime = Time.time;
              StartCoroutine(OnPlayerFallen());
          } else if (obj.name.Contains("Missile")) {
              Destroy(obj);
          }
          Debug.Log($"fallen object: {obj.gameObject.name}");
      }

    IEnumerator BombWatcher() {
        while (!bombGoalCompleted) {
            // Checked every 1.5 s. A bomb that destroyed itself compares equal to null, and a
            // detonated one is replaced too. The spawn index wraps after use; with 3 points it
            // goes 1, 2, 0, 1.
            if (spawnedBomb == null || spawnedBomb.bombTrigger.exploded){
                GameObject nBomb = Instantiate(bomb, weaponSpawnPoints[bombSpawnIndex++].position, bomb.transform.rotation);
                if (bombSpawnIndex >= weaponSpawnPoints.Length) {
                    bombSpawnIndex = 0;
                }
                spawnedBomb = nBomb.GetComponent<Tutorial03Bomb>();
                nBomb.SetActive(true);
            }

            yield return new WaitForSeconds(1.5f);
        }
    }

    IEnumerator MissileWatcher() {
        while (!missileGoalCompleted) {
            yield return null;
            // Polled every frame, but a replacement appears 1.5 s after the missile is gone or has
            // exploded.
            if (spawnedMissile == null || spawnedMissile.exploded){
                yield return new WaitForSeconds(1.5f);
                int randomIndex = UnityEngine.Random.Range(0, weaponSpawnPoints.Length-1);
                GameObject nMissile = Instantiate(missile, weaponSpawnPoints[missileSpawnIndex++].position, missile.transform.rotation);
                if (missileSpawnIndex >= weaponSpawnPoints.Length) {
                    missileSpawnIndex = 0;
                }
                spawnedMissile = nMissile.GetComponent<Tutorial03Missile>();
                nMissile.SetActive(true);
            }
        }

        if (spawnedMissile != null) {
            Destroy(spawnedMissile.gameObject);
        }
    }

    IEnumerator BombGoalMannequinWatcher() {
        while (!bombGoalCompleted) {
            yield return new WaitForSeconds(mannequinSpawnInterval);
            // Refills to 15 every mannequinSpawnInterval seconds. If all have fallen that is 15 at
            // once, so mannequinSpawnPoints needs at least 15 entries or SpawnMannequins throws.
            if (availableMannequinCount < 15) {
                int step = goals[goalIndex - 1].stepCount;
                int fallenNum = bombGoalFallenMannequinCount;
                int remaining = availableMannequinCount;
                SpawnMannequins(15 - availableMannequinCount);
                availableMannequinCount = 15;
            }
        }
    }

    IEnumerator MissileGoalMannequinWatcher() {
        while (!missileGoalCompleted) {
            yield return new WaitForSeconds(mannequinSpawnInterval);
            // Same refill rule as the bomb phase, while falls are counted for the missile goal.
            if (availableMannequinCount < 15) {
                int step = goals[goalIndex - 1].stepCount;
                int fallenNum = missileGoalFallenMannequinCount;
                int remaining = availableMannequinCount;
                SpawnMannequins(15 - availableMannequinCount);
                availableMannequinCount = 15;
            }
        }
    }

    IEnumerator OnPlayerFallen() {
        // Each player fall is reported with the running fall count, whole seconds since start and
        // the active goal's text. The player then gets one second of bruteForceThrowMode, is shown
        // a fallen dialog and is moved back to spawnPoints[spawnIndex].
        playerFallenCount++;
        ManagementTools.Instance.GameEventVerification.OnTutorialFinish(2, 5, playerFallenCount, 0, (int)((Time.time - gameStartTime)), 0, goals[Math.Max(goalIndex - 1, 0)].baseText);
        playerCharacter.bruteForceThrowMode = true;
        yield return new WaitForSeconds(1.0f);
        playerCharacter.bruteForceThrowMode = false;
        while(dialogPrinter.isRunning) {
            yield return null;
        }
        // Once the missile goal is complete the coroutine stops here, skipping the fallen dialog
        // and the respawn.
        if (missileGoalCompleted) {
            yield break;
        }
        dialogPrinter.Print(fallenDialogs[fallenDialogIndex], fallenDialogClips[fallenDialogIndex]);
        while(dialogPrinter.isRunning) {
            yield return null;
        }
        playerCharacter.playerRoot.transform.position = spawnPoints[spawnIndex].position;
    }

    IEnumerator BombTipWatcher() {
        while (!bombGoalCompleted) {
            // Counts time the bomb is held but not launched. Dropping or throwing it resets the
            // count and hides the hint; with bombTipDelay 3 the hint appears after holding for
            // just over 3 s.
            if (spawnedBomb != null && spawnedBomb.HasOwner() && !spawnedBomb.launched) {
                keepBombTime += Time.deltaTime;
            }
            else {
                keepBombTime = 0.0f;
                fingerTip.gameObject.SetActive(false);
            }

            if (keepBombTime > bombTipDelay) {
                ShowFingerTip();
            }
            yield return null;
        }
        fingerTip.gameObject.SetActive(false);
    }

    IEnumerator MissileTipWatcher() {
        while (!missileGoalCompleted) {
            // Same as BombTipWatcher for the missile, reusing bombTipDelay.
            if (spawnedMissile != null && spawnedMissile.HasOwner() && !spawnedMissile.launched) {
                keepMissileTime += Time.deltaTime;
            }
            else {
                keepMissileTime = 0.0f;
                fingerTip.gameObject.SetActive(false);
            }

            if (keepMissileTime > bombTipDelay) {
                ShowFingerTip();
            }
            yield return null;
        }
        fingerTip.gameObject.SetActive(false);
    }

    void ShowFingerTip() {
        Vector2 mousePos = Input.mousePosition;
        // Both points are read as x and y and compared with the screen-pixel pointer position. The
        // nearer one wins, ties go to the first, and fingerTip keeps its own z.
        Vector2 p1 = fingerTipPoints[0].position;
        Vector2 p2 = fingerTipPoints[1].position;
        float d1 = (p1 - mousePos).sqrMagnitude;
        float d2 = (p2 - mousePos).sqrMagnitude;
        Vector2 pos;
        if (d1 > d2) {
            pos = p2;
        } else {
            pos = p1;
        }

        Vector3 t = fingerTip.transform.position;
        t.x = pos.x;
        t.y = pos.y;

        fingerTip.position = t;

        fingerTip.gameObject.SetActive(true);
    }

    void SpawnMannequins(int count) {
        // Each mannequin in one call gets its own shuffled point, so count may not exceed the
        // point count. A count of 0 or less spawns nothing.
        if (count > mannequinSpawnPoints.Length) {
            throw new InvalidOperationException("you are trying to spawn too many mannequins at the same time");
        }

        // In-place Fisher–Yates shuffle: Range with an int maximum excludes it, so i + 1 allows
        // index i itself. The array stays shuffled between calls.
        for (int i = 0; i < mannequinSpawnPoints.Length; ++i) {   
            int randomIndex = UnityEngine.Random.Range(0, i + 1);  
            Transform tempGO = mannequinSpawnPoints[i]; 
            mannequinSpawnPoints[i] = mannequinSpawnPoints[randomIndex];
            Debug.Log(randomIndex);
            mannequinSpawnPoints[randomIndex] = tempGO;
        }

        for (int i = 0; i < count; ++i) {
            GameObject nMannequin = Instantiate(mannequinPrefab, mannequinSpawnPoints[i].position, mannequinPrefab.transform.rotation);
            Tutorial01Mannequin mannequinComp = nMannequin.GetComponent<Tutorial01Mannequin>();
            nMannequin.transform.position = mannequinSpawnPoints[i].position;
            nMannequin.SetActive(true);
        }
    }

    public virtual void OnReturnClicked() {
        // LoadScene takes effect at the next frame, so the tutorial index on the next line is
        // still stored.
        SceneManager.LoadScene("Tutorial04");
        Singleton<UserManager>.Instance.SetTutorialIndex(3);
    }
}
