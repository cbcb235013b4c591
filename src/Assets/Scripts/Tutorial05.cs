/*
 * Runs the fifth tutorial stage: three rooster lines and a medal, then the prepared match
 * components are enabled. It watches the player's character (ID 1002) until it dies or only one
 * player is left. StopProcedure runs alongside and pins the item map timers until gameStarted is
 * set. Dying with a rank number above 3, or with more than three players left, replays the stage.
 * Any other ending shows the passed image, plays three more lines, records completion and loads
 * Main.
 */
using Management;
using Player;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;

public class Tutorial05 : MonoBehaviour
{
    [SerializeField] GameMap itemSpwanMap;
    [SerializeField] GameSceneController gameSceneController;
    [SerializeField] KnockoutScene knockoutScene;
    [SerializeField] GameObject knockoutView;
    [SerializeField] GameObject objectCreator;
    [SerializeField] HexagonBlock[] hexagonBlocks;
    [SerializeField] GameObject skillButtonObj;
    [SerializeField] VariableJoystick joyStick;
    [SerializeField] GameObject joyStickBg;
    [SerializeField] Animator bgAnimator;
    [SerializeField] DialogPrinter dialogPrinter;
    /// <summary>
    /// Read in order: three intro lines, then three closing lines on a pass, so at least six
    /// entries are needed.
    /// </summary>
    [SerializeField] string[] sequentialDialogs;
    [SerializeField] AudioClip[] roosterClips;
    [SerializeField] string[] playerFallenRoosterDialogs;
    [SerializeField] GameObject medal;
    [SerializeField] GameObject passedImage;
    [SerializeField] GameObject failedImage;
    [SerializeField] GameObject bottomLeftPanel;
    int sequentialIndex;
    bool gameStarted;
    bool playerDead;
    PlayerData playerData;
    int playerFallenIndex;
    float gameStartTime;
    int playerRank = 13;
    /// <summary>
    /// Starts above 1 so the game-over loop is entered before its first poll.
    /// </summary>
    int remainingPlayers = 13;

    void Start()
    {
        StartCoroutine(StopProcedure());
        StartCoroutine(RunTutorial05());
    }

