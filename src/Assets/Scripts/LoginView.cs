/*
 * Fills a loading bar over three seconds while mirroring its percentage into a number display each
 * frame, then sends the player to the main scene or to the tutorial scene matching saved progress.
 * The fill tween's completion callback starts a coroutine that waits 0.1 seconds before
 * OnStartGame reads tutorial state from UserManager.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System.Runtime.InteropServices;
using System.Collections;
using Utils;

public class LoginView : MonoBehaviour
{
    public Image bg;
    public Image startGameImg;
    public Button startGaneBtn;
    public Image progressImg;
    public Text progressTxt;
    public GameNumbers gameNumbers;
    bool isPassedTutorial;
    [DllImport("__Internal")]
    private static extern void crashTest();
    void Start()
    {
        DoProgress();
    }
    void DoProgress()
    {
        // The fill runs from its current amount to 1 over 3 seconds, easing slowly at both ends.
        progressImg.DOFillAmount(1, 3).SetEase(Ease.InOutSine).onComplete = () =>
        {
            StartCoroutine(DelayEnterGame());
        };
    }
    IEnumerator DelayEnterGame()
    {
        yield return new WaitForSeconds(0.1f);
        OnStartGame();
    }
    void Update()
    {
        // CeilToInt rounds up, so a fill of 0.001 shows 1 and only an empty bar shows 0.
        var percent = Mathf.CeilToInt(progressImg.fillAmount * 100);
        gameNumbers.SetValue(percent);
    }
    void OnStartGame()
    {
        isPassedTutorial = UserManager.Instance.IsPassedTutorials();
        if (isPassedTutorial)
        {
            SceneManager.LoadScene("Main");
        }
        else
        {
            GameController.instance.GameMode = GameMode.Tutorial;
            // Indices 0 to 4 load Tutorial01 to Tutorial05; any other index loads no scene and
            // leaves this view showing.
            switch (UserManager.Instance.GetTutorialIndex())
            {
                case 0:
                    SceneManager.LoadScene("Tutorial01");
                    break;
                case 1:
                    SceneManager.LoadScene("Tutorial02");
                    break;
                case 2:
                    SceneManager.LoadScene("Tutorial03");
                    break;
                case 3:
                    SceneManager.LoadScene("Tutorial04");
                    break;
                case 4:
                    SceneManager.LoadScene("Tutorial05");
                    break;
            }

        }
    }
    public void AdTest1(){
        Debug.Log(1111);
        int a = 0;
        int b = 100 / a;
    }
    public void AdTest2()
    {
        ByteDance.Union.Singeton<Management.AD.LightGameRewardVideoAd>.Instance.Load("load_reward_ad_v");
    }
}
