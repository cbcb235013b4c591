/*
 * Runs the fourth tutorial stage as one main coroutine. It plays a rooster and dog intro with
 * camera and name-tag switches, shows a control popup and slides a goal banner to screen center.
 * Then comes a match that is won once the dog, horse and hippo have all fallen. CreateCharacters
 * fills alivePlayerData before the coroutine starts. OnObjectFallen and RemoveKilledActor set the
 * dead flags that the main loop polls, while SkillWatcher and DropItems run beside it until
 * gameOver is set. A panda fall while any opponent is alive reloads the scene instead.
 */
using Management;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils;

public class Tutorial04 : MonoBehaviour, IPlayerManager
{
    /// <summary>
    /// Selects which voice clip array GetRandomVoice draws from; Rooster only speaks and has no
    /// entry in alivePlayerData.
    /// </summary>
    private enum AnimalRole
    {
        Dog,
        Hippo,
        Horse,
        Rooster
    }

    [SerializeField] private PopupPrinter popup;
    [SerializeField] private DialogPrinter dialogPrinter;
    /// <summary>
    /// Read in order through sequencialDialogIndex: two intro lines, then the rooster's closing
    /// line on a win, so at least three entries are needed.
    /// </summary>
    [SerializeField] private string[] sequencialDialogs;
    [SerializeField] private Transform roosterHead;
    [SerializeField] private AudioClip[] roosterDialogClips;
    [SerializeField] private AudioClip[] dogDialogClips;
    [SerializeField] private AudioClip[] horseDialogClips;
    [SerializeField] private AudioClip[] hippoDialogClips;
    [SerializeField] private Transform[] itemSpawnPoints;
    [SerializeField] private GameObject dogCam;
    [SerializeField] private AudioClip horseDeathClip;
    [SerializeField] private AudioClip dogDeathClip;
    [SerializeField] private AudioClip hippoDeathClip;
    [SerializeField] private AudioSource audioPlayer;
    [SerializeField] private GameObject horseCam;
    [SerializeField] private GameObject roosterCam;
    [SerializeField] private GameObject hippoCam;
    [SerializeField] private string[] playerFallenRoosterDialogs;
    [SerializeField] private string[] playerFallenHorseDialogs;
    [SerializeField] private string[] hippoFallenDialogs;
    [SerializeField] private OverPlayerPopup overPlayerPopup;
    [SerializeField] private GoalPrinter goalPrinter;
    /// <summary>
    /// Only goals[0] is ever shown; goalIndex becomes 1 when it is appended, and every later lookup
    /// uses goals[goalIndex - 1].
    /// </summary>
    [SerializeField] private TutorialGoal[] goals;
    [SerializeField] private Transform centerGoal;
    [SerializeField] private Transform screenCenter;
    /// <summary>
    /// Seconds the center goal banner takes to slide to screenCenter; also the divisor for its
    /// speed.
    /// </summary>
    [SerializeField] private float centerGoalMoveDuration;
    [SerializeField] private GameObject stageClear;
    [SerializeField] private PlayerObject panda;
    [SerializeField] private PlayerObject dog;
    [SerializeField] private PlayerObject hippo;
    [SerializeField] private PlayerObject horse;
    [SerializeField] private Animator bgAnimator;
    [SerializeField] private TutorialFallDetector fallDetector;
    [SerializeField] private GameObject applaudEffect;
    [SerializeField] private Tutorial04Bomb tutorialBomb;
    [SerializeField] private Tutorial04Missile tutorialMissile;
    [SerializeField] private ZoomCamera zoomCam;
    [SerializeField] private TutorialCam mainCam;

    [SerializeField] private GameObject skillButtonObj;
    [SerializeField] private GameObject roosterName;
    [SerializeField] private GameObject mouseName;
    [SerializeField] private GameObject dogName;

