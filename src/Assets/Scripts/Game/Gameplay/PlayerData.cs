/*
 * Holds one player's per-match state: team, name, score, kill streak, skill energy, revive delay
 * and health. AddEnergy adds skill energy. The energy cost is built from PlayerSkill (set by
 * InitBasic), the character's energy-cost reduction, an attached KnockoutBonus and a ratio that
 * can only be lowered until it is reset. Setting CurrentKillCount restarts KillTimer and drives
 * CurrentScore, which turns the streak into points. DeathReviveTimer picks a revive delay from the
 * game mode, team and player count, and GetDiffValue compares the last chosen delay with
 * REVIVE_TOTAL_LIMIT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utils;

[Serializable]
public class PlayerData
{
    public int ally;
    public string nickName;
    public int totalScore;
    public float marathonCostTimer;
    public ObjectProperty Character;
    public PlayerObject playerObject;

    int currentScore;
    const int KILL_UPPER_LIMIT = 9;
    int currentKillCount;

    public float KillTimer { get; set; }
    /// <summary>
    /// Value KillTimer is set to whenever the kill count is set to a count below the limit.
    /// </summary>
    float killTimerDelta = 3;

    /// <summary>
    /// A KnockoutBonus is given this player's PlayerSkill before it is attached to the character.
    /// </summary>
    public void SetPropertyAttach(PropertyAttach propertyAttach) {

        KnockoutBonus knockout = propertyAttach as KnockoutBonus;
        if (knockout!=null) {
            knockout.PlayerSkill = PlayerSkill;
        }
        Character.SetAttach(propertyAttach);
    }

    public PropertyAttach GetPropertyAttach() {
        return Character.GetAttach();
    }

    int _currentSkillEnergy;
    //技能消耗倍率
    float _skillEnergyCostRadio = 1f;
    /// <summary>
    /// Cost is EnergyCost times the ratio, times one minus the character reduction, times the bonus
    /// factor, truncated to int and never below 3.
    /// </summary>
    public int GetSkillEnergyCost()
    {
        float power = 1f;
        KnockoutBonus knockout = GetPropertyAttach() as KnockoutBonus;
        if (knockout != null)
        {
            power = knockout.EnergyCostReduce;
        }
        if (PlayerSkill==null) {
            Debug.Log("love is the drug");
        }

        if (Character==null)
        {
            Debug.Log("death is coming");
        }

        // Example: EnergyCost 10, ratio 1, reduction 0.2, bonus 1 gives (int)8.0 = 8; EnergyCost 4
        // with ratio 0.5 gives 2, which is raised to 3.
        int result = (int)(PlayerSkill.EnergyCost 
            * _skillEnergyCostRadio
            *(1f-Character.GetEnergyCostReduction())*power);
        if (result<=3)
        {
            return 3;
        }
        return result;
    }

    /// <summary>
    /// Same formula and floor of 3 as GetSkillEnergyCost, but based on EnergyCostAI.
    /// </summary>
    public int GetSkillEnergyCostAI()
    {
        float power = 1f;
        KnockoutBonus knockout = GetPropertyAttach() as KnockoutBonus;
        if (knockout != null)
        {
            power = knockout.EnergyCostReduce;
        }
        int result= (int)(PlayerSkill.EnergyCostAI* _skillEnergyCostRadio * (1f - Character.GetEnergyCostReduction()) * power);
        if (result <= 3)
        {
            return 3;
        }
        return result;
    }

    /// <summary>
    /// Only lowers the ratio. Calling it with 0.8 and then with 0.9 keeps 0.8 until
    /// ResetSkillEnergyCostRadio restores 1.
    /// </summary>
    public void SetSkillEnergyCostRadio(float radio) {
        if (_skillEnergyCostRadio>radio)
        {
            _skillEnergyCostRadio = radio;
        }
    }

    public void ResetSkillEnergyCostRadio()
    {
        _skillEnergyCostRadio = 1f;
    }

    public Action<int> OnEnergyGain;
    public Player.PlayerSkill PlayerSkill;

    /// <summary>
    /// No upper bound is applied. Listeners receive the amount just added, not the new total.
    /// </summary>
    public void AddEnergy(int energy) {
        _currentSkillEnergy += energy;
        OnEnergyGain?.Invoke(energy);
    }
    public int GetCurrentEnergy()
    {
        return _currentSkillEnergy;
    }
    public void ResetCurrentEnergy() {
        _currentSkillEnergy = 0;
    }

    /// <summary>
    /// Stores a Clone of the first skill whose ID equals roleId, or null when none matches.
    /// </summary>
    public void InitBasic(int roleId) {
        PlayerSkill = Player.PlayerSkill.PlayerSkills.FirstOrDefault(s => s.ID == roleId)?.Clone();
    }

    public Action<bool> OnPlayerDead;

    public List<int> currentEquipmentIds = new List<int>();
    public Action onGetBuff;
    public Action onRemoveBuff;
    public Action<PlayerData,int> onGetGold;

    /// <summary>
    /// Every third kill in the streak (3, 6, 9) scores 2 and the other kills score 1. For a count
    /// of 0 or above 9, the last computed value is returned unchanged.
    /// </summary>
    public int CurrentScore {
        get {
            switch (currentKillCount)
            {
                case 1:
                    currentScore = 1;
                    break;
                case 2:
                    currentScore = 1;
                    break;
                case 3:
                    currentScore = 2;
                    break;
                case 4:
                    currentScore = 1;
                    break;
                case 5:
                    currentScore = 1;
                    break;
                case 6:
                    currentScore = 2;
                    break;
                case 7:
                    currentScore = 1;
                    break;
                case 8:
                    currentScore = 1;
                    break;
                case 9:
                    currentScore = 2;
                    break;
                default:
                    break;
            }
            return currentScore;
        }
    }
    public int CurrentKillCount
    {
        get
        {
            return currentKillCount;
        }
        // When the stored count has already reached 9, any assignment resets the streak to 0.
        // Otherwise the value is stored and KillTimer restarts. Assigning 0 always clears both.
        set
        {
            if (currentKillCount >= KILL_UPPER_LIMIT)
            {
                currentKillCount = 0;
                KillTimer = 0;
            }
            else
            {
                currentKillCount = value;
                KillTimer = killTimerDelta;
            }
            if (value == 0)
            {
                currentKillCount = 0;
                KillTimer = 0;
            }

        }
    }

    /// <summary>
    /// Field initializers run before this body, so reviveTimerDict is already filled here. Modes
    /// missing from it keep the default of 3.
    /// </summary>
    public PlayerData() {
        if (GameController.instance != null && reviveTimerDict.TryGetValue(GameController.instance.GameMode, out int value))
        {
            reviveTimer = value;
        }
    }

    public const int REVIVE_TOTAL_LIMIT = 7;
    public const int REVIVE_TOTAL = 5;
    public const int FIGHT_STAGE_REVIVE_TIMER = 2;

    private int reviveTimer = 3;
    /// <summary>
    /// In Knockout, when ally is not 1, the delay depends on player count: 11 or more gives 10, 6
    /// to 10 gives 6, fewer gives 3. In Tutorial, when ally is not 1, the delay is 1. The getter
    /// writes its choice back into reviveTimer.
    /// </summary>
    public int DeathReviveTimer
    {
        get
        {
            if (GameController.instance.GameMode == GameMode.Knockout)
            {
                if (ally != 1)
                {
                    int playerCount = Singleton<PlayerManager>.Instance.GetPlayers().Count;
                    if (playerCount > 10)
                    {
                        reviveTimer = 10;
                    }
                    else if (playerCount >= 6 && playerCount <= 10) //6-10
                    {
                        reviveTimer = 6;
                    }
                    else //2-5
                    {
                        reviveTimer = 3;
                    }
                }
            }
            else
            {
                if (GameController.instance.GameMode == GameMode.Tutorial)
                {
                    if (ally !=1)
                    {
                        reviveTimer = 1;
                    }
                }
            }

            return reviveTimer;
        }
        set
        {
            reviveTimer = value;
        }
    }

    readonly Dictionary<GameMode, int> reviveTimerDict = new Dictionary<GameMode, int> 
    { { GameMode.PointRace, 3 }, { GameMode.Knockout, 4 }, { GameMode.Tutorial, 4 }};

    /// <summary>
    /// Uses the value last stored by DeathReviveTimer. With 8 Knockout players, 7 - 6 = 1.
    /// </summary>
    public int GetDiffValue()
    {
        return REVIVE_TOTAL_LIMIT - reviveTimer;
    }


    public const int TOTAL_HP = 3;
    int helthPoint=TOTAL_HP;
    /// <summary>
    /// Negative assignments are stored as 0. No upper clamp is applied.
    /// </summary>
    public int HelthPoint {
        get {
            return helthPoint;
        }
        set {
            helthPoint = value;
            if (helthPoint<=0)
            {
                helthPoint = 0;
            }
        }
    }
    public Action<PlayerData, int> onGetHP;
}