    IEnumerator RunTutorial05()
    {
        yield return null;
        gameStartTime = Time.time; 
        bgAnimator.gameObject.SetActive(false);

        dialogPrinter.gameObject.SetActive(true);        
        dialogPrinter.Print(sequentialDialogs[sequentialIndex++], GetClip());
        while (dialogPrinter.isRunning)
        {
            yield return null;
        }

        dialogPrinter.Print(sequentialDialogs[sequentialIndex++], GetClip());
        while (dialogPrinter.isRunning)
        {
            yield return null;
        }
        dialogPrinter.Print(sequentialDialogs[sequentialIndex++], GetClip());
        while (dialogPrinter.isRunning)
        {
            yield return null;
        }

        medal.SetActive(true);
        yield return new WaitForSeconds(1.5f);

        // gameSceneController is enabled one frame ahead of the knockout scene, item map, hexagon
        // blocks and object creator.
        gameSceneController.enabled = true;
        yield return null;

        knockoutScene.enabled = true;
        itemSpwanMap.enabled = true;
        knockoutView.SetActive(true);
        skillButtonObj.SetActive(true);
        
        for (int i = 0; i < hexagonBlocks.Length; ++i)
        {
            hexagonBlocks[i].enabled = true;
        }

        objectCreator.SetActive(true);
        // Ends StopProcedure's loop on its next pass, so it stops rewriting the item timers.
        gameStarted = true;

        // Finds the player's PlayerData by ID 1002; without it the game-over check cannot run, so
        // the coroutine throws.
        List<PlayerData> players = Singleton<PlayerManager>.Instance.GetPlayers();

        for (int i = 0; i < players.Count; ++i)
        {
            if (players[i].Character.ID == 1002)
            {
                playerData = players[i];
                break;
            }
        }
        if (playerData == null)
        {
            throw new System.InvalidOperationException("couldn't find player character in player manager!");
        }

        #region CheckGameOver
        yield return new WaitForSeconds(1.5f);
        medal.SetActive(false);
        // Polls every frame: playerDead becomes true once HelthPoint is 0 or below, and
        // remainingPlayers is the count PlayerManager still lists.
        while (!playerDead && remainingPlayers > 1)
        {
            yield return null;
            playerDead = playerData.HelthPoint <= 0;
            remainingPlayers = Utils.Singleton<PlayerManager>.Instance.GetPlayers().Count;
        }
        #endregion

        skillButtonObj.SetActive(false);
        bottomLeftPanel.SetActive(false);
        Debug.Log("playerDead " + playerDead.ToString() + ", remainingPlayers " + remainingPlayers.ToString() + " Player Rank: "
            + Utils.Singleton<PlayerManager>.Instance.GetPlayerRank(playerData).ToString());
        if (playerDead)
        {
            // Fails only when the player died and either its rank number is above 3 or more than
            // three players remain. For example, dying with three left at rank 3 still passes,
            // while dying with four left fails. Surviving as the last player always passes.
            if (Utils.Singleton<PlayerManager>.Instance.GetPlayerRank(playerData) > 3 || Utils.Singleton<PlayerManager>.Instance.GetPlayers().Count > 3)
            {
                failedImage.SetActive(true);
                dialogPrinter.Print(playerFallenRoosterDialogs[playerFallenIndex++], GetClip());
                while (dialogPrinter.isRunning)
                {
                    yield return null;
                }

                // Reports the failure, then reloads this scene for another try.
                ManagementTools.Instance.GameEventVerification.OnTutorialFinish(4, 5, 3, 0, (int)(Time.time - gameStartTime), 0, "tutorial05 failed");
                SceneManager.LoadScene("Tutorial05");
                yield break;
            }
        }
        passedImage.SetActive(true);
        dialogPrinter.Print(sequentialDialogs[sequentialIndex++], GetClip());
        while (dialogPrinter.isRunning)
        {
            yield return null;
        }
        dialogPrinter.Print(sequentialDialogs[sequentialIndex++], GetClip());
        while (dialogPrinter.isRunning)
        {
            yield return null;
        }
        dialogPrinter.Print(sequentialDialogs[sequentialIndex++], GetClip());
        while (dialogPrinter.isRunning)
        {
            yield return null;
        }

        ManagementTools.Instance.GameEventVerification.OnTutorialFinish(4, 3, 0, 0, (int)(Time.time - gameStartTime), 0, "tutorial05 passed");
        // Stores the exact value Tutorial06 checks for, so its closing dialog runs on its next
        // Awake.
        PlayerPrefs.SetInt("TutorialCompleted", 1984);
        Singleton<UserManager>.Instance.SetTutorialIndex(5);
        SceneManager.LoadScene("Main");

        yield break;
    }

    /// <summary>
    /// Until gameStarted is set, it rewrites all twelve item map timers to 1.2 s every second,
    /// keeping them near that value through the intro.
    /// </summary>
    IEnumerator StopProcedure()
    {
        float delay = 1.2f;
        while (!gameStarted)
        {
            itemSpwanMap.fallTimer = delay;
            itemSpwanMap.showPowerBuffTimer = delay;
            itemSpwanMap.showSpeedBuffTimer = delay;
            itemSpwanMap.showSkillBuffTimer = delay;
            itemSpwanMap.showHPBuffTimer = delay;
            itemSpwanMap.showPickableTimer = delay;
            itemSpwanMap.showPlungerTimer = delay;
            itemSpwanMap.showBombTimer = delay;
            itemSpwanMap.showAITimer = delay;
            itemSpwanMap.showGoldBigTimer = delay;
            itemSpwanMap.showGoldSmallTimer = delay;
            itemSpwanMap.showObstacleTimer = delay;
            yield return new WaitForSeconds(1.0f);
        }
    }

    void SetupPlayers()
    {
        List<PlayerData> players = Singleton<PlayerManager>.Instance.GetPlayers();
        for (int i = 0; i < players.Count; ++i)
        {
            players[i].playerObject.APRController.stopped = true;
        }
    }

    /// <summary>
    /// Uniformly random rooster clip; roosterClips needs at least one entry.
    /// </summary>
    AudioClip GetClip()
    {
        int last = roosterClips.Length - 1;
        int randVal = Random.Range(0, last + 1);
        return roosterClips[randVal];
    }
}