    /// <summary>
    /// Repeat intervals for DropItems; the first bomb and missile instead come 10 and 15 seconds
    /// after play begins, set in RunTutorial04.
    /// </summary>
    [SerializeField] private float bombSpawnTimer = 10f;
    [SerializeField] private float missileSpawnTimer = 20f;
    private int sequencialDialogIndex;
    private int dogDialogIndex;
    private int goalIndex;
    /// <summary>
    /// Seconds accumulated toward the next once-per-second energy tick in SkillWatcher.
    /// </summary>
    float skillTimer;
    /// <summary>
    /// Set once per character by RemoveKilledActor or OnPlayerFallen; RunTutorial04 polls them to
    /// decide when the match ends.
    /// </summary>
    bool dogDead;
    bool horseDead;
    bool pandaDead;
    bool hippoDead;
    int playerFallenHorseDialogIndex;
    int playerFallenRoosterDialogIndex;
    int hippoFallenDialogIndex;
    float bombSpawnCountDown;
    float missileSpawnCountDown;
    /// <summary>
    /// Stops SkillWatcher and DropItems on their next frame once the match result is known.
    /// </summary>
    bool gameOver;

    /// <summary>
    /// The panda's PlayerData, assigned in CreateCharacters; SkillWatcher adds energy to it.
    /// </summary>
    PlayerData playerData;
    int playerFallenCount;
    float gameStartTime;

    /// <summary>
    /// Characters still in play, filled in the order panda, dog, horse, hippo; GetPlayers returns
    /// this same list, so removals in RemoveKilledActor are visible to its callers.
    /// </summary>
    private List<PlayerData> alivePlayerData = new List<PlayerData>();

    /// <summary>
    /// CreateCharacters must run first so playerData exists before SkillWatcher uses it. The
    /// coroutine runs up to its first wait immediately, and every controller stays stopped until
    /// RunTutorial04 releases them after the intro.
    /// </summary>
    protected virtual void Start()
    {
        CreateCharacters();
        StartCoroutine(RunTutorial04());
        fallDetector.TriggerEntered += OnObjectFallen;
       

        dog.APRController.stopped = true;
        horse.APRController.stopped = true;
        hippo.APRController.stopped = true;
        panda.APRController.stopped = true;

        dogCam.SetActive(false);
        hippoCam.SetActive(false);
        horseCam.SetActive(false);
        dogName.SetActive(false);
        mouseName.SetActive(false);
        roosterName.SetActive(true);
        zoomCam.Init(mainCam);
        goalPrinter.Init();
    }

