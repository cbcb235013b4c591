/*
 * Drives the knockout-bonus HUD for ally 1. Experience gains queue flying stars that fill a row of
 * slot images, and a full row queues a level-up effect. Level-ups refresh the stat values,
 * per-stat bonus deltas, the level badge and a lower-left info panel. Start waits for the scene
 * controller's init event, and Init then wires every player's bonus events, gold pickups and the
 * major player's buff changes into this component. Show and the level-up handler only record work;
 * Update drains it one animation at a time: stars first, then the timed experience popup, then
 * level-up effects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace View
{
    public class KnockoutLevel : MonoBehaviour
    {
        public Text levelLabel;
        /// <summary>
        /// Slot images filled one per arriving star; their count sets how many stars make one
        /// level-up effect.
        /// </summary>
        public List<Image> expAmounts;
        /// <summary>
        /// Pooled star objects. An entry counts as free only while it is inactive and parked at the
        /// first prefab's anchored position captured in Init, so all entries must share that
        /// resting position.
        /// </summary>
        public List<RectTransform> flyStarPrefabs;
        /// <summary>
        /// One image is shown per seed on level-up, so this list needs at least as many entries as
        /// any seeds array.
        /// </summary>
        public List<RectTransform> propertyImgs;
        public RectTransform skillImg;
        public RectTransform target;
        public Text powerValueTxt;
        public Text velocityValueTxt;
        public Text weightValueTxt;
        public Text powerDeltaTxt;
        public Text velocityDeltaTxt;
        public Text weightDeltaTxt;
        public RectTransform powerRect;
        public RectTransform velocityRect;
        public RectTransform weightRect;
        public RectTransform expImg;
        public Text expText;
        /// <summary>
        /// Seconds left before the experience popup hides; Show sets it to 2 and ShowExp counts it
        /// down each frame.
        /// </summary>
        public float showExpTimer;
        /// <summary>
        /// Pooled level-up effect objects, treated as free by the same inactive-and-at-rest test as
        /// the stars.
        /// </summary>
        public List<RectTransform> upFXPrefabs;
        public RectTransform flyUpFxTarget;
        public AudioSource onGetExpAudio;
        public AudioSource onUpgradeAudio;
        public Image levelImg;
        public KnockoutView knockoutView;
        public GameObject leftDownInfo;
        public Text leftDownSkillCDTxt;
        public Text leftDownLevelTxt;
        public Image leftDownLevelImg;
        public Image leftDonwSkillImg;

        public GameNumbers expGameNumbers;
        /// <summary>
        /// Source sprites for running totals of 1 to 4, indexed by total minus one; numberImgs
        /// below uses the same indexing.
        /// </summary>
        public List<Image> plusImgs;
        public Image plusImg;
        public List<Image> numberImgs;


        public GameObject child;

        private Vector2 starPrefabAnchoredPos;
        /// <summary>
        /// Slot that the next arriving star fills; it wraps to 0 after the last slot.
        /// </summary>
        private int showStarIndex;
        /// <summary>
        /// Holds one entry per star still to fly; only the count matters, and every entry added is
        /// 0.
        /// </summary>
        private List<int> flyStarCountDowm;

        private bool isFlyStar = true;

        /// <summary>
        /// Latest ally-1 bonus, set by Show or the level-up handler. The level-up effect and the
        /// delta display read it, so one of those must have run first.
        /// </summary>
        private KnockoutBonus bonus;
        // 实时经验
        private int exp;


        /// <summary>
        /// True for the 2 seconds the per-seed property images are shown, so overlapping level-ups
        /// don't restart that display.
        /// </summary>
        private bool isLevelUp = false;
        private List<int> flyUpFXCountDowm;
        private bool isFlyUpFx = true;
        private Vector2 upFxPrefabAnchoredPos;
        /// <summary>
        /// Invoked when each level-up effect lands; Init adds OnFlyUpFx to it.
        /// </summary>
        private Action flyUpFxCallback;

        void Start()
        {
            // Setup is deferred until the scene controller signals init, because Init reads
            // players from PlayerManager.
            GameSceneController.instance.onInitCompleted += Init;
        }

        void Init()
        {

            child.gameObject.SetActive(true);
            foreach (var player in PlayerManager.Instance.GetPlayers())
            {

                // Only players carrying a KnockoutBonus attachment feed the HUD. Gold from players
                // without one still reaches OnGetGold, which then does nothing.
                var knockoutBonus = player.GetPropertyAttach() as KnockoutBonus;

                if (knockoutBonus != null)
                {

                    knockoutBonus.OnKnockoutBonusChange += Show;

                    knockoutBonus.OnKnockoutBonusLevelUp += OnKnockoutBonusLevelUp;

                }
                player.onGetGold += OnGetGold;

            }

            // The resting positions of the first pooled star and first effect are the markers that
            // FlyStar and FlyUpFx test against, so both lists must be non-empty.
            starPrefabAnchoredPos = flyStarPrefabs[0].anchoredPosition;

            flyStarCountDowm = new List<int>();

            flyUpFXCountDowm = new List<int>();

            // Fills in the initial stat values before any buff or level-up event arrives.
            ShowPropertys();
            upFxPrefabAnchoredPos = upFXPrefabs[0].anchoredPosition;

            flyUpFxCallback += OnFlyUpFx;
            var majorPlayer = PlayerManager.Instance.GetMajor();

            majorPlayer.onGetBuff += OnGetAndRemoveBuff;
            majorPlayer.onRemoveBuff += OnGetAndRemoveBuff;
            GameSceneController.instance.onPlayerDied += OnPlayerDied;
            GameSceneController.instance.OnPlayerSpawn += OnPlayerSpawn;

        }

        void OnPlayerDied(int ally, int attackAlly)
        {
            // Ally 1 is the only ally this HUD follows; its lower-left panel hides on death, and
            // OnPlayerSpawn brings it back.
            if (ally == 1)
            {

                leftDownInfo.gameObject.SetActive(false);

            }
        }

        void OnPlayerSpawn(PlayerData playerData)
        {

            if (playerData.ally == 1)
            {

                var knockoutBonus = playerData.GetPropertyAttach() as KnockoutBonus;

                if (knockoutBonus != null)
                {

                    // Level 0 means no bonus yet, so the panel stays hidden on respawn, matching
                    // UpdateLeftDownInfo, which also shows it only above level 0.
                    if (knockoutBonus.Level > 0)
                    {
                        leftDownInfo.gameObject.SetActive(true);
                    }

                }
            }
        }

        void OnGetAndRemoveBuff()
        {
            ShowPropertys();
        }

        void OnFlyUpFx()
        {
            // Runs as each level-up effect arrives: the label takes the bonus's current level, all
            // slots empty for the next row, and the badge pulses to 1.2 scale and back over 0.5 s
            // each way.
            levelLabel.text = bonus.Level.ToString();
            foreach (var item in expAmounts)
            {
                item.fillAmount = 0;
            }
            onUpgradeAudio.Play();
            levelImg.transform.DOScale(1.2f, 0.5f).onComplete += () =>
            {
                levelImg.transform.DOScale(1, 0.5f);
            };

        }

        private void FlyStar()
        {

            // Stars fly one at a time. The gate closes here and reopens only after both the flight
            // and the slot fill finish, so queued stars play one after another instead of
            // together.
            if (isFlyStar && flyStarCountDowm.Count > 0)
            {
                isFlyStar = false;

                foreach (var item in flyStarPrefabs)
                {
                    // A free star is inactive and back at its resting position; a star still on
                    // its way back is skipped.
                    if (!item.gameObject.activeSelf && item.anchoredPosition == starPrefabAnchoredPos)
                    {
                        item.gameObject.SetActive(true);
                        item.DOAnchorPos(target.localPosition, 0.5f).onComplete += () =>
                        {

                            item.gameObject.SetActive(false);
                            item.anchoredPosition = starPrefabAnchoredPos;
                            // The fill uses showStarIndex before it is advanced below, so the star
                            // lands in the current slot.
                            expAmounts[showStarIndex].DOFillAmount(1, 0.5f).onComplete += () =>
                            {
                                // StartCoroutine runs QueueUpFxIfFull up to its first yield right
                                // away, so it still sees the slot index before the increment. With
                                // 5 slots, the star that fills slot 4 queues one level-up effect,
                                // and the index then wraps to 0.
                                StartCoroutine(QueueUpFxIfFull());
                                showStarIndex++;
                                if (showStarIndex >= expAmounts.Count)
                                {
                                    showStarIndex = 0;
                                }
                                // The entry is dequeued only here, after the fill, so the count
                                // keeps including the star in flight.
                                flyStarCountDowm.RemoveAt(0);
                                isFlyStar = true;
                                onGetExpAudio.Play();
                            };
                        };
                        break;
                    }
                }
            }

        }

        private IEnumerator QueueUpFxIfFull()
        {
            
            Debug.Log(showStarIndex);
            // This runs before FlyStar advances the index, so it is true exactly when the slot
            // just filled is the last one.
            if (showStarIndex == expAmounts.Count - 1)
            {
                flyUpFXCountDowm.Add(0);
            }
           
            yield return new WaitForSeconds(0.5f);



        }

        private void FlyUpFx()
        {
            // Uses the same one-at-a-time gating and pooling as FlyStar, with the effect pool and
            // its own queue.
            if (isFlyUpFx && flyUpFXCountDowm.Count > 0)
            {
                isFlyUpFx = false;
                foreach (var item in upFXPrefabs)
                {
                    if (!item.gameObject.activeSelf && item.anchoredPosition == upFxPrefabAnchoredPos)
                    {
                        item.gameObject.SetActive(true);
                        // The prefab's local position moves to the target's anchored position;
                        // FinishUpFx then releases the gate and runs the callback.
                        item.DOLocalMove(flyUpFxTarget.anchoredPosition, 0.5f).onComplete += () =>
                        {
                            StartCoroutine(FinishUpFx(item));

                        };
                        break;
                    }
                }
            }
        }

        private IEnumerator FinishUpFx(RectTransform item)
        {
            // Everything before the yield runs as soon as the coroutine starts. The queue pops and
            // the pooled object is parked back at rest before the callback updates the level
            // display.
            flyUpFXCountDowm.RemoveAt(0);
            isFlyUpFx = true;
            item.gameObject.SetActive(false);
            item.anchoredPosition = upFxPrefabAnchoredPos;
            flyUpFxCallback?.Invoke();
            yield return new WaitForSeconds(0.2f);
        }

        private void ShowExp()
        {
            // At game end the popup is hidden every frame, whatever the timer holds.
            if (GameSceneController.instance.CurrentGameState == GameState.End)
            {
                expImg.gameObject.SetActive(false);
                if (expGameNumbers)
                {
                    expGameNumbers.ClearCache();
                }
                return;
            }
            if (showExpTimer > 0)
            {
                showExpTimer -= Time.deltaTime;
            }
            else
            {
                // When the 2-second window lapses, the running total resets. Gains therefore add
                // up only while each arrives within 2 seconds of the previous one; for example,
                // gains of 1 then 2 inside the window show 3.
                expImg.gameObject.SetActive(false);
                exp = 0;
                if (expGameNumbers)
                {
                    expGameNumbers.ClearCache();
                }
            }
        }


        void Update()
        {
            if (!GameSceneController.instance.InitCompleted)
            {
                return;
            }
            FlyStar();

            ShowExp();

            FlyUpFx();
        }

        private void Show(KnockoutBonus knockoutBonus, int bonusExp)
        {
            // Init subscribes every player's bonus, so events from all allies arrive here, and
            // those not from ally 1 are ignored.
            if (knockoutBonus.Ally == 1)
            {
                bonus = knockoutBonus;

                // Each point of gained experience becomes one star, so a gain of 3 queues 3 stars
                // and fills 3 slots.
                for (var i = 0; i < bonusExp; i++)
                {
                    flyStarCountDowm.Add(0);
                }
                // Each gain restarts the 2-second popup window.
                showExpTimer = 2f;
                expImg.gameObject.SetActive(true);

                exp += bonusExp;

                expText.text = exp.ToString();

                // Totals 1 to 4 have dedicated sprites at index total minus one; for example, a
                // total of 3 uses plusImgs[2] and numberImgs[2]. Larger totals pass no sprite to
                // SetValue.
                if (exp < 5 && exp > 0)
                {
                    if (plusImg)
                    {
                        plusImg.sprite = plusImgs[exp - 1].sprite;
                        plusImg.SetNativeSize();
                    }
                    if (expGameNumbers)
                    {
                        expGameNumbers.SetValue(exp, numberImgs[exp - 1].sprite);
                    }

                }
                else
                {
                    if (expGameNumbers)
                    {
                        expGameNumbers.SetValue(exp);
                    }
                }

            }
        }


        private void OnKnockoutBonusLevelUp(int[] seeds, int ally, KnockoutBonus knockoutBonus)
        {
            if (ally == 1)
            {
                bonus = knockoutBonus;
                // While an earlier level-up's images are still up, a new one skips reshowing them
                // but still refreshes the stats below.
                if (!isLevelUp)
                {

                    isLevelUp = true;
                    Sequence sequence = DOTween.Sequence();
                    // One property image is shown per seed, starting at index 0. After 2 seconds
                    // the same count is hidden and the gate reopens.
                    for (var i = 0; i < seeds.Length; i++)
                    {
                        propertyImgs[i].gameObject.SetActive(true);
                    }

                    sequence.AppendInterval(2);

                    sequence.AppendCallback(() =>
                    {
                        for (var i = 0; i < seeds.Length; i++)
                        {
                            propertyImgs[i].gameObject.SetActive(false);
                        }
                        isLevelUp = false;
                    });
                }

                ShowPropertys();

                ShowPropertyDelta();

                UpdateLeftDownInfo();


            }
            // The upgrade particle plays on the levelled player's own object for every ally, not
            // only ally 1.
            var player = PlayerManager.Instance.GetPlayer(ally);

            player.playerObject.playerRoot.upgradeFX.Play();
        }

        private void ShowPropertys()
        {
            var player = PlayerManager.Instance.GetMajor();
            if (player != null)
            {
                // Values come from the major player's character, so they reflect current buffs;
                // this also runs on buff gain and removal.
                int power = player.Character.GetPower(0);
                int velocity = player.Character.GetVelocity();
                int weight = player.Character.GetWeight();

                powerValueTxt.text = power.ToString();
                velocityValueTxt.text = velocity.ToString();
                weightValueTxt.text = weight.ToString();
            }
        }

        private void ShowPropertyDelta()
        {


            // Each stat with a bonus level above 0 gets a "+ N" label with a green plus (Unity
            // rich text) and a 0.5 s pulse to 1.2 scale and back. Stats at 0 are left untouched.
            if (bonus.PowerLevel > 0)
            {
                powerDeltaTxt.gameObject.SetActive(true);

                powerDeltaTxt.text = "<color=green>+</color> " + bonus.PowerLevel.ToString();

                powerRect.DOScale(1.2f, 0.5f).onComplete += () =>
                {

                    powerRect.DOScale(1, 0.5f);
                };
            }

            if (bonus.VelocityLevel > 0)
            {
                velocityDeltaTxt.gameObject.SetActive(true);

                velocityDeltaTxt.text = "<color=green>+</color> " + bonus.VelocityLevel.ToString();
                velocityRect.DOScale(1.2f, 0.5f).onComplete += () =>
                {

                    velocityRect.DOScale(1, 0.5f);
                };
            }

            if (bonus.WeightLevel > 0)
            {
                weightDeltaTxt.gameObject.SetActive(true);
                weightDeltaTxt.text = "<color=green>+</color> " + bonus.WeightLevel.ToString();
                weightRect.DOScale(1.2f, 0.5f).onComplete += () =>
                {

                    weightRect.DOScale(1, 0.5f);
                };
            }


            // 升级了



            if (knockoutView.badgeImgs.Count <= 0)
            {
                return;
            }

            // Level is clamped to badges 0 to 4: level 0 or 1 uses badgeImgs[0], level 3 uses
            // badgeImgs[2], and level 5 or higher uses badgeImgs[4]. A non-empty badge list
            // therefore needs at least 5 entries.
            var level = bonus.Level;

            if (level <= 1)
            {
                levelImg.sprite = knockoutView.badgeImgs[0];
            }
            else if (level >= 5)
            {
                levelImg.sprite = knockoutView.badgeImgs[4];
            }
            else
            {
                levelImg.sprite = knockoutView.badgeImgs[level - 1];
            }

        }

        private void UpdateLeftDownInfo()
        {

            var level = bonus.Level;

            // The panel is only ever shown here, and only for positive levels; hiding is left to
            // OnPlayerDied.
            if (level > 0)
            {
                leftDownInfo.SetActive(true);
            }

            // The label shows (1 − EnergyCostReduce) as a percentage rounded up, so 0.8 gives 20
            // and shows "-20%". A value of 1 or more gives 0 or less, which hides the skill icon
            // and clears the text.
            var energyCostReducePercent = (1 - bonus.EnergyCostReduce) * 100;

            if (energyCostReducePercent > 0)
            {

                leftDonwSkillImg.gameObject.SetActive(true);
                leftDownSkillCDTxt.text = "-" + Mathf.CeilToInt(energyCostReducePercent).ToString() + "%";
            }
            else
            {

                leftDonwSkillImg.gameObject.SetActive(false);
                leftDownSkillCDTxt.text = "";
            }

            leftDownLevelTxt.text = bonus.Level.ToString();

            // Uses the same 1-to-5 clamp as the badge in ShowPropertyDelta, but without the
            // empty-list check.
            if (level <= 1)
            {
                leftDownLevelImg.sprite = knockoutView.badgeImgs[0];
            }
            else if (level >= 5)
            {
                leftDownLevelImg.sprite = knockoutView.badgeImgs[4];
            }
            else
            {
                leftDownLevelImg.sprite = knockoutView.badgeImgs[level - 1];
            }
        }



        /// <summary>
        /// Subscribed to every player's gold event in Init; the gold amount is passed to that
        /// player's bonus as experience.
        /// </summary>
        public void OnGetGold(PlayerData data, int exp)
        {
            var knockoutBonus = data.GetPropertyAttach() as KnockoutBonus;
            if (knockoutBonus != null)
            {
                knockoutBonus.AddExp(exp);
            }

        }

    }
}
