/*
 * Drives the physics root of one player character: it reacts to trigger contacts, shoves other
 * players, takes hits from thrown objects, and handles death and revival for each game mode. Unity
 * callbacks feed it: OnTriggerEnter and OnTriggerStay pick up items and start player-versus-player
 * collisions, and those collisions run through OnSceneObjectCollision into AddForce. Death-layer
 * contact leads to HandleDied, which scores the kill for whoever is in attackerFaction and then
 * destroys, revives or retires the player. Update ticks the buff timer, the marathon clock and the
 * attacker timeout every frame. Paralysis freezes the attacker bookkeeping, so hits taken while
 * paralyzed credit no one new.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
public class PlayerAPRRoot : SceneObject
{
    [HideInSubClass]
    public PlayerObject playerObject;

    public System.Action <int> PowerLevelCalculated;
    public System.Action<float> HitForceCalculated;
    /// <summary>
    /// Raised from the attacker setter each time a non-null attacker is accepted, which happens
    /// only while the player is not paralyzed.
    /// </summary>
    public event System.Action<SceneObject> OnAttacked;
    private bool isGetRank;
    protected SceneObject _attacker;
    protected MapObject _throwable;
    [HideInSubClass]
    public ParticleSystem hitEffect;
    /// <summary>
    /// The map object currently held; while it or weapon is set, the trigger handlers pick up
    /// nothing else.
    /// </summary>
    public virtual MapObject throwable
    {
        get => _throwable;
        set
        {
            _throwable = value;
        }
    }

    /// <summary>
    /// A null value always clears the attacker. A non-null value is stored only while
    /// paralyzedDuration is not positive, and it also restarts the 4-second timeout that Update
    /// uses to forget the attacker.
    /// </summary>
    public override SceneObject attacker
    {
        get => _attacker;
        set
        {
           
            if (value == null)
            {
                _attacker = null;
            }
            if (paralyzedDuration <= 0 && value != null)
            {
                _attacker = value;
                lastAttackedTime = Time.time;
                if (OnAttacked != null)
                {
                    OnAttacked.Invoke(value);
                }
            }
        }
    }
    /// <summary>
    /// Assignments are dropped while paralyzed, so a player who is paralyzed keeps the faction that
    /// last hit them before the paralysis.
    /// </summary>
    public override int attackerFaction
    {
        get => _attackerFaction;
        set
        {
            if (paralyzedDuration <= 0)
            {
                _attackerFaction = value;
            }
        }
    }

    /// <summary>
    /// Time of the last accepted non-null attacker; Update clears attacker and faction once more
    /// than 4 seconds have passed since it.
    /// </summary>
    private float lastAttackedTime;
    /// <summary>
    /// Keyed by the hitter's UUID, valued with the hit's duration. An entry blocks picking up that
    /// object or weapon, and a positive value blocks repeat hits from it until CheckAirBorne
    /// removes the entry.
    /// </summary>
    protected Dictionary<float, float> hitStates = new Dictionary<float, float>();
    private bool isGetBuff;
    protected bool paralyzed;
    protected float paralyzedDuration;
    /// <summary>
    /// Remaining buff time, counted down in OnGetBuff; originEffectiveTimer keeps the base duration
    /// without the character bonus.
    /// </summary>
    private float effectiveTimer;
    private float originEffectiveTimer;
    public virtual Material OriginMat { get; set; }
    /// <summary>
    /// Last position where the body was grounded, refreshed in Update; Marathon deaths revive near
    /// it.
    /// </summary>
    private Vector3 marathonRevivalPoint;
    private Vector3 offset;
    /// <summary>
    /// Set once the marathon goal is reached, which stops MarathonTimer and blocks a second count
    /// of the goal.
    /// </summary>
    private bool isArriveMarathonTarget;
    private bool isShowFeedbackKO;
    [HideInSubClass]
    public bool gotHit;
    [HideInSubClass]
    public MeleeWeapon weapon;
    [HideInSubClass]
    public bool isPickableHit;
    [HideInSubClass]
    public ParticleSystem eatBuffFX;
    [HideInSubClass]
    public ParticleSystem eatBuffHealFX;
    [HideInSubClass]
    public Transform head;
    [HideInSubClass]
    public Material getPowerBuffMat;
    [HideInSubClass]
    public Material getSpeedBuffMat;
    [HideInSubClass]
    public Material releaseSkillMat;
    [HideInSubClass]
    public Material getSkillBuffMat;
    [HideInSubClass]
    public SpriteRenderer stunImg;
    /// <summary>
    /// When the target is favorable and this player is not, AddForce plays the hit sound but
    /// applies no push.
    /// </summary>
    public virtual bool IsFavorable { get; set; }
    public ParticleSystem upgradeFX;


    /// <summary>
    /// Without player data the setup stops before base.Start, leaving ally and OriginMat unset.
    /// </summary>
    protected override void Start()
    {
        if (playerObject.GetPlayerData() == null || playerObject.GetData() == null)
        {
            return;
        }
        base.Start();
        ally = playerObject.ally;
        // Saved so that OnGetBuff can put the first renderer's material back after a buff tints
        // the body.
        OriginMat = playerObject.meshRenderers[0].material;
    }

    /// <summary>
    /// Called every frame from Update, so the stun sprite stays 7 units above the root wherever the
    /// body moves.
    /// </summary>
    public virtual void ResetStunFXTransform()
    {
        stunImg.transform.position = new Vector3(transform.position.x, transform.position.y + 7f, transform.position.z);
    }
    /// <summary>
    /// Repeats the pickup logic of OnTriggerEnter each physics step, so an item entered while the
    /// player could not pick up is taken as soon as the player can.
    /// </summary>
    protected override void OnTriggerStay(Collider other)
    {
        base.OnTriggerStay(other);
        // Only one held item at a time: either a thrown map object or a melee weapon.
        if (throwable == null && weapon == null && other.gameObject.tag == "item")
        {
            MapObject obj;
            if (other.gameObject.TryGetComponent<MapObject>(out obj) && !obj.HasOwner())
            {
                if (!hitStates.ContainsKey(obj.GetUUID()) && playerObject.CanDoPickingUp() && playerObject.canAttack)
                {
                    // Assigned before Pickup runs so that the next trigger call sees a held item
                    // and takes nothing more.
                    throwable = obj;
                    playerObject.TryPickingUp(null);
                    throwable.Pickup(playerObject, 0.5f);
                    throwable.ally = ally;
                }
            }
            else
            {
                MeleeWeapon meleeWeapon;
                if (other.gameObject.TryGetComponent<MeleeWeapon>(out meleeWeapon))
                {
                    if(!meleeWeapon.hasOwner() && playerObject.canAttack && !hitStates.ContainsKey(meleeWeapon.GetUUID()) && playerObject.CanDoPickingUp())
                    {
                        weapon = meleeWeapon;
                        playerObject.TryPickingUp(weapon);
                        weapon.faction = ally;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Layer checks run in sequence, so one contact can stop a skill, kill or KO the player, grab
    /// an item, start a player collision and re-enable navigation in one call.
    /// </summary>
    protected override void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == GameLayer.GetLayer(LayerType.Obstacle))
        {
            playerObject.StopSkill();
        }
        // Death takes precedence; KO feedback is shown only for a contact that is not a death
        // trigger.
        if (other.gameObject.layer == GameLayer.GetLayer(LayerType.DeathTrigger))
        {
            HandleDied();
        }
        else if(other.gameObject.layer == GameLayer.GetLayer(LayerType.KOTrigger))
        {
            FeedbackKO();
        }
        if (throwable == null && weapon == null && other.gameObject.tag == "item")
        {
            MapObject obj;
            if (other.gameObject.TryGetComponent<MapObject>(out obj) && !obj.HasOwner())
            {
                if (!hitStates.ContainsKey(obj.GetUUID()) && playerObject.CanDoPickingUp() && playerObject.canAttack)
                {
                    throwable = obj;
                    playerObject.TryPickingUp(null);
                    throwable.Pickup(playerObject, 0.5f);
                    throwable.ally = ally;
                }
            }
            else
            {
                MeleeWeapon meleeWeapon;
                if (other.gameObject.TryGetComponent<MeleeWeapon>(out meleeWeapon))
                {
                    if (!meleeWeapon.hasOwner() && !hitStates.ContainsKey(meleeWeapon.GetUUID()) && playerObject.CanDoPickingUp() && playerObject.canAttack)
                    {
                        weapon = meleeWeapon;
                        playerObject.TryPickingUp(weapon);
                        weapon.faction = ally;
                    }
                }
            }
        }
        // Paralyzed players start no collision. The other player becomes this one's attacker, and
        // when this player can attack it also marks itself as the other's attacker and shoves it.
        if (paralyzedDuration <= 0 && (other.gameObject.layer == GameLayer.GetLayer(LayerType.SceneObject) || other.gameObject.layer == GameLayer.GetLayer(LayerType.MajorPlayer)))
        {
            SceneObject obj = other.gameObject.GetComponent<SceneObject>();
            if (obj && obj is PlayerAPRRoot)
            {
                PlayerAPRRoot player = obj as PlayerAPRRoot;
                attacker = obj;
                if (playerObject.canAttack && player != null)
                {
                     // The nav agent is switched off so the physics push can move the body;
                     // OnTriggerExit or a ground contact turns it back on.
                     player.playerObject.GetAgent().enabled = false;
                    player.attacker = this;
                    player.attackerFaction = ally;
                    OnSceneObjectCollision(this, new SceneObjectArgs(player)); 
                }
            }
        }
        // The goal area counts once per player; a contact by ally 1 also opens the marathon tip,
        // whose callback ends the game.
        if (other.GetComponent<MarathonTargetArea>() && !isArriveMarathonTarget)
        {
            isArriveMarathonTarget = true;
            Debug.LogError(Utils.Singleton<PlayerManager>.Instance.GetPlayer(ally).nickName + "到达目标区域");
            GameController.instance.CurrentMap.ReachingCount++;
            if (ally == 1)
            {
                TipView.instance.OpenInMarathonMode(true, () =>
                {
                    Debug.Log("end");
                    GameSceneController.instance.SetGameState(GameState.End);
                }, null, true);       
            }
        }
        if (other.gameObject.layer == GameLayer.GetLayer(LayerType.Ground)  && playerObject.canAttack)
        {
            playerObject.GetAgent().enabled = true;
        }
    }

    /// <summary>
    /// Undoes the agent disable from OnTriggerEnter once the two players separate, but only for a
    /// player that can attack.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == GameLayer.GetLayer(LayerType.SceneObject) || other.gameObject.layer == GameLayer.GetLayer(LayerType.MajorPlayer))
        {
            SceneObject obj = other.gameObject.GetComponent<SceneObject>();
            if (obj && obj is PlayerAPRRoot)
            {
                PlayerAPRRoot player = obj as PlayerAPRRoot;
                if (player.playerObject.canAttack)
                {
                    player.playerObject.GetAgent().enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// The reference is cleared after launching so the trigger handlers can pick up a new item.
    /// </summary>
    public virtual void LaunchPickedObject(Vector3 launchPosition, Transform target)
    {
        if (throwable != null)
        {
            throwable.Launch(launchPosition, target);
            throwable = null;
        }
    }

    public virtual void LaunchPickedObject(Vector3 launchPosition, Vector3 direction)
    {
        if (throwable != null)
        {
            throwable.Launch(launchPosition, direction);
            throwable = null;
        }
    }

    public virtual void PlayHitEffect()
    {
        hitEffect.Play();
    }

    /// <summary>
    /// Returns early unless the other object is a player and its Punch call accepts this attacker.
    /// The push is horizontal: with positions (0,0,0) to (3,2,4) the direction becomes (0.6,0,0.8),
    /// and a power of 20 gives an impulse of (12,0,16).
    /// </summary>
    public override void AddForce(SceneObject sender, SceneObject collisionObject)
    {
        PlayerAPRRoot player = collisionObject as PlayerAPRRoot;
        if (player == null)
        {
            return;
        }
        if (!player.playerObject.Punch(playerObject))
        {
            return;
        }
        Vector3 direct = collisionObject.transform.position - sender.transform.position;
        direct.y = 0;
        direct.Normalize();
        int hitSfxArrayLength = playerObject.hitSfx.Length;
        int randomIndex = UnityEngine.Random.Range(0, hitSfxArrayLength);
        // The random hit sound plays only for the major player, and it plays even when the
        // favorable check below cancels the push.
        if (playerObject.IsMajor())
        {
            playerObject.hitSfx[randomIndex].Play();
        }
        if (player.IsFavorable && !IsFavorable)
        {
            return;
        }

        // Power comes from this character's stats weighed against the target character's weight.
        int power = playerObject.GetPlayerData().Character.GetActualPower(player.playerObject.GetPlayerData().Character.GetWeight());
        PowerLevelCalculated?.Invoke(power);
        // Zeroing the target's velocity first makes the impulse replace any motion it already had.
        if (playerObject.APRController.InHitRecover())
        {
            player.playerObject.playerRoot.rb.velocity = Vector3.zero;
        }
        player.playerObject.playerRoot.rb.AddForce(direct * power, ForceMode.Impulse);
        player.PlayHitEffect();
        // Credits this player for a later death of the target; the setter ignores it while the
        // target is paralyzed.
        player.playerObject.playerRoot.attackerFaction = ally;
        player.playerObject.APRController.Hit();
    }

    /// <summary>
    /// Picks a pooled death sound by the character's ID when GetProbability accepts the given
    /// weight.
    /// </summary>
    private void PlayDeathAudio(int weight)
    {
        bool isTriggered = GameUtility.GetProbability(weight);
        if (isTriggered)
        {
            string deathAudio = "CharacterDeathAudio/" + playerObject.GetData().ID.ToString();
            CharacterDeathAuidoObject deathAuido = SceneObjectPool<CharacterDeathAuidoObjectPool, CharacterDeathAuidoObject>.Instance.Get(deathAudio, playerObject.GetData().ID);
        }
    }

    /// <summary>
    /// Runs once per body: isDied blocks repeat death triggers. Buffs are removed before the death
    /// event, and the killer is looked up from attackerFaction, which Update clears after 4 seconds
    /// without a hit.
    /// </summary>
    private void HandleDied()
    {
        if (playerObject.GetPlayerData() == null)
        {
            return;
        }
        if (isDied)
        {
            return;
        }
        RemoveBuff();
        isDied = true;
        playerObject.GetPlayerData().OnPlayerDead?.Invoke(isDied);
        PlayerData killer = Utils.Singleton<PlayerManager>.Instance.GetPlayer(attackerFaction);
        if (killer != null)
        {
            killer.AddEnergy(killer.playerObject.GetPlayerData().Character.GetKillEnergyGain());
        }
        // Weight 100 for a kill by the major player, 30 otherwise.
        if (killer != null && killer.playerObject.IsMajor())
        {
            PlayDeathAudio(100);
        }
        else
        {
            PlayDeathAudio(30);
        }
        
        switch (GameController.instance.GameMode)
        {
            // The player leaves the roster for good; the game ends when ally 1 dies or one player
            // or none is left.
            case GameMode.Normal:
                Utils.Singleton<PlayerManager>.Instance.RemovePlayer(playerObject.ally);
                if (playerObject.ally == 1)
                {
                    GameSceneController.instance.SetGameState(GameState.End);
                }
                if (Utils.Singleton<PlayerManager>.Instance.GetPlayers().Count <= 1)
                {
                    GameSceneController.instance.SetGameState(GameState.End);
                }
                Destroy(gameObject);
                Destroy(playerObject.gameObject);
                break;
            case GameMode.PointRace:
                // Rank is read before any scores change, so the multiplier uses the victim's
                // standing at death.
                int playerRank = Utils.Singleton<PlayerManager>.Instance.GetPlayerRank(playerObject.GetPlayerData());
                if (attackerFaction != 0 && attackerFaction != ally)
                {
                    PlayerData attackData = Utils.Singleton<PlayerManager>.Instance.GetPlayer(attackerFaction);
                    if (attackData != null)
                    {
                        attackData.CurrentKillCount++;
                        int scoreMultiple = 1;
                        // Top three victims pay more: rank 0 gives 9, rank 1 gives 5, rank 2 gives
                        // 3, others 1. In the Fight phase a killer with CurrentScore 10 who kills
                        // rank 1 gains 50; outside it the gain is always 10.
                        if(playerRank == 0)
                        {
                            scoreMultiple = 9;
                        }
                        if (playerRank == 1)
                        {
                            scoreMultiple = 5;
                        }
                        if (playerRank == 2)
                        {
                            scoreMultiple = 3;
                        }
                        if (PointRaceScene.instance.pointRaceScenePhase != PointRaceScenePhase.Fight)
                        {
                            attackData.totalScore += attackData.CurrentScore;
                        }
                        else
                        {
                            if(attackData.ally == 1 && playerRank <= 2)
                            {
                                // Three rainbow effects are spawned at the killer's position when
                                // ally 1 kills one of the top three.
                                GameObject fx = SceneObjectPool<FXObjectPool, FXObject>.Instance.Get("RainbowSmall", FXObject.FXType.Rainbow).gameObject;
                                Vector3 position = attackData.playerObject.playerRoot.transform.position;
                                fx.transform.localPosition = position;
                                SceneObjectPool<FXObjectPool, FXObject>.Instance.Get("RainbowSmall", FXObject.FXType.Rainbow).gameObject.transform.localPosition = position;
                                SceneObjectPool<FXObjectPool, FXObject>.Instance.Get("RainbowSmall", FXObject.FXType.Rainbow).gameObject.transform.localPosition = position;
                                GameController.instance.audioManager.Play("KillLeader", 1);
                            }
                            attackData.totalScore += attackData.CurrentScore * scoreMultiple;
                        }
                        if (attackData.ally == 1)
                        {
                            KillFeedbackView.instance.Show(attackData.CurrentKillCount - 1, 3 - playerRank, Utils.Singleton<PlayerManager>.Instance.GetPlayerRank(playerObject.GetPlayerData()));
                            attackData.playerObject.onKillAudio.Play();
                        }
                        RealTimeRankingView.instance.UpdateRanking();
                    }
                    // Cleared so the same kill is not credited again.
                    attackerFaction = 0;
                }
                if (PointRaceScene.instance.pointRaceScenePhase == PointRaceScenePhase.Fight)
                {
                    Debug.Log(playerRank);
                    // In the Fight phase a top-three victim's revive delay is reset to the
                    // fight-stage value.
                    if(playerRank <= 2)
                    {
                        playerObject.GetPlayerData().DeathReviveTimer = PlayerData.FIGHT_STAGE_REVIVE_TIMER;
                    }
                }
                StartCoroutine(PointRaceRevivePlayer(playerObject.GetPlayerData().DeathReviveTimer));
                if (playerObject.IsMajor())
                {
                    StartCoroutine(ReviveCountDown());
                    GameCamera.instance.isLookAtPlayer = false;
                    GameCamera.instance.WhenPlayerDied();
                }
                break;
            case GameMode.ArenaCompetition:
                // Each kill of another faction adds one point; the player is revived right away.
                if (attackerFaction != 0 && attackerFaction != ally)
                {
                    PlayerData attackData = Utils.Singleton<PlayerManager>.Instance.GetPlayer(attackerFaction);
                    if (attackData != null)
                    {
                        attackData.totalScore++;
                    }
                    attackerFaction = 0;
                }
                GameSceneController.instance.RevivePlayer(playerObject.ally);
                Destroy(gameObject);
                Destroy(playerObject.gameObject);
                RealTimeRankingView.instance.UpdateRanking();
                break;
            // Destroy takes effect at the end of the frame, so the revival below still runs. The
            // revival point moves 5 units toward the origin on x and z and rises 10: (12,3,-8)
            // becomes (7,13,-3).
            case GameMode.Marathon:
                Destroy(gameObject);
                Destroy(playerObject.gameObject);
                float dirX = marathonRevivalPoint.x;
                float dirZ = marathonRevivalPoint.z;
                if (dirZ > 0)
                {
                    dirZ -= 5;
                }
                else
                {
                    dirZ += 5;
                }
                if (dirX > 0)
                {
                    dirX -= 5;
                }
                else
                {
                    dirX += 5;
                }
                marathonRevivalPoint = new Vector3(dirX, marathonRevivalPoint.y + 10f, dirZ);
                GameSceneController.instance.RevivePlayer(playerObject.ally, marathonRevivalPoint);
                break;
            case GameMode.Knockout:
            case GameMode.Tutorial:
                // Kills by another faction add one experience to the killer's KnockoutBonus, if it
                // has one.
                if (attackerFaction != 0 && attackerFaction != ally)
                {
                    PlayerData attackData = Utils.Singleton<PlayerManager>.Instance.GetPlayer(attackerFaction);
                    KnockoutBonus bonus = attackData?.GetPropertyAttach() as KnockoutBonus;
                    if(bonus != null)
                    {
                        bonus.AddExp(1);
                    }
                    if (attackData != null && attackData.ally == 1)
                    {
                        attackData.playerObject.onKillAudio.Play();
                    }
                }
                PlayerData player = Utils.Singleton<PlayerManager>.Instance.GetPlayer(ally);
                // Each death costs one life; at zero the player is destroyed, and otherwise
                // revives after DeathReviveTimer.
                player.HelthPoint--;
                GameSceneController.instance.onPlayerDied?.Invoke(ally, attackerFaction);
                if (player.HelthPoint <= 0)
                {
                    if (player.ally == 1)
                    {
                        GameCamera.instance.WhenPlayerDied();
                        // Ally 1 out of lives watches the rest while others remain, otherwise the
                        // game ends.
                        if (Utils.Singleton<PlayerManager>.Instance.GetPlayers().Count> 1)
                        {
                            GameSceneController.instance.SetGameState(GameState.Spectators);
                        }
                        else
                        {
                            GameSceneController.instance.SetGameState(GameState.End);
                        }
                    }
                    if (player.ally != 1)
                    {
                        if (Utils.Singleton<PlayerManager>.Instance.GetPlayers().Count <= 1)
                        {
                            GameCamera.instance.WhenPlayerDied();
                            GameSceneController.instance.SetGameState(GameState.End);
                        }
                    }
                    Destroy(gameObject);
                    Destroy(playerObject.gameObject);
                }
                else
                {
                    StartCoroutine(KnockoutRevivePlayer(playerObject.GetPlayerData().DeathReviveTimer, GameController.instance.GameMode));
                    if (player.ally == 1)
                    {
                        StartCoroutine(ReviveCountDown());
                        GameCamera.instance.isLookAtPlayer = false;
                        GameCamera.instance.WhenPlayerDied();
                    }
                    // During the revive wait the body and its equipment move to the camera-mask
                    // layer.
                    foreach (Equipment item in playerObject.Equipments)
                    {
                        if (item)
                        {
                            item.SetLayer(GameLayer.GetLayer(LayerType.CameraMask));
                        }
                    }
                    playerObject.SetLayer(GameLayer.GetLayer(LayerType.CameraMask));
               }
                break;
        }
        if (playerObject.IsMajor())
        {
            GetPropsView.instance.RestBuffImageItem();
        }
    }

    /// <summary>
    /// Waits the revive delay, replaces this body with a new one, and lengthens the next delay by
    /// one second up to REVIVE_TOTAL, so a timer of 3 becomes 4.
    /// </summary>
    IEnumerator PointRaceRevivePlayer(float delay)
    {
        yield return new WaitForSeconds(delay);
        // The destroy is deferred to the end of the frame, so the rest of this step still runs.
        Destroy(gameObject);
        Destroy(playerObject.gameObject);
        GameSceneController.instance.RevivePlayer(playerObject.ally);
        if (playerObject.GetPlayerData().DeathReviveTimer < PlayerData.REVIVE_TOTAL)
        {
            playerObject.GetPlayerData().DeathReviveTimer++;
        }
        if (playerObject.IsMajor())
        {
            foreach (Image item in GameSceneController.instance.playerReviveImage.list)
            {
                item.gameObject.SetActive(false);
            }
            GameCamera.instance.isLookAtPlayer = true;
        }
    }

    /// <summary>
    /// The Tutorial's major player revives 5 units above the centre of the main hex mesh's bounds;
    /// all other cases use the default spawn.
    /// </summary>
    IEnumerator KnockoutRevivePlayer (float delay, GameMode gameMode)
    {
        yield return new WaitForSeconds(delay);
        Destroy(gameObject);
        Destroy(playerObject.gameObject);
        if(gameMode == GameMode.Tutorial)
        {
            if (playerObject.IsMajor())
            {
                Vector3 boudsCenter = GameController.instance.CurrentMap.mainHex.Mesh.bounds.center;
                GameSceneController.instance.RevivePlayer(playerObject.ally, new Vector3(boudsCenter.x, boudsCenter.y + 5.0f, boudsCenter.z));
            }
            else
            {
                GameSceneController.instance.RevivePlayer(playerObject.ally);
            }
        }
        else
        {
            GameSceneController.instance.RevivePlayer(playerObject.ally);
        }
        if (playerObject.IsMajor())
        {
            foreach (Image item in GameSceneController.instance.playerReviveImage.list)
            {
                item.gameObject.SetActive(false);
            }
            GameCamera.instance.isLookAtPlayer = true;
        }
    }

    /// <summary>
    /// Shows one countdown image per second, from the index GetDiffValue gives up to
    /// REVIVE_TOTAL_LIMIT minus one; a start at or above the limit shows none.
    /// </summary>
    private IEnumerator ReviveCountDown()
    {
        int firstImageIndex = playerObject.GetPlayerData().GetDiffValue();
        for (int i = firstImageIndex; i < PlayerData.REVIVE_TOTAL_LIMIT; i++)
        {
            GameSceneController.instance.playerReviveImage.ShowReviveCountDownImage(i);
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// The running timer adds the character's buff bonus, but originEffectiveTimer keeps only the
    /// base value, because the unqualified name on the next line is the parameter.
    /// </summary>
    public virtual void GetBuff(int provideForce, int provideSpeed, float effectiveTimer, float provideSkillEnergyRadio, BuffObject.BuffType buffType)
    {
        isGetBuff = true;
        this.effectiveTimer = effectiveTimer + playerObject.GetPlayerData().Character.GetBuffBonus();
        originEffectiveTimer = effectiveTimer;
        GetBuffResult(provideForce, provideSpeed, provideSkillEnergyRadio);
        // A buff type without a matching branch leaves the body's material unchanged.
        if (buffType == BuffObject.BuffType.PowerBuff)
        {
            playerObject.UpdateMeshrendererMat(getPowerBuffMat);
        }
        else if(buffType == BuffObject.BuffType.SpeedBuff)
        {
            playerObject.UpdateMeshrendererMat(getSpeedBuffMat);
        }
        else if (buffType == BuffObject.BuffType.SkillBuff)
        {
            playerObject.UpdateMeshrendererMat(getSkillBuffMat);
        }
        eatBuffFX.Play();
        eatBuffHealFX.gameObject.SetActive(true);
    }

    /// <summary>
    /// Order matters little here, but the grounded check runs every frame so the marathon revival
    /// point tracks the last spot the body stood on.
    /// </summary>
    protected virtual void Update()
    {
        OnGetBuff();
        if (playerObject.APRController.IsGround(1))
        {
            marathonRevivalPoint = transform.position;
        }
        MarathonTimer();
        ResetStunFXTransform();
        // Clears the attacker 4 seconds after the last hit; the faction reset is ignored while
        // paralyzed.
        if (Time.time - lastAttackedTime > 4.0f)
        {
            attacker = null;
            attackerFaction = 0;
        }
    }

    /// <summary>
    /// 被物体击中
    /// </summary>
    public virtual void HitWithObject(object caller, Vector3 force, float hitterUUID, float duration)
    {
        // Players focusing a skill ignore thrown hits entirely, and HitForceCalculated is not
        // raised for them.
        if (playerObject.playerState == Player.PlayerState.SkillFocus)
        {
            return;
        }
        HitForceCalculated?.Invoke(force.magnitude);
        // A hitter already recorded with a positive duration cannot hit again until its entry is
        // removed; an entry with zero duration lets the hit through without being re-added.
        if (hitStates.ContainsKey(hitterUUID) && hitStates[hitterUUID] > 0)
        {
            return;
        }
        if (!hitStates.ContainsKey(hitterUUID))
        {
            hitStates.Add(hitterUUID, duration);
        }
        // Navigation, AI and animation control are all turned off so the ragdoll can take the
        // impulse freely.
        playerObject.GetAgent().enabled = false;
        playerObject.AiEnabled = false;
        isPickableHit = true;
        playerObject.APRController.stopped = true;
        playerObject.APRController.ActivateRagdoll();
        playerObject.playerRoot.rb.AddForce(force, ForceMode.Impulse);
        StartCoroutine(CheckAirBorne(duration, force, hitterUUID));
    }

    /// <summary>
    /// After the hit duration it keeps waiting while speed is above 5 or the body is off the
    /// ground. Then it restores control and removes the hitter, so that object can hit or be picked
    /// up again.
    /// </summary>
    IEnumerator CheckAirBorne(float delay, Vector3 force, float hitterUUID)
    {
        yield return new WaitForSeconds(delay);
        while (rb.velocity.magnitude > 5 || !playerObject.APRController.IsGround(1))
        {
            yield return null;
        }
        isPickableHit = false;
        if (playerObject.canAttack)
        {
            playerObject.GetAgent().enabled = true;
        }
        // One frame passes between enabling the agent and leaving ragdoll mode.
        yield return null;
        playerObject.APRController.DeactivateRagdoll();
        hitStates.Remove(hitterUUID);
        playerObject.AiEnabled = true;
        playerObject.APRController.stopped = false;
        if (playerObject.canAttack)
        {
            playerObject.GetAgent().enabled = true;
        }
    }

    /// <summary>
    /// Keeps the buff effect's parent at zero world rotation so the effect does not turn with the
    /// body.
    /// </summary>
    private void OnGetBuff()
    {
        if (eatBuffFX != null)
        {
            if(eatBuffFX.transform.parent != null)
            {
                eatBuffFX.transform.parent.rotation = Quaternion.Euler(Vector3.zero);
            }
            
        }
        if (isGetBuff)
        {
            // When the timer runs out, stats and material return to normal and the timer resets to
            // the base duration.
            if (effectiveTimer <= 0.0f)
            {
                isGetBuff = false;
                effectiveTimer = originEffectiveTimer;
                //恢复
                RemoveBuff();
                playerObject.UpdateMeshrendererMat(OriginMat);
            }
            else
            {
                effectiveTimer -= Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// A player holding a throwable does not shove on contact.
    /// </summary>
    protected override void OnSceneObjectCollision(SceneObject sender, SceneObjectArgs e)
    {
        if (playerObject.GetPlayerData() == null || playerObject.GetData() == null || playerObject.hasThrowable)
        {
            return;
        }
        AddForce(sender, e.sceneObject);
    }

    private void GetBuffResult(int provideForce, int provideSpeed, float provideSkillEnergyRadio)
    {
        playerObject.GetPlayerData().Character.AddBuffPowerLevel(provideForce);
        playerObject.GetPlayerData().Character.AddBuffVelocityLevel(provideSpeed);
        playerObject.GetPlayerData().SetSkillEnergyCostRadio(provideSkillEnergyRadio);
        if (playerObject.IsMajor())
        {
            playerObject.GetPlayerData().onGetBuff?.Invoke();
        }
    }

    /// <summary>
    /// The null checks let HandleDied call this even when the player's data is already gone.
    /// </summary>
    private void RemoveBuff()
    {
        if (playerObject == null || playerObject.GetPlayerData() == null || playerObject.GetPlayerData().Character == null)
        {
            return;
        }
        playerObject.GetPlayerData().Character.RemoveBuff();
        playerObject.GetPlayerData().ResetSkillEnergyCostRadio();
        eatBuffHealFX.gameObject.SetActive(false);
        if (playerObject.IsMajor())
        {
            playerObject.GetPlayerData().onRemoveBuff?.Invoke();
        }
    }

    /// <summary>
    /// Shows the KO popup at most once per body; a revived body is a new instance and shows it
    /// again.
    /// </summary>
    private void FeedbackKO()
    {
        if (!isShowFeedbackKO)
        {
            isShowFeedbackKO = true;
            if (KOView.instance)
            {
                KOView.instance.ShowKO(transform, new Vector3(50, 350, 0), playerObject.GetData().ID, playerObject.ally == 1);
            }
        }
    }

    /// <summary>
    /// While already paralyzed, a normal call adds time (1.5 left plus 2 gives 3.5), and overwrite
    /// keeps the longer of the two. Only the first call starts CheckParalysis, so one countdown
    /// runs.
    /// </summary>
    public virtual void Paralyze(float duration, bool overwrite = false)
    {
        if (paralyzedDuration > 0)
        {
            if (!overwrite)
            {
                paralyzedDuration += duration;
            }
            else if (paralyzedDuration < duration)
            {
                paralyzedDuration = duration;
            }
        }
        else
        {    
            paralyzedDuration = duration;
            StartCoroutine(CheckParalysis());
        }
    }

    /// <summary>
    /// Yields before subtracting, so the first frame's time is not counted; it ends once the
    /// remaining time is not positive.
    /// </summary>
    protected virtual IEnumerator CheckParalysis()
    {
        while (paralyzedDuration > 0)
        {
            yield return null;
            paralyzedDuration -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Adds frame time to the player's marathon total until the goal area is reached.
    /// </summary>
    private void MarathonTimer()
    {
        if(GameController.instance != null && GameController.instance.GameMode == GameMode.Marathon)
        {
            if (!isArriveMarathonTarget)
            {
                PlayerData playerData = playerObject.GetPlayerData();
                if (playerData != null)
                {
                    playerData.marathonCostTimer += Time.deltaTime;
                }
            }
        }
    }
}