    /// <summary>
    /// Each dialog is followed by a loop that yields one frame at a time until
    /// dialogPrinter.isRunning is false, so lines and camera switches never overlap.
    /// </summary>
    IEnumerator RunTutorial04()
    {
        gameStartTime = Time.time;       
        bgAnimator.gameObject.SetActive(true);
        bgAnimator.SetTrigger("brighten");
        yield return new WaitForSeconds(0.8f);
        bgAnimator.gameObject.SetActive(false);
        roosterCam.SetActive(true);
        roosterName.SetActive(true);

        dialogPrinter.Print(sequencialDialogs[sequencialDialogIndex++], GetRandomVoice(AnimalRole.Rooster));
        while (dialogPrinter.isRunning)
        {
            yield return null;
        }
        roosterName.SetActive(false);
        roosterCam.SetActive(false);

        dogCam.SetActive(true);
        dogName.SetActive(true);

        dialogPrinter.Print(sequencialDialogs[sequencialDialogIndex++], GetRandomVoice(AnimalRole.Dog));
        while (dialogPrinter.isRunning)
        {
            yield return null;
        }
        dogName.SetActive(false);
        dogCam.SetActive(false);


        // control guide popup
        popup.Print();
        while (popup.isRunning)
        {
            yield return null;
        }
        // center goal display
        float moveDuration = centerGoalMoveDuration;
        // Speed is the horizontal gap divided by the duration: a 600-unit gap over 1.5 s gives 400
        // units per second. MoveTowards never overshoots, and the snap after the loop covers
        // rounding and any vertical offset. With a duration of 0 the loop never runs and the snap
        // alone places the banner.
        float centerGoalSpeed = Mathf.Abs(centerGoal.position.x - screenCenter.position.x)/centerGoalMoveDuration;   
        while (moveDuration > 0)
        {
            yield return null;
            centerGoal.position = Vector3.MoveTowards(centerGoal.position, screenCenter.position, centerGoalSpeed * Time.deltaTime);
            moveDuration -= Time.deltaTime;
        }
        centerGoal.position = screenCenter.position;


        // start control games
        goalPrinter.AppendGoal(goals[goalIndex++]);
        dog.APRController.stopped = false;
        horse.APRController.stopped = false;
        hippo.APRController.stopped = false;
        panda.APRController.stopped = false;
        // First drops come 10 s (bomb) and 15 s (missile) after this point; afterwards DropItems
        // rearms with bombSpawnTimer and missileSpawnTimer.
        bombSpawnCountDown = 10f;
        missileSpawnCountDown = 15f;
        skillButtonObj.SetActive(true);
        StartCoroutine(SkillWatcher());
        StartCoroutine(DropItems());
        yield return new WaitForSeconds(1.0f);
        centerGoal.gameObject.SetActive(false);

        #region CheckGameOver
        // Exits when the panda is down or when all three of dog, horse and hippo are dead.
        while (!pandaDead && (!dogDead || !horseDead || !hippoDead))
        {
            yield return null;
        }
        #endregion

        gameOver = true;
        skillButtonObj.SetActive(false);
        // A panda fall is handled by OnPlayerFallen, which plays its own dialog and reloads the
        // scene, so this coroutine just ends.
        if (pandaDead)
        {
            Debug.Log("player is dead");
            yield break;
        }
        

        overPlayerPopup.ShowNotice();

        dogCam.SetActive(true);
        mouseName.SetActive(false);
        dogName.SetActive(true);
         
        // On a win the dog speaks the first hippoFallenDialogs line, then the rooster speaks the
        // third sequencialDialogs line.
        dialogPrinter.Print(hippoFallenDialogs[hippoFallenDialogIndex++], GetRandomVoice(AnimalRole.Dog));
        while (dialogPrinter.isRunning)
        {
            yield return null;
        }
        dogCam.SetActive(false);
        dogName.SetActive(false);
        roosterCam.SetActive(true);

        roosterName.SetActive(true);
        dialogPrinter.Print(sequencialDialogs[sequencialDialogIndex++], GetRandomVoice(AnimalRole.Rooster));
        while (dialogPrinter.isRunning)
        {
            yield return null;
        }
        roosterCam.SetActive(false);
        roosterName.SetActive(false);
        applaudEffect.SetActive(true);

        // Reports the finish with the fall count and the whole seconds since gameStartTime; the
        // cast truncates, so 42.9 s becomes 42.
        ManagementTools.Instance.GameEventVerification.OnTutorialFinish(3, 3, playerFallenCount, 0, (int)(Time.time - gameStartTime), 0, "tutorial04 passed");
        stageClear.gameObject.SetActive(true);
        yield break;
    }

    void ShowCenterGoal()
    {
        float centerGoalSpeed = Mathf.Abs(centerGoal.position.x - screenCenter.position.x) / centerGoalMoveDuration;
    }

    /// <summary>
    /// Adds the character's EnergyRecover to the panda each time more than a second has
    /// accumulated. The timer resets to 0 rather than subtracting one second, so any excess is
    /// dropped and ticks come slightly less often than once per second.
    /// </summary>
    IEnumerator SkillWatcher()
    {
        while (!gameOver)
        {
            yield return null;
            skillTimer += Time.deltaTime;
            if (skillTimer > 1f)
            {
                skillTimer = 0f;
                playerData.AddEnergy(playerData.Character.EnergyRecover);
            }
        }
    }

