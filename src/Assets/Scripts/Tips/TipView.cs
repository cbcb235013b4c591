/*
 * Shows a single game-over tip panel that other code reaches through the static instance. Open
 * shows the panel, picks confirm-only or yes/no buttons, slides the background in, loads factory
 * or fail art, and sets the ranking text. OnYes, OnConfirm and OnNo append click handlers and
 * return the view, so calls chain after Open. Close hides the panel and drops every handler, so
 * each opening must register its handlers again. OpenInMarathonMode instead runs a slide-in,
 * slide-out board and then invokes its callback.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class TipView : MonoBehaviour {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before this view wakes and after it is
    /// destroyed.
    /// </summary>
    public static TipView instance;
    public GameObject panel;
    public Text contentTxt;
    public Button yesBtn;
    public Button confirmBtn;
    public Button noBtn;
    public Image bg;
    public Image crownIcon;
    public Image overIcon;

    public TextMeshProUGUI rankingTxt;
    public GameObject rankingGo;

    //  Marathon mode
    public Image marathonBg;
    public Image standardIcon;
    public Image eliminateIcon;

    void Awake () {
        instance = this;
        // Starting through Close hides the panel and clears any button handlers before first use.
        Close ();
    }

    void OnDestroy () {
        instance = null;
    }

    void ShowRankingTxt () {
        // Ranking is the player count plus one, e.g. 3 players gives "4".
        rankingTxt.text = (PlayerManager.Instance.GetPlayers ().Count + 1).ToString ();
    }

    public TipView OpenInMarathonMode (bool isFactory, System.Action callback, string content = null, bool isConfirm = true) {
        panel.gameObject.SetActive (true);

        //  Set board  
        marathonBg.transform.DOLocalMoveX (0, 0.5f).onComplete += () => {
            marathonBg.transform.DOLocalMoveX (-1200, 0.5f).SetDelay (0.5f).onComplete += () => {
                callback?.Invoke ();
            };
        };
        // The icons switch at once, without waiting for the board tweens.
        if (isFactory) {
            standardIcon.gameObject.SetActive (true);
            eliminateIcon.gameObject.SetActive (false);
        } else {
            eliminateIcon.gameObject.SetActive (true);
            standardIcon.gameObject.SetActive (false);
        }

        return this;
    }

    public TipView Open (bool isFactory, string content = null, bool isConfirm = true) {
        panel.gameObject.SetActive (true);

        // Null or empty content leaves the previous text in place.
        if (!string.IsNullOrEmpty (content)) {
            contentTxt.text = content;
        }

        // Set Btn
        if (isConfirm) {
            confirmBtn.gameObject.SetActive (true);
            noBtn.gameObject.SetActive (false);
            yesBtn.gameObject.SetActive (false);
        } else {
            confirmBtn.gameObject.SetActive (false);
            noBtn.gameObject.SetActive (true);
            yesBtn.gameObject.SetActive (true);
        }

        DoOpenAnim ();
        LoadIcon (isFactory);

        if (isFactory) {
            rankingTxt.text = (PlayerManager.Instance.GetPlayers ().Count + 1).ToString ();
        } else {
            ShowRankingTxt ();
        }

        return this;
    }

    void LoadIcon (bool isFactory) {
        if (isFactory) {
            bg.sprite = Resources.Load<Sprite> ("GameOver/FactoryBg");
            overIcon.sprite = Resources.Load<Sprite> ("GameOver/OverFactoryIcon");
            crownIcon.gameObject.SetActive (true);
            rankingTxt.gameObject.SetActive (false);
            overIcon.gameObject.SetActive (true);
            rankingGo.gameObject.SetActive (false);
        } else {
            bg.sprite = Resources.Load<Sprite> ("GameOver/FailBg");
            overIcon.sprite = Resources.Load<Sprite> ("GameOver/FaliIcon");
            crownIcon.gameObject.SetActive (false);
            rankingTxt.gameObject.SetActive (true);
            rankingGo.gameObject.SetActive (true);
        }
        // Resizes the image to the newly loaded sprite's own pixel size.
        overIcon.SetNativeSize ();
    }

    public TipView Close () {
        panel.gameObject.SetActive (false);
        // The On methods append handlers, so without this clear, handlers from earlier openings
        // would fire again.
        RemoveAllListeners ();
        return this;
    }

    /// <summary>
    /// Returns this so calls chain, e.g. Open(...).OnYes(a).OnNo(b).
    /// </summary>
    public TipView OnYes (System.Action callback) {
        yesBtn.onClick.AddListener (() => {
            callback?.Invoke ();
        });
        return this;
    }

    public TipView OnConfirm (System.Action callback) {
        confirmBtn.onClick.AddListener (() => {
            callback?.Invoke ();
        });
        return this;
    }

    public TipView OnNo (System.Action callback) {
        noBtn.onClick.AddListener (() => {
            callback?.Invoke ();
        });
        return this;
    }

    void RemoveAllListeners () {
        yesBtn.onClick.RemoveAllListeners ();
        confirmBtn.onClick.RemoveAllListeners ();
        noBtn.onClick.RemoveAllListeners ();
    }

    void DoOpenAnim () {
        bg.transform.DOLocalMoveX (0, 0.5f);
    }
}
