/*
 * Binds a skill button to one player's energy and skill. Each frame it compares current energy
 * with the skill's energy cost, fills a progress bar, switches between idle and anger icons, and
 * shows energy and cost through Numbers displays. Becoming ready starts a glint sequence on the
 * background layers, and dropping out of ready or clicking resets them. A ready click empties the
 * player's energy and plays the skill through the scene controller when one exists, otherwise
 * directly on the player object.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace View
{
    public class SkillButton : MonoBehaviour
    {
        public Button self;
        public Image back1;
        public Image back2;
        public Image back3;
        public Image back4;
        public Image progressBar;
        public List<Image> idleIcons;
        public List<Image> angerIcons;
        public Image energyGainBanner;
        public Numbers n1;
        public Numbers n2;
        public Numbers n3;
        public PlayerObject CurrentPlayer;

        private PlayerData _currentPlayer;
        private Player.PlayerSkill _currentSkill;
        private int _index;
        private bool _ready;

        private Vector3 _position;
        private Sequence _sequence;
        private Tween _glint;

        private void Start()
        {
            // The banner's starting position is saved before Init runs.
            var localPosition = energyGainBanner.transform.localPosition;
            _position = new Vector3(localPosition.x, localPosition.y, localPosition.z);
            Init();
        }

        private void Init()
        {
            // An assigned PlayerObject takes priority over the major player. If neither has data
            // yet, Init reruns from PlayerManager's init event.
            _currentPlayer = CurrentPlayer ? CurrentPlayer.GetPlayerData() : PlayerManager.Instance.GetMajor();
            if (_currentPlayer == null)
            {
                PlayerManager.Instance.OnPlayerInit += Init;
                return;
            }
            _currentSkill = _currentPlayer.PlayerSkill;
            if (_currentSkill != null)
            {
                // Skill IDs are offset by 1001, so ID 1003 selects icon index 2; the idle and
                // anger lists must share that order and length.
                _index = _currentSkill.ID - 1001;
            }
            _currentPlayer.OnEnergyGain += EnergyGain;
            _currentPlayer.OnPlayerDead += PlayerChange;
            if (GameSceneController.instance)
            {
                GameSceneController.instance.OnGameStateChange += GameStateChange;
            }

            for (int i = 0; i < idleIcons.Count; i++)
            {
                idleIcons[i].gameObject.SetActive(i == _index);
                angerIcons[i].gameObject.SetActive(i == _index);
            }
            self.onClick.AddListener(OnClick);
            energyGainBanner.gameObject.SetActive(false);
            back1.gameObject.SetActive(true);
            back2.gameObject.SetActive(false);
            back3.gameObject.SetActive(false);
            back4.gameObject.SetActive(false);
        }

        private void Update()
        {
            if (_currentSkill == null)
            {
                return;
            }

            // Readiness is edge-detected against the previous frame: becoming ready starts Glint
            // once, and dropping below the cost resets the layers.
            var lastReady = _ready;
            _ready = _currentPlayer.GetCurrentEnergy() >= _currentPlayer.GetSkillEnergyCost();

            if (!lastReady && _ready)
            {
                Glint();
            }
            if (lastReady && !_ready)
            {
                Reset();
            }

            // Multiplying by 1f avoids integer division, so 30 energy for a 60 cost fills 0.5.
            progressBar.fillAmount = _ready ? 1 : _currentPlayer.GetCurrentEnergy() * 1f / _currentPlayer.GetSkillEnergyCost();

            idleIcons[_index].gameObject.SetActive(!_ready);
            angerIcons[_index].gameObject.SetActive(_ready);

            self.targetGraphic = _ready ? angerIcons[_index] : idleIcons[_index];

            if (_ready)
            {
                // Turns back4 one degree about z each frame while ready, so its spin speed depends
                // on the frame rate.
                back4.transform.Rotate(Vector3.forward * -1);
            }

            // The shown energy is capped at the cost, so 80 energy for a 60 cost shows 60 over 60.
            n2.Show(_currentPlayer.GetCurrentEnergy() >= _currentPlayer.GetSkillEnergyCost()
                ? _currentPlayer.GetSkillEnergyCost()
                : _currentPlayer.GetCurrentEnergy());
            n3.Show(_currentPlayer.GetSkillEnergyCost());
        }

        private void EnergyGain(int energy)
        {
            if (energy == 0)
            {
                return;
            }
            var oldEnergy = _currentPlayer.GetCurrentEnergy();
            var cost = _currentPlayer.GetSkillEnergyCost();
        }

        private void PlayerChange(bool dead)
        {
            // After the game ends, death events no longer toggle the button, so it stays hidden by
            // GameStateChange.
            if (GameSceneController.instance && GameSceneController.instance.CurrentGameState == GameState.End)
            {
                return;
            }
            // The button hides while the player is dead and reappears when the event reports it
            // alive.
            gameObject.SetActive(!dead);
        }

        private void GameStateChange(GameState gameState)
        {
            if (gameState == GameState.End)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// back4 fades in from transparent over 0.3 s and then gives way to back2 and back3.
        /// back3's alpha then loops to 0 and back every 0.35 s until Reset kills the tween.
        /// </summary>
        private void Glint()
        {
            back4.gameObject.SetActive(true);
            var origin = back4.color;
            back4.color = new Color(origin.r, origin.g, origin.b, 0);

            _sequence = DOTween.Sequence();
            _sequence.Append(back4.DOColor(origin, 0.3f));
            _sequence.AppendCallback(() =>
            {
                back4.gameObject.SetActive(false);
                back2.gameObject.SetActive(true);
                back3.gameObject.SetActive(true);
            });
            var currentColor = back3.color;
            var color = new Color(currentColor.r, currentColor.g, currentColor.b, 0);
            _sequence.AppendCallback(() =>
            {
                _glint = back3.DOColor(color, 0.35f).SetLoops(-1, LoopType.Yoyo);
            });
        }

        /// <summary>
        /// Killing the loop can leave back3 partly transparent, so its alpha is restored to 1; the
        /// next Glint reads that color as its starting point.
        /// </summary>
        private void Reset()
        {
            _sequence?.Kill();
            _glint?.Kill();
            back1.gameObject.SetActive(true);
            back2.gameObject.SetActive(false);
            back3.gameObject.SetActive(false);
            back4.gameObject.SetActive(false);
            var originColor = back3.color;
            back3.color = new Color(originColor.r, originColor.g, originColor.b, 1);
        }

        private void OnClick()
        {
            if (!_ready)
            {
                return;
            }

            // Reset runs before the energy is cleared, so the glint stops at once.
            Reset();

            _currentPlayer.ResetCurrentEnergy();
            if (GameSceneController.instance)
            {
                GameSceneController.instance.PlaySkill(_currentSkill.ID);
            }
            else
            {
                _currentPlayer.playerObject.PlaySkill(_currentSkill.ID);
            }
        }

        private void HideEnergyGainBanner()
        {
            energyGainBanner.gameObject.SetActive(false);
        }
    }
}