    /// <summary>
    /// Counts both timers down every frame. When one reaches 0, it spawns a copy of the matching
    /// prefab at a random spawn point and rearms. With defaults, bombs appear at 10, 20, 30 s and
    /// missiles at 15, 35, 55 s after play starts.
    /// </summary>
    IEnumerator DropItems()
    {
        while (!gameOver)
        {
            yield return null;
            missileSpawnCountDown -= Time.deltaTime;
            bombSpawnCountDown -= Time.deltaTime;
            if (missileSpawnCountDown <= 0f)
            {
                missileSpawnCountDown = missileSpawnTimer;
                Instantiate(tutorialMissile, GetSpawnPoint(), tutorialMissile.transform.rotation).gameObject.SetActive(true);
            }
            if (bombSpawnCountDown <= 0f)
            {
                bombSpawnCountDown = bombSpawnTimer;
                Instantiate(tutorialBomb, GetSpawnPoint(), tutorialBomb.transform.rotation).gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so the index runs from 0 to Length
    /// - 1; itemSpawnPoints needs at least one entry.
    /// </summary>
    Vector3 GetSpawnPoint()
    {
        int last = itemSpawnPoints.Length - 1;
        int randVal = UnityEngine.Random.Range(0, last + 1);
        return itemSpawnPoints[randVal].position;
    }

    /// <summary>
    /// Part of IPlayerManager; this stage gives every player rank 0.
    /// </summary>
    public virtual int GetPlayerRank(PlayerData data)
    {
        return 0;
    }

    public virtual List<PlayerData> GetPlayers()
    {
        return alivePlayerData;
    }

    /// <summary>
    /// Finds the four characters by ID in the CharacterManager data and adjusts their stats. It
    /// then wires each PlayerObject to a new PlayerData with its own ally number from 1 to 4.
    /// Throws if fewer than four entries exist or any of the four IDs is missing.
    /// </summary>
    void CreateCharacters()
    {
        ObjectProperty p = null;    // Panda
        ObjectProperty d = null;    // Dog
        ObjectProperty h = null;    // Hippo
        ObjectProperty o = null;    // Horse
        Player.PlayerSkill p_skill;

        Singleton<CharacterManager>.Instance.InitCharacterData();
        Player.AprMotionFactory.Init();

        //플레이어 초기화
        List<ObjectProperty> objList = Singleton<CharacterManager>.Instance.GetCharacterData();

        if (objList == null || objList.Count < 4)
            throw new System.ArgumentNullException("Character Data(ObjectProperty) is invalid");

        for (int i = 0; i < objList.Count; i++)
        {
            // IDs 1001, 1006 and 1007 get WeightLevel 3 and lose 4 levels of velocity and power,
            // e.g. a VelocityLevel of 9 becomes 5.
            if (objList[i].ID == 1001)
            {
                d = objList[i];
                d.WeightLevel = 3;
                d.VelocityLevel -= 4;
                d.PowerLevel -= 4;
            }
            else if (objList[i].ID == 1002)
            {
                // The panda's speed is fixed at 7 whatever its stored level was.
                p = objList[i];
                p.VelocityLevel = 7;
            }
            else if(objList[i].ID == 1006)
            {
                h = objList[i];
                h.WeightLevel = 3;
                h.VelocityLevel -= 4;
                h.PowerLevel -= 4;
            }
            else if (objList[i].ID == 1007)
            {
                o = objList[i];
                o.WeightLevel = 3;
                o.VelocityLevel -= 4;
                o.PowerLevel -= 4;
                Debug.Log("horse speed " + o.VelocityLevel.ToString());
            }
        }

        Singleton<CharacterManager>.Instance.InitCharacterData();
        if (p == null)
        {
            throw new System.ArgumentNullException("Couldn't find ObjectProperty for panda");
        }
        if (d == null)
        {
            throw new System.ArgumentNullException("Couldn't find ObjectProperty for dog");
        }
        if (o == null)
        {
            throw new System.ArgumentNullException("Couldn't find ObjectProperty for unicorn");
        }
        if (h == null)
        {
            throw new System.ArgumentNullException("Couldn't find ObjectProperty for Hippo");
        }


        // Only the panda receives a PlayerSkill; the other three PlayerData entries are created
        // without one.
        p_skill = new Player.PlayerSkill()
        {
            ID = 1002,
            Name = "爆炸气劲",
            Description = "内功暴气！震开周围动物",
            FocusTime = 1f,
            EnergyCost = 8,
            EnergyCostReduce = 0.8f,
            EnergyCostAI = 40,
            EnergyCostReduceAI = 0.65f
        };

        // Each character gets the same wiring: a new PlayerData is appended, the PlayerObject and
        // data are linked both ways, ally is set on the object and its root, and SetDependencies
        // receives this component.
        p.SetEquipmentBonus(panda.equipmentBonus);
        alivePlayerData.Add(new PlayerData() { Character = p, ally = 1, PlayerSkill = p_skill });
        alivePlayerData[alivePlayerData.Count - 1].playerObject = panda;
        // SkillWatcher reads the panda's entry through this reference.
        playerData = alivePlayerData[alivePlayerData.Count - 1];
        playerData.playerObject = panda;
        panda.SetPlayerData(alivePlayerData[alivePlayerData.Count - 1]);
        panda.ally = 1;
        panda.playerRoot.ally = 1;
        panda.data = p;
        panda.SetDependencies(this);
        alivePlayerData.Add(new PlayerData() { Character = d, ally = 2});
        dog.SetPlayerData(alivePlayerData[alivePlayerData.Count - 1]);
        alivePlayerData[alivePlayerData.Count - 1].playerObject = dog;
        dog.ally = 2;
        dog.playerRoot.ally = 2;
        dog.data = d;
        dog.SetDependencies(this);

        alivePlayerData.Add(new PlayerData() { Character = o, ally = 3});
        horse.SetPlayerData(alivePlayerData[alivePlayerData.Count - 1]);
        horse.ally = 3;
        horse.playerRoot.ally = 3;
        horse.data = o;
        alivePlayerData[alivePlayerData.Count - 1].playerObject = horse;
        horse.SetDependencies(this);

        alivePlayerData.Add(new PlayerData() { Character = h, ally= 4});
        hippo.SetPlayerData(alivePlayerData[alivePlayerData.Count - 1]);
        hippo.SetDependencies(this);
        hippo.data = h;
        alivePlayerData[alivePlayerData.Count - 1].playerObject = hippo;
        hippo.ally = 4;
        hippo.playerRoot.ally = 4;
    }

    /// <summary>
    /// Picks a uniformly random clip from the role's array, so each array used needs at least one
    /// clip; the trailing null is reached only for an enum value without a case.
    /// </summary>
    private AudioClip GetRandomVoice(AnimalRole role)
    {
        int last = 0;
        switch (role)
        {
            case AnimalRole.Dog:
                last = dogDialogClips.Length - 1;
                return dogDialogClips[UnityEngine.Random.Range(0, last + 1)];
            case AnimalRole.Horse:
                last = horseDialogClips.Length - 1;
                return horseDialogClips[UnityEngine.Random.Range(0, last + 1)];
            case AnimalRole.Hippo:
                last = hippoDialogClips.Length - 1;
                return hippoDialogClips[UnityEngine.Random.Range(0, last + 1)];
            case AnimalRole.Rooster:
                last = roosterDialogClips.Length - 1;
                return roosterDialogClips[UnityEngine.Random.Range(0, last + 1)];
        }
        return null;
    }

    /// <summary>
    /// Handles anything entering the fall detector and ignores objects without a PlayerAPRRoot. A
    /// panda (ID 1002) fall while any opponent is alive starts OnPlayerFallen and leaves the panda
    /// in alivePlayerData. Every other fall stops that character's controller and removes it.
    /// </summary>
    void OnObjectFallen(GameObject obj)
    {
        PlayerAPRRoot root;
        if (obj.TryGetComponent(out root))
        {
            if (root != null)
            {
                if (root.playerObject.data.ID == 1002 && !pandaDead)
                {
                    if (!horseDead || !hippoDead || !dogDead)
                    {
                        StartCoroutine(OnPlayerFallen());
                        return;
                    }
                }
                root.playerObject.APRController.stopped = true;
                RemoveKilledActor(root.playerObject.data.ID);
                Debug.Log(root.playerObject.data.ID.ToString() + " fallen!");
            }
        }
    }

    /// <summary>
    /// pandaDead is set before any wait, so the main loop exits and a second panda fall no longer
    /// starts this coroutine. It then waits for a running dialog, reports the attempt with the
    /// current goal's text, plays the horse and rooster lines and reloads Tutorial04 for a retry.
    /// </summary>
    IEnumerator OnPlayerFallen()
    {
        pandaDead = true;
        while (dialogPrinter.isRunning)
        {
            yield return null;
        }

        ++playerFallenCount;
        ManagementTools.Instance.GameEventVerification.OnTutorialFinish(3, 5, playerFallenCount, 0, (int)(Time.time - gameStartTime), 0, goals[goalIndex - 1].baseText);

        dogCam.SetActive(false);
        dogName.SetActive(false);
        mouseName.SetActive(true);
        horseCam.SetActive(true);

        dialogPrinter.Print(playerFallenHorseDialogs[playerFallenHorseDialogIndex++], GetRandomVoice(AnimalRole.Horse));
        while (dialogPrinter.isRunning)
        {
            yield return null;
        }
        mouseName.SetActive(false);
        horseCam.SetActive(false);
        roosterCam.SetActive(true);
        roosterName.SetActive(true);
        dialogPrinter.Print(playerFallenRoosterDialogs[playerFallenRoosterDialogIndex++], GetRandomVoice(AnimalRole.Rooster));
        while (dialogPrinter.isRunning)
        {
            yield return null;
        }
        roosterName.SetActive(false);
        SceneManager.LoadScene("Tutorial04");
        yield break;
    }

    /// <summary>
    /// Removes the first entry with the ID and sets its dead flag once. Dog, hippo and horse deaths
    /// also play their death clip and mark goals[goalIndex - 1] complete, so all three complete the
    /// same goal. An ID no longer in the list, such as a second fall of the same character, only
    /// logs a note.
    /// </summary>
    void RemoveKilledActor(int id)
    {
        for (int i = 0; i < alivePlayerData.Count; ++i)
        {
            if (alivePlayerData[i].Character.ID == id)
            {
                alivePlayerData.RemoveAt(i);
                if (id == 1001 && !dogDead)
                {
                    dogDead = true;
                    audioPlayer.clip = dogDeathClip;
                    audioPlayer.Play();
                    goalPrinter.CompleteGoal(goals[goalIndex - 1]);
                    return;
                }
                if (id == 1002 && !pandaDead)
                {
                    pandaDead = true;
                    return;
                }
                if (id == 1006 && !hippoDead)
                {
                    hippoDead = true;
                    audioPlayer.clip = hippoDeathClip;
                    audioPlayer.Play();
                    goalPrinter.CompleteGoal(goals[goalIndex - 1]);
                    return;
                }
                if (id == 1007 && !horseDead)
                {
                    horseDead = true;
                    audioPlayer.clip = horseDeathClip;
                    audioPlayer.Play();
                    goalPrinter.CompleteGoal(goals[goalIndex - 1]);
                    return;
                }
                return;
            }
        }
        Debug.Log("Tutorial04 note, actor " + id.ToString() + " not found");
    }

    /// <summary>
    /// SetTutorialIndex still runs after LoadScene because the scene switch takes effect on a later
    /// frame.
    /// </summary>
    public virtual void OnNextStageClicked()
    {
        SceneManager.LoadScene("Tutorial05");
        Singleton<UserManager>.Instance.SetTutorialIndex(4);
    }
}
