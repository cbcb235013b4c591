/*
 * Runs one fighter each frame, either the input-driven character with ally 1 (the "major") or an
 * AI opponent. Movement, punching, picking up and throwing are handed to an APRController, which
 * drives several rigidbodies and joints. Update runs a fixed pipeline: target search, movement and
 * throw or launch decisions, automatic attacks on the current target, then stamina, cooldown and
 * stun timers, NavMeshAgent smoothing, random wandering, kill-streak decay, per-opponent punch
 * cooldown decay, agent shutdown when off the ground, and a velocity clamp. Skills freeze the main
 * rigidbody, play the DOTween sequence kept in _currentSequence, and must end in ReSetSkillState.
 * Pickup state is shared by hasThrowable, hasEquipment, weapon and pickingTime, where pickingTime
 * is both a timestamp and a busy flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Networking;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PlayerObject : SceneObject
{
    public ObjectProperty _data;
    public virtual ObjectProperty data
    {
        get => _data;
        set => _data = value;
    }

    /// <summary>
    /// AISearch sets this to Search whenever the AI has no target. While it holds Search, Search()
    /// runs SetTarget again every frame, including frames after a target has been found.
    /// </summary>
    private BehaviourType behaviour;

    /// <summary>
    /// When true, Move returns early and RandomReaction steers the body in short random bursts
    /// instead. OnObstacle sets it over obstacle ground, and clears it only while canAttack is
    /// true.
    /// </summary>
    public virtual bool randomWalk { get; set; } = false;
    [SerializeField] private AudioSource[] punchSfx;
    [SerializeField] public AudioSource[] hitSfx;
    /// <summary>
    /// Anchor whose position and rotation UpdatePlayerIndicator copies onto the direction indicator
    /// and the red and blue circles.
    /// </summary>
    [SerializeField] private Transform playerIndicatorReference;
    [SerializeField] private Transform redCircle;
    [SerializeField] private Transform blueCircle;
    [SerializeField] private FXObject runEffect;
    [SerializeField] private GameObject roundIndicator;
    [SerializeField] private GameObject directionalIndicator;
    /// <summary>
    /// Plans AI paths. For non-major characters, Init turns off updatePosition, so the agent's
    /// simulated position moves independently of the body and ModifiedPathfinding pulls it back
    /// toward the body.
    /// </summary>
    [SerializeField] private NavMeshAgent agent;

    public bool ControlCamera { get; set; } = true;
    public bool AiEnabled { get; set; } = true;
    public bool IsDisplayDirectionalIndicator { get; set; } = true;

    /// <summary>
    /// Seconds a stun lasts once TakeStaminaDamage drives stamina below zero. Stamina regenerates
    /// by staminaRegenRate once per second, up to maxStamina.
    /// </summary>
    [SerializeField] private int stunDuration = 7;
    [SerializeField] private int stamina = 100;
    [SerializeField] private int maxStamina = 100;
    [SerializeField] private int staminaRegenRate = 10;
    /// <summary>
    /// Accumulates seconds between regeneration ticks. Starting at 1 makes the first tick happen on
    /// the first frame that adds any time.
    /// </summary>
    private float staminaRegenTimer = 1;

    /// <summary>
    /// Stamina hits per second. AttackTracking sets attackCooldown to 1 / attackSpeed, so 1 allows
    /// one damaging hit per second and 2 allows one every 0.5 s.
    /// </summary>
    [SerializeField] private float attackSpeed = 1;
    [SerializeField] private int staminaAtttack = 10;

    /// <summary>
    /// Compared by the AI against a fresh random roll each frame while it holds a throwable. Move
    /// raises it to 1 after 1.5 s of holding and sets it to -1 after a forced throw.
    /// </summary>
    [HideInSubClass]
    public float throwChance = 0;

    /// <summary>
    /// Low-pass filtered offset from the body to agent.nextPosition, in the body's local right and
    /// forward axes. ModifiedPathfinding carries it across frames.
    /// </summary>
    private Vector2 smoothDeltaPosition = Vector2.zero;
    private Vector2 velocity = Vector2.zero;

    /// <summary>
    /// Sequence of the skill in progress. PlaySkill kills it before starting a new skill, and
    /// StopSkill completes it by hand.
    /// </summary>
    private Sequence _currentSequence;

    /// <summary>
    /// Offset from the root to the camera reference point. OnEnable captures it, and LateUpdate
    /// passes it to GameCamera each frame.
    /// </summary>
    public Vector3 CameraOffset { get; set; }

    /// <summary>
    /// reactionTimer and dir together pace RandomReaction: dir is followed until the timer runs
    /// out, then both reset and a new direction is picked.
    /// </summary>
    private float reactionTimer = 0.5f;
    private Vector3 dir = Vector3.zero;
    /// <summary>
    /// Gates AttackTracking. OnObstacle also clears randomWalk only while this is true, so the
    /// Unicorn debuff's wandering survives the ground checks.
    /// </summary>
    public bool canAttack = true;

    public Transform launchPosition;
    public Transform holdPosition;
    public Transform weaponPosition;

    /// <summary>
    /// TryPickingUp sets this when the APRController picks up an object, and a throw clears it.
    /// While it is true, AttackTracking does nothing and both target heuristics pick the player
    /// candidate.
    /// </summary>
    public bool hasThrowable { get; private set; } = false;

    public APRController _aprController;

    public APRController APRController
    {
        get => _aprController;
        set => _aprController = value;
    }

    /// <summary>
    /// Dangerous opponents are skipped as chase targets. A dangerous AI first looks for falling
    /// hexagon blocks, then for pickups, map objects and players.
    /// </summary>
    public bool IsDangerous { get; set; }
    public PlayerAPRRoot playerRoot;
    public List<Renderer> meshRenderers;

    /// <summary>
    /// Seconds until the next stamina-damaging hit. UpdateStats clamps it at 0, which lets
    /// AttackTracking test for exact equality with 0.
    /// </summary>
    private float attackCooldown = 0;
    /// <summary>
    /// Per-frame chance that an armed AI launches its weapon. The roll is only honoured when more
    /// than one second has passed since the last pickup or launch, tracked in
    /// lastAiWeaponCheckTime.
    /// </summary>
    [SerializeField] private float aiWeaponArtChance = .1f;

    private bool stunned = false;
    private float stunTimer = 0;

    /// <summary>
    /// When true, bruteForceMoveMode moves the major with no mouse or ground checks.
    /// bruteForceThrowMode triggers the release-to-throw branch every frame.
    /// </summary>
    public  virtual bool bruteForceMoveMode { get; set; } = false;
    public  virtual bool bruteForceThrowMode { get; set; } = false;

    /// <summary>
    /// Seconds the AI has held its current throwable. A throw resets it.
    /// </summary>
    private float keepThrowableTime = 0;

    /// <summary>
    /// Per-opponent gate for Punch. A granted punch stores 0.001, and Update subtracts deltaTime
    /// from every entry each frame. The entry is negative after one frame, so the next punch on
    /// that opponent is then allowed.
    /// </summary>
    private readonly Dictionary<PlayerObject, float> _punchCoolDown = new Dictionary<PlayerObject, float>();
    private List<Equipment> _equipments = new List<Equipment>();

    public List<Equipment> Equipments
    {
        get => _equipments;
        set => _equipments = value;
    }

    /// <summary>
    /// Time.time of the last pickup, or 0 when idle. A non-zero value blocks further pickups.
    /// DelayedLaunch and LaunchWeapon wait against it and reset it to 0.
    /// </summary>
    public float pickingTime = 0;

    public bool hasEquipment = false;

    private MeleeWeapon _weapon;

    public MeleeWeapon weapon
    {
        get => _weapon;
        set
        {
            _weapon = value;
            if (_weapon == null)
            {
                Debug.Log("weapon is set to null");
            }
        }
    }

    public ObjectProperty equipmentBonus = new ObjectProperty();
    /// <summary>
    /// Seconds returned by RightHandLightAttack. WaitForWeaponAttack counts it down, and
    /// AttackTracking will not swing the weapon again until it reaches 0.
    /// </summary>
    private float weaponAttackCooldown = 0;
    /// <summary>
    /// Pickup duration of the current weapon. LaunchWeapon waits it out, counted from pickingTime.
    /// </summary>
    private float weaponPickingTime = 0;
    /// <summary>
    /// Value returned by weapon.Launch. LaunchWeapon waits this long and clears playerRoot.weapon
    /// only when it is non-negative. TryPickingUp refuses new pickups while it is positive.
    /// </summary>
    public float launchCooldown;
    /// <summary>
    /// Stops the major from starting another LaunchWeapon coroutine while one is running.
    /// LaunchWeapon clears it at the end.
    /// </summary>
    public bool isLaunchingWeapon = false;

    private float lastAiWeaponCheckTime = 0;
    private PlayerData playerData;
    public Player.PlayerState playerState;
    /// <summary>
    /// Seconds DelayedLaunch waits after pickingTime before throwing, so a throw never starts
    /// before the pickup has had this long.
    /// </summary>
    private const float defaultPickingDuration = .5f;
    public bool isKill = false;
    public AudioSource onKillAudio;

    /// <summary>
    /// Source of the player list. Start falls back to the PlayerManager singleton if
    /// SetDependencies was not called first. SetTarget does nothing while this is null.
    /// </summary>
    private IPlayerManager playerManager;

    public void SetSceneObjectData(ObjectProperty character)
    {
        data = character;
    }

    public ObjectProperty GetData()
    {
        return data;
    }

    public void SetAgent(NavMeshAgent agent)
    {
        this.agent = agent;
    }

    public NavMeshAgent GetAgent()
    {
        return agent;
    }

    /// <summary>
    /// Ally 1 is the character driven by mouse and joystick input in Move. Many methods test ally
    /// == 1 directly with the same meaning.
    /// </summary>
    public bool IsMajor()
    {
        return ally == 1;
    }

    public PlayerData GetPlayerData()
    {
        return playerData;
    }

    public void SetPlayerData(PlayerData data)
    {
        playerData = data;
    }

    private Crown crown;

    /// <summary>
    /// Replaces any existing crown with a new instance parented to the head. The prefab's
    /// defaultTransform supplies local position, Euler rotation and scale. Every Hat equipment is
    /// then deactivated. A null prefab leaves everything unchanged, including hats.
    /// </summary>
    public  void WearCrown(Crown crownPrefab)
    {
        if (!crownPrefab)
        {
            return;
        }
        if (crown)
        {
            Destroy(crown.gameObject);
        }
        var head = APRController.GetARPHead().transform;

        crown = Instantiate(crownPrefab, head);
        crown.transform.localPosition = crown.defaultTransform.position;
        crown.transform.localRotation = Quaternion.Euler(crown.defaultTransform.rotation);
        crown.transform.localScale = crown.defaultTransform.scale;

        foreach (var item in Equipments)
        {
            if (item.equipmentType == EquipmentType.Hat)
            {
                item.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Reverses WearCrown: destroys the crown if one exists and reactivates every Hat equipment.
    /// Calling it without a crown still reactivates the hats.
    /// </summary>
    public void ShowHat()
    {
        if (crown)
        {
            Destroy(crown.gameObject);
        }

        foreach (var item in Equipments)
        {
            if (item.equipmentType == EquipmentType.Hat)
            {
                item.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Decays a kill streak. While CurrentKillCount is above 0, KillTimer counts down each frame,
    /// and once it is no longer positive the count drops to 0. For example, a 0.5 s timer at 60 fps
    /// runs out after about 30 frames, and the count resets on the following frame.
    /// </summary>
    private void OnKill(PlayerData playerData)
    {
        if (playerData.CurrentKillCount > 0)
        {
            if (playerData.KillTimer > 0)
            {
                playerData.KillTimer -= Time.deltaTime;
            }
            else
            {
                playerData.CurrentKillCount = 0;
            }
        }
    }

    /// <summary>
    /// Applies the layer to this object and every active descendant. GetComponentsInChildren
    /// without includeInactive skips inactive ones, which keep their old layer.
    /// </summary>
    public void SetLayer(int layer)
    {
        var nodes = GetComponentsInChildren<Transform>();
        foreach (var node in nodes)
        {
            node.gameObject.layer = layer;
        }
    }

    /// <summary>
    /// The major moves to the MajorPlayer layer, and every other character has step prediction
    /// turned off. The playerManager fallback runs after Init, which does not use it.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        if (IsMajor())
        {
            SetLayer(GameLayer.GetLayer(LayerType.MajorPlayer));
        }
        else
        {
            APRController.useStepPrediction = false;
        }

        Init();
        if (playerManager == null)
        {
            playerManager = Utils.Singleton<PlayerManager>.Instance;
        }
    }

    private bool initialized;

    /// <summary>
    /// Runs its body once per instance. For AI characters it detaches the agent from the transform
    /// (updatePosition false), so ModifiedPathfinding reconciles the agent and the body every
    /// frame. It also clears the attack and punch cooldowns.
    /// </summary>
    public virtual void Init()
    {
        if (initialized)
        {
            return;
        }

        initialized = true;

        if (playerData == null) return;

        if (!IsMajor())
        {
            agent.updatePosition = false;
        }

        attackCooldown = 0;
        _punchCoolDown.Clear();
    }

    public virtual void SetDependencies(IPlayerManager playerManager)
    {
        this.playerManager = playerManager;
    }

    /// <summary>
    /// Fetches the APRController and records the camera offset, using GameCamera.NormalVision when
    /// present and the camera position otherwise. Unity calls OnEnable before Start, so
    /// APRController is set by the time Start reads it.
    /// </summary>
    private void OnEnable()
    {
        APRController = GetComponent<APRController>();

        var gameCamera = Camera.main.GetComponent<GameCamera>();
        if (gameCamera)
        {
            CameraOffset = playerRoot.transform.position - gameCamera.NormalVision;
        }
        else
        {
            CameraOffset = playerRoot.transform.position - Camera.main.transform.position;
        }
    }

    /// <summary>
    /// Returns early once the game has ended, or until both player data and data are assigned.
    /// AttackTracking runs before UpdateStats, so a cooldown that reaches 0 in this frame's
    /// UpdateStats is first used on the next frame.
    /// </summary>
    private void Update()
    {
        if (GameSceneController.instance && GameSceneController.instance.CurrentGameState == GameState.End)
        {
            return;
        }
        if (GetPlayerData() == null)
        {
            return;
        }

        if (data == null)
        {
            return;
        }

        AISearch();
        Move();

        AttackTracking();
        UpdateStats();
        Look();
        RandomReaction();
        OnGameMapIsTraining();

        OnKill(playerData);

        // Ages every per-opponent punch gate by this frame's time. The loop walks a copied key
        // list, so entries can be written inside it.
        foreach (var p in _punchCoolDown.Keys.ToList())
        {
            _punchCoolDown[p] -= Time.deltaTime;
        }

        // This check and the next disable the agent whenever IsGround(2f) is false: either the
        // body is off the NavMesh, or it is on it with ground found within 500 but not within 2.
        if (!agent.isOnNavMesh && !APRController.IsGround(2f))
        {
            agent.enabled = false;
        }

        if (agent.isOnNavMesh && !APRController.IsGround(2f) && APRController.IsGround(500))
        {
            agent.enabled = false;
        }

        PreventTensile();
    }

    /// <summary>
    /// If the first body's velocity exceeds 100 in either direction on any axis, every other body
    /// with a different name gets that same velocity. For example, a root velocity of (120, 0, 5)
    /// is copied unchanged to all other bodies, so they move as one for that frame.
    /// </summary>
    private void PreventTensile()
    {
        if (APRController.APR_Bodies[0].velocity.x > 100 || APRController.APR_Bodies[0].velocity.y > 100 ||
            APRController.APR_Bodies[0].velocity.z > 100 || APRController.APR_Bodies[0].velocity.x < -100 ||
            APRController.APR_Bodies[0].velocity.y < -100 || APRController.APR_Bodies[0].velocity.z < -100)
        {
            foreach (var rb in APRController.APR_Bodies)
            {
                if (rb.name != APRController.APR_Bodies[0].name)
                {
                    rb.velocity = APRController.APR_Bodies[0].velocity;
                }
            }
        }
    }

    /// <summary>
    /// Runs only for the major while ControlCamera is on, after all Update movement. It points the
    /// game camera at the root using CameraOffset, and keeps the kill feedback and buff layout
    /// anchored to the root with fixed offsets.
    /// </summary>
    private void LateUpdate()
    {
        if (ally == 1 && ControlCamera)
        {
            if (GameCamera.instance == null)
            {
                return;
            }
            GameCamera.instance.SetTarget(playerRoot.transform, CameraOffset);
            if (KillFeedbackView.instance)
            {
                KillFeedbackView.instance.UpdatePos(playerRoot.transform, new Vector2(0, 420));
            }
            if (GetPropsView.instance)
            {
                GetPropsView.instance.UpdateBuffLayoutPos(playerRoot.transform, new Vector3(0, 200, 0));
            }
        }
    }

    /// <summary>
    /// With the defaults (regen 10, max 100), stamina clamped at -10 climbs back to 100 after 11
    /// regeneration ticks, about 11 seconds.
    /// </summary>
    private void UpdateStats()
    {
        // Update Stamina
        staminaRegenTimer += Time.deltaTime;
        if (staminaRegenTimer > 1)
        {
            staminaRegenTimer = 0;

            // Stamina regen
            stamina += staminaRegenRate;
            if (stamina > maxStamina)
            {
                stamina = maxStamina;
            }
        }

        // Attack tracking
        attackCooldown -= Time.deltaTime;
        if (attackCooldown < 0)
        {
            attackCooldown = 0;
        }
        // Stun time
        if (stunned)
        {
            // A stun ends when stunTimer reaches 0. TakeStaminaDamage starts it at stunDuration
            // and blocks further stamina loss until then.
            stunTimer -= Time.deltaTime;
            if (stunTimer <= 0)
            {
                stunned = false;
            }
        }
    }

    public bool isStunned()
    {
        return stunned;
    }

    public override string GetObjectType()
    {
        return "PlayerObject";
    }

    /// <summary>
    /// Handles three cases. When grounded, the indicator sits 0.5 above the anchor and the circles
    /// follow it. When airborne but within 10 units of ground, the indicator follows the anchor in
    /// x and z and keeps its own height. Otherwise the indicators are hidden and the circles snap
    /// to the anchor. Copying the anchor rotation and then forcing local x to -90 keeps the copied
    /// y and z angles only.
    /// </summary>
    void UpdatePlayerIndicator()
    {
        GameObject directionIndicator = null;

        directionIndicator = directionalIndicator;

        if (directionIndicator != null)
        {
            if (IsGrounded())
            {
                var position = playerIndicatorReference.transform.position;
                position.y += 0.5f;
                directionIndicator.transform.position = position;
                directionIndicator.transform.rotation = playerIndicatorReference.transform.rotation;
                var localRotation = directionIndicator.transform.localRotation.eulerAngles;
                localRotation.x = -90;
                directionIndicator.transform.localRotation = Quaternion.Euler(localRotation);

                if (IsDisplayDirectionalIndicator)
                {
                    // Only the grounded case reactivates the indicator, so after a fall it stays
                    // hidden until the body is grounded again.
                    directionIndicator.SetActive(true);
                }

                if (redCircle)
                {
                    redCircle.transform.position = position;
                }

                if (blueCircle)
                {
                    blueCircle.transform.position = position;
                }
            }
            else
            {
                if (APRController.IsGround(10))
                {
                    var position = directionIndicator.transform.position;
                    directionIndicator.transform.rotation = playerIndicatorReference.transform.rotation;
                    position.x = playerIndicatorReference.position.x;
                    position.z = playerIndicatorReference.position.z;
                    directionIndicator.transform.position = position;
                    var localRotation = directionIndicator.transform.localRotation.eulerAngles;
                    localRotation.x = -90;
                    directionIndicator.transform.localRotation = Quaternion.Euler(localRotation);
                    if (redCircle)
                    {
                        redCircle.transform.position = position;
                    }

                    if (blueCircle)
                    {
                        blueCircle.transform.position = position;
                    }
                }
                else
                {
                    directionIndicator.SetActive(false);
                    directionalIndicator.SetActive(false);
                    roundIndicator.SetActive(false);

                    if (redCircle)
                    {
                        redCircle.transform.position = playerIndicatorReference.transform.position;
                    }

                    if (blueCircle)
                    {
                        blueCircle.transform.position = playerIndicatorReference.transform.position;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs every frame. The major's indicator is updated before the SkillFocus check, so it keeps
    /// tracking during skills, while all movement and throwing stop.
    /// </summary>
    private void Move()
    {
        if (ally == 1)
        {
            UpdatePlayerIndicator();
        }

        if (playerState == Player.PlayerState.SkillFocus)
        {
            return;
        }

        // Parses as (ally != 1 && OnObstacle()) || randomWalk. OnObstacle, which also updates
        // randomWalk, runs only for AI characters, and any wandering character skips normal
        // movement.
        if (ally != 1 && OnObstacle() || randomWalk) return;

        if (ally == 1)
        {
            // The major walks only while the mouse button is held, the body is grounded and not
            // just hit, unless bruteForceMoveMode overrides. Without a joystick it still calls
            // PlayerMovement, with a zero direction.
            if ((Input.GetMouseButton(0) && IsGrounded() && !playerRoot.gotHit) || bruteForceMoveMode)
            {
                if (VariableJoystick.instance)
                {
                    var direction = VariableJoystick.instance.Direction;
                    APRController.PlayerMovement(direction, playerData.Character.GetActualVelocity());
                }
                else
                {
                    APRController.PlayerMovement(Vector2.zero, playerData.Character.GetActualVelocity());
                }
            }

            // Turning needs only the held button and a joystick, so the major can still rotate
            // while airborne or hit.
            if (Input.GetMouseButton(0) && VariableJoystick.instance)
            {
                var direction = VariableJoystick.instance.Direction;
                APRController.PlayerRotation(direction);
            }

            // Releasing the button throws. A held object goes through DelayedLaunch; otherwise an
            // active carried weapon goes through LaunchWeapon.
            if (Input.GetMouseButtonUp(0) || bruteForceThrowMode)
            {
                if (hasThrowable)
                {
                    StartCoroutine(DelayedLaunch());
                }
                else if (hasEquipment && !isLaunchingWeapon)
                {
                    isLaunchingWeapon = true;
                    if (weapon && weapon.gameObject.activeSelf)
                    {
                        StartCoroutine(LaunchWeapon());
                    }
                }
            }

            // A Plunger that reports shouldLaunch is launched with no input at all, under the same
            // isLaunchingWeapon guard.
            if (hasEquipment && !isLaunchingWeapon && weapon is Plunger && (weapon as Plunger).shouldLaunch)
            {
                isLaunchingWeapon = true;
                if (weapon && weapon.gameObject.activeSelf)
                {
                    StartCoroutine(LaunchWeapon());
                }
            }
        }
        else
        {
            if (OnObstacle()) return;
            // The AI follows the agent's velocity only while it has a target and was not just hit.
            // Path following comes from SetTarget calling AIMove.
            if (target && !playerRoot.gotHit)
            {
                APRController.PlayerAIMovement(agent.velocity, playerData.Character.GetActualVelocity());
            }

            var launchPos = launchPosition.position;

            // After 1.5 s of holding with a target, each frame has a 40% chance (roll above 0.6)
            // of setting throwChance to 1. A roll below throwChance then forces a throw and sets
            // throwChance to -1. A value above 0.7 also throws when the roll fails, e.g.
            // throwChance 1 against a roll of exactly 1, since Random.Range(0f, 1f) includes 1.
            if (hasThrowable)
            {
                keepThrowableTime += Time.deltaTime;
                if (keepThrowableTime > 1.5f && target != null && Random.Range(0f, 1f) > 0.6f)
                {
                    throwChance = 1f;
                    keepThrowableTime = 0;
                }

                var forceToLaunch = false;
                if (throwChance > Random.Range(0f, 1f))
                {
                    forceToLaunch = true;
                    throwChance = -1f;
                }

                if (throwChance > 0.7f || forceToLaunch)
                {
                    hasThrowable = false;
                    keepThrowableTime = 0;
                    var direction = playerRoot.transform.forward;
                    // The launch point is dropped to the current hexagon's height, or to the
                    // height of joint 12 when the character is not on a hexagon.
                    if (playerRoot.CurrentHex)
                    {
                        launchPos.y = playerRoot.CurrentHex.transform.position.y;
                    }
                    else
                    {
                        launchPos.y = APRController.GetJoints()[12].transform.position.y;
                    }
                    APRController.ThrowObject();
                    // Aims at the target player only if it lies within 60 degrees of the facing
                    // direction; otherwise it throws level along the facing. This path returns
                    // early after resetting pickingTime.
                    if (target)
                    {
                        if (target is PlayerObject targetPlayer)
                        {
                            var targetRoot = targetPlayer.playerRoot;
                            var dirToTarget = targetRoot.transform.position - playerRoot.transform.position;
                            dirToTarget.Normalize();
                            var throwAngle = Vector3.Angle(direction, dirToTarget);
                            if (Mathf.Abs(throwAngle) < 60f)
                            {
                                Debug.Log("direction angle is " + throwAngle);
                                playerRoot.LaunchPickedObject(launchPos, targetRoot.transform);
                            }
                            else
                            {
                                direction.y = 0;
                                playerRoot.LaunchPickedObject(launchPos, direction);
                            }
                            pickingTime = 0;
                            return;
                        }
                    }

                    direction.y = 0;
                    playerRoot.LaunchPickedObject(launchPos, direction);

                    APRController.ThrowObject();
                    pickingTime = 0;
                }
            }
            else
            {
                if (hasEquipment)
                {
                    // An armed AI launches its weapon after a roll against aiWeaponArtChance and
                    // at least one second since the last pickup or launch. hasEquipment is cleared
                    // first, so one launch happens per weapon. A player target within 60 degrees
                    // is aimed at; any other case throws along the facing.
                    if (Random.Range(0f, 1f) < aiWeaponArtChance && Time.time - lastAiWeaponCheckTime > 1)
                    {
                        if (target && target is PlayerObject)
                        {
                            lastAiWeaponCheckTime = Time.time;
                            var targetPlayerObject = target as PlayerObject;
                            var targetRoot = targetPlayerObject.playerRoot;
                            var dirToTarget = targetRoot.transform.position - playerRoot.transform.position;
                            dirToTarget.Normalize();
                            var throwAngle = Vector3.Angle(playerRoot.transform.forward, dirToTarget);

                            hasEquipment = false;
                            if (Mathf.Abs(throwAngle) < 60f)
                            {
                                var joints = APRController.GetJoints();
                                weapon.Launch(joints, launchPosition, targetRoot.transform);
                            }
                            else
                            {
                                var joints = APRController.GetJoints();
                                lastAiWeaponCheckTime = Time.time;
                                weapon.Launch(joints, launchPosition, playerRoot.transform.forward);
                            }
                        }
                        else
                        {
                            hasEquipment = false;
                            var joints = APRController.GetJoints();
                            lastAiWeaponCheckTime = Time.time;
                            weapon.Launch(joints, launchPosition, playerRoot.transform.forward);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Casts 10 units straight down from the root against the Obstacle layer only. A hit starts
    /// random walking, and a miss ends it only while canAttack is true. Returns whether the ray
    /// hit.
    /// </summary>
    private bool OnObstacle()
    {
        var res = Physics.Raycast(playerRoot.transform.position, Vector3.down, 10f,
            1 << GameLayer.GetLayer(LayerType.Obstacle));
        if (res)
        {
            randomWalk = true;
            return res;
        }

        if (canAttack)
        {
            randomWalk = false;
        }

        return res;
    }

    private IEnumerator DelayedLaunch()
    {
        // Clearing hasThrowable before waiting stops a second release from starting another launch
        // of the same object.
        hasThrowable = false;
        // Waits until more than 0.5 s have passed since pickingTime. For example, picked up at 3.0
        // and released at 3.2, the throw waits until Time.time passes 3.5.
        while (Time.time - pickingTime <= defaultPickingDuration)
        {
            Debug.Log("waiting for picking animation to end");
            yield return null;
        }

        APRController.ThrowObject();

        var dirToLaunch = playerRoot.transform.forward;
        dirToLaunch.y = 0;
        var launchPos = launchPosition.position;
        if (playerRoot.CurrentHex != null)
        {
            launchPos.y = playerRoot.CurrentHex.transform.position.y;
        }
        else
        {
            launchPos.y = APRController.GetJoints()[12].transform.position.y;
        }
        // Compares the level direction to the target with the level facing. More than 12 degrees
        // off, a tighter limit than the AI's 60, throws straight ahead; within it, the object is
        // sent at the target.
        if (target != null && target is PlayerObject)
        {
            Debug.Log($"faction {ally} target name {target.gameObject.name}");
            var targetRoot = (target as PlayerObject).playerRoot;
            var dirToTarget = targetRoot.transform.position - playerRoot.transform.position;
            dirToTarget.Normalize();
            var dirTarget = dirToTarget;
            dirTarget.y = 0;
            var throwAngle = Vector3.Angle(dirTarget, dirToLaunch);
            Debug.Log("throwAngle " + throwAngle);
            if (Mathf.Abs(throwAngle) > 12f)
            {
                playerRoot.LaunchPickedObject(launchPos, dirToLaunch);
            }
            else
            {
                Debug.Log("launch towards target");
                playerRoot.LaunchPickedObject(launchPos, targetRoot.transform);
            }
        }
        else
        {
            Debug.Log("no target found, launch in forward direction");
            playerRoot.LaunchPickedObject(launchPos, dirToLaunch);
        }

        pickingTime = 0;
    }

    private IEnumerator LaunchWeapon()
    {
        // Waits out the rest of the pickup. Picked up at 10.0 with a duration of 0.5 and called at
        // 10.2, it waits |10.2 - 10.0 - 0.5| = 0.3 s.
        if (Time.time - pickingTime < weaponPickingTime)
        {
            yield return new WaitForSeconds(Mathf.Abs(Time.time - pickingTime - weaponPickingTime));
        }

        pickingTime = 0;
        // Ends quietly if the weapon was launched or lost while waiting, and skips the state
        // cleanup below.
        if (!hasEquipment)
        {
            yield break;
        }

        var targetFar = false;
        // A missing target, or a player target more than 60 degrees away from the facing, launches
        // along the facing. Otherwise the weapon is sent at the target's root.
        if (target == null)
        {
            targetFar = true;
        }
        else if (target is PlayerObject)
        {
            var dirToTarget = (target as PlayerObject).playerRoot.transform.position - playerRoot.transform.position;
            var throwAngle = Vector3.Angle(playerRoot.transform.forward, dirToTarget);
            if (throwAngle > 60f)
            {
                targetFar = true;
            }
        }

        if (targetFar)
        {
            launchCooldown = weapon.Launch(APRController.GetJoints(), launchPosition,
                playerRoot.transform.forward);
        }
        else
        {
            launchCooldown = weapon.Launch(APRController.GetJoints(), launchPosition,
                (target as PlayerObject).playerRoot.transform);
        }

        // Waits the cooldown returned by Launch. A negative value leaves playerRoot.weapon set,
        // but the local weapon state below is cleared in every case.
        yield return new WaitForSeconds(launchCooldown);
        if (launchCooldown >= 0)
        {
            playerRoot.weapon = null;
        }

        hasEquipment = false;
        weapon = null;
        launchCooldown = 0;
        isLaunchingWeapon = false;
    }

    /// <summary>
    /// Acts only for AI characters whose agent is enabled and on the NavMesh. It sets the
    /// destination to the target, lets the agent rotate, and leaves off-mesh links to be handled
    /// outside the agent.
    /// </summary>
    private void AIMove(NavMeshAgent agent, Vector3 source, Transform target)
    {
        if (target == null || ally == 1 || !GetAgent().enabled) return;
        if (!agent.isOnNavMesh) return;
        agent.SetDestination(target.transform.position);

        agent.updateRotation = true;
        agent.autoTraverseOffMeshLink = false;
    }

    /// <summary>
    /// Runs only for AI characters. A missing target switches behaviour to Search, after which
    /// SetTarget runs every frame through Search().
    /// </summary>
    private void AISearch()
    {
        if (ally == 1) return;
        if (!target)
        {
            behaviour = BehaviourType.Search;
        }

        Search();
    }

    private void Search()
    {
        if (behaviour == BehaviourType.Search)
        {
            SetTarget();
        }
    }

    /// <summary>
    /// Chooses or drops the target. The major takes the nearest eligible opponent. An AI with no
    /// target, or a hexagon-block target, picks a new one by game mode. An AI with any other target
    /// keeps following it and drops it under distance or phase rules.
    /// </summary>
    private void SetTarget()
    {
        // Nearest-candidate loops that use this cap ignore anything 10000 or more units away.
        float shortestDist = 10000;

        if (playerManager == null) return;
        if (ally == 1)
        {
            // For the major: the nearest opposing, non-dangerous player with a root. If none
            // qualifies, the previous target stays. AttackTracking calls this every frame, which
            // is what makes the major's attacks automatic.
            var players = playerManager.GetPlayers();
            if (players == null) return;
            foreach (var player in players)
            {
                if (player == null) continue;
                if (player.ally != ally && player.playerObject.playerRoot && !player.playerObject.IsDangerous)
                {
                    var dist = Vector3.Distance(player.playerObject.playerRoot.transform.position,
                        playerRoot.transform.position);
                    if (shortestDist > dist)
                    {
                        shortestDist = dist;
                        target = player.playerObject;
                    }
                }
            }
        }
        else
        {
            // An AI re-selects only when it has no target or is targeting a hexagon block. A
            // chosen player, pickup or map object is kept and followed by the final else branch.
            if (target == null || target is HexagonBlock)
            {
                if (GameController.instance.GameMode != GameMode.Marathon)
                {
                    if (IsDangerous)
                    {
                        if ((target != null && target is PlayerObject )|| target is BuffObject ||
                            target is MapObject)
                        {
                            target = null;
                        }

                        // With falling blocks present, the nearest block that is not twinkling
                        // wins. Otherwise one search spans buffs, map objects and non-dangerous
                        // opponents, sharing shortestDist, so the closest of any kind wins. For
                        // example, a buff at 6, a map object at 4 and an opponent at 5 give the
                        // map object. A dangerous major is kept as the fallback.
                        if (GameController.instance.CurrentMap.fallHexagonBlocks.Count > 0)
                        {
                            foreach (var block in GameController.instance.CurrentMap.fallHexagonBlocks)
                            {
                                if (!block || block.IsTwinkleing)
                                {
                                    continue;
                                }

                                var dist = Vector3.Distance(block.transform.position, playerRoot.transform.position);
                                if (shortestDist > dist)
                                {
                                    shortestDist = dist;
                                    target = block;
                                }
                            }
                        }
                        else
                        {
                            foreach (var buff in GameController.instance.CurrentMap.BuffObjects)
                            {
                                if (!buff || !buff.CurrentHex || buff.CurrentHex.IsTwinkleing || buff.IsFalled ||
                                    !buff.gameObject.activeSelf)
                                {
                                    continue;
                                }

                                var dist = Vector3.Distance(buff.transform.position, playerRoot.transform.position);
                                if (shortestDist > dist)
                                {
                                    shortestDist = dist;
                                    target = buff;
                                }
                            }

                            foreach (var mapO in GameController.instance.CurrentMap.MapObjects)
                            {
                                if (!mapO || !mapO.CurrentHex || mapO.CurrentHex.IsTwinkleing || mapO.IsFalled ||
                                    !mapO.gameObject.activeSelf)
                                {
                                    continue;
                                }

                                var dist = Vector3.Distance(mapO.transform.position, playerRoot.transform.position);
                                if (shortestDist > dist)
                                {
                                    shortestDist = dist;
                                    target = mapO;
                                }
                            }

                            PlayerObject major = null;
                            foreach (var player in playerManager.GetPlayers())
                            {
                                if (player == null) continue;
                                if (player.ally != ally && player.playerObject.playerRoot)
                                {
                                    if (!player.playerObject.IsDangerous)
                                    {
                                        var dist = Vector3.Distance(player.playerObject.playerRoot.transform.position,
                                            playerRoot.transform.position);
                                        if (shortestDist > dist)
                                        {
                                            shortestDist = dist;
                                            target = player.playerObject;
                                        }
                                    }
                                    else
                                    {
                                        if (player.playerObject.ally == 1)
                                        {
                                            major = player.playerObject;
                                        }
                                    }
                                }
                            }

                            if (target == null)
                            {
                                target = major;
                            }
                        }
                    }
                    else
                    {
                        if (PointRaceScene.instance && PointRaceScene.instance.pointRaceScenePhase == PointRaceScenePhase.Fight)
                        {
                            // Fight phase splits opponents by rank value: above 2 goes to major, 2
                            // or below to minor. If the nearest major is within 15, the minor wins
                            // when it is also within 15 (major 10 and minor 12 gives minor; minor
                            // 20 gives major). Otherwise the minor is chosen, which may be null.
                            float major_dist = 100000, minor_dist = 100000;
                            PlayerObject major = null, minor = null;
                            foreach (var player in playerManager.GetPlayers())
                            {
                                if (player == null) continue;
                                if (player.ally != ally && player.playerObject.playerRoot)
                                {
                                    var dist = Vector3.Distance(player.playerObject.playerRoot.transform.position,
                                        playerRoot.transform.position);
                                    if (playerManager.GetPlayerRank(player) > 2)
                                    {
                                        if (major_dist >= dist)
                                        {
                                            major_dist = dist;
                                            major = player.playerObject;
                                        }
                                    }
                                    else
                                    {
                                        if (minor_dist >= dist)
                                        {
                                            minor_dist = dist;
                                            minor = player.playerObject;
                                        }
                                    }
                                }
                            }
                            if (major_dist < 15.0f)
                            {
                                target = (minor_dist < 15.0f) ? minor : major;
                            }
                            else
                            {
                                target = minor;
                            }
                        }
                        else
                        {
                            var players = playerManager.GetPlayers();
                            float playerDist = 100000f;
                            PlayerObject player = null;
                            PlayerObject major = null;
                            foreach (var p in players)
                            {
                                if (p == null) continue;
                                if (p.ally != ally && p.playerObject.playerRoot)
                                {
                                    if (p.playerObject.IsDangerous)
                                    {
                                        if (p.playerObject != null && p.playerObject.ally == 1)
                                        {
                                            major = p.playerObject;
                                        }
                                    }
                                    else
                                    {
                                        var dist = Vector3.Distance(p.playerObject.playerRoot.transform.position,
                                            playerRoot.transform.position);
                                        // The major within 15 counts as distance 0, so it beats
                                        // any other opponent. For example, the major at 12 and
                                        // another at 3 picks the major. Dangerous opponents are
                                        // skipped, with a dangerous major kept as the first
                                        // fallback and the first list entry with a player object
                                        // as the last.
                                        dist = p.ally == 1 ? (dist <= 15 ? 0 : dist) : dist;
                                        if (playerDist > dist)
                                        {
                                            playerDist = dist;
                                            player = p.playerObject;
                                        }
                                    }
                                }
                            }

                            target = player;
                            if (target == null)
                            {
                                target = major;
                            }
                            if (target == null)
                            {
                                var allPlayers = playerManager.GetPlayers();
                                for (int i = 0; i < allPlayers.Count; ++i )
                                {
                                    if (allPlayers[i].playerObject != null)
                                    {
                                        target = allPlayers[i].playerObject;
                                        return;
                                    }
                                }
                                return;
                            }
                        }
                    }
                }
                else
                {
                    //马拉松模式
                    var players = playerManager.GetPlayers();

                    // In Marathon mode, the target becomes the map's marathonTargetArea as soon as
                    // any opposing player with a root is in the list. Otherwise the target is left
                    // as it was.
                    foreach (var player in players)
                    {
                        if (player == null) continue;
                        if (player.ally != ally && player.playerObject.playerRoot)
                        {
                            var dist = Vector3.Distance(player.playerObject.playerRoot.transform.position,
                        playerRoot.transform.position);
                            var dirToTarget = player.playerObject.playerRoot.transform.position - playerRoot.transform.position;
                            var throwAngle = Vector3.Angle(playerRoot.transform.forward, dirToTarget);
                            target = GameController.instance.CurrentMap.marathonTargetArea;
                        }
                    }
                }
            }
            else
            {
                // A player target is followed through AIMove. It is dropped beyond 2 units in
                // Knockout, and elsewhere beyond 15 units or at any distance during the PointRace
                // Fight phase, which forces a fresh pick every frame of that phase.
                if (target is PlayerObject)
                {
                    var targetPlayer = target as PlayerObject;
                    if (!targetPlayer) return;
                    var dist = Vector3.Distance(targetPlayer.playerRoot.transform.position, playerRoot.transform.position);
                    AIMove(agent, Vector3.zero, targetPlayer.playerRoot.transform);

                    if (GameController.instance.GameMode == GameMode.Knockout)
                    {
                        if (dist > 2.0f)
                        {
                            target = null;
                        }
                    }
                    else
                    {
                        if (dist > 15 || (PointRaceScene.instance && PointRaceScene.instance.pointRaceScenePhase == PointRaceScenePhase.Fight))
                        {
                            target = null;
                        }
                    }
                }
                else if (target is HexagonBlock)
                {
                    if (IsDangerous)
                    {
                        target = null;
                    }
                }
                else
                {
                    // Any other target, such as a pickup, a map object or the marathon area, is
                    // simply followed with no drop rule.
                    AIMove(agent, Vector3.zero, target.transform);
                }
            }
        }
    }

    /// <summary>
    /// Chooses among a buff, a map object and a player by weighted distance. The player beats the
    /// map object if 1.5 times closer, the player beats the buff if 2.25 times closer, and the map
    /// object beats the buff if 1.5 times closer. For example, buff 10, object 4 and player 2: 10
    /// &gt; 6, then 4 &gt; 3, so the player wins. A held throwable always picks the player, and all
    /// three null gives no target.
    /// </summary>
    private void TargetHeuristicBRP(BuffObject buff, float buffDist,
        MapObject mapObj, float objDist,
        PlayerObject player, float playerDist)
    {
        SceneObject newTarget = null;

        if (hasThrowable)
        {
            newTarget = player;
        }
        else
        {
            if (buff != null && mapObj != null && player != null)
            {
                if (buffDist > objDist * 1.5f)
                {
                    if (objDist > 1.5f * playerDist)
                    {
                        newTarget = player;
                    }
                    else
                    {
                        newTarget = mapObj;
                    }
                }
                else if (buffDist > (1.5f * 1.5f) * playerDist)
                {
                    newTarget = player;
                }
                else
                {
                    newTarget = buff;
                }
            }
            else if (buff == null && mapObj == null && player != null)
            {
                newTarget = player;
            }
            else if (buff == null && mapObj != null && player == null)
            {
                newTarget = mapObj;
            }
            else if (buff != null && mapObj == null && player == null)
            {
                newTarget = buff;
            }
            else if (buff == null && mapObj != null && player != null)
            {
                if (playerDist * 1.5f < objDist)
                {
                    newTarget = player;
                }
                else
                {
                    newTarget = mapObj;
                }
            }
            else if (buff != null && mapObj == null && player != null)
            {
                if (playerDist * (1.5f * 1.5f) < buffDist)
                {
                    newTarget = player;
                }
                else
                {
                    newTarget = buff;
                }
            }
            else if (player == null && buff != null && mapObj != null)
            {
                if (objDist * 1.5f < buffDist)
                {
                    newTarget = mapObj;
                }
                else
                {
                    newTarget = buff;
                }
            }
        }

        target = newTarget;
    }

    /// <summary>
    /// Same weighting as TargetHeuristicBRP with the player and map object roles swapped. The map
    /// object beats the player if 1.5 times closer and the buff if 2.25 times closer, and the
    /// player beats the buff if 1.5 times closer. For example, buff 10, player 4 and map object 2
    /// pick the map object.
    /// </summary>
    private void TargetHeuristicBPR(BuffObject buff, float buffDist,
        PlayerObject playerObj, float playerDist,
        MapObject mapObject, float mapObjectDist)
    {
        SceneObject newTarget = null;

        if (hasThrowable)
        {
            newTarget = playerObj;
        }
        else if (buff != null && playerObj != null && mapObject != null)
        {
            if (buffDist > playerDist * 1.5f)
            {
                if (playerDist > 1.5f * mapObjectDist)
                {
                    newTarget = mapObject;
                }
                else
                {
                    newTarget = playerObj;
                }
            }
            else if (buffDist > (1.5f * 1.5f) * mapObjectDist)
            {
                newTarget = mapObject;
            }
            else
            {
                newTarget = buff;
            }
        }
        else if (buff == null && playerObj == null && mapObject != null)
        {
            newTarget = mapObject;
        }
        else if (buff == null && playerObj != null && mapObject == null)
        {
            newTarget = playerObj;
        }
        else if (buff != null && playerObj == null && mapObject == null)
        {
            newTarget = buff;
        }
        else if (buff == null && playerObj != null && mapObject != null)
        {
            if (mapObjectDist * 1.5f < playerDist)
            {
                newTarget = mapObject;
            }
            else
            {
                newTarget = playerObj;
            }
        }
        else if (buff != null && playerObj == null && mapObject != null)
        {
            if (mapObjectDist * (1.5f * 1.5f) < buffDist)
            {
                newTarget = mapObject;
            }
            else
            {
                newTarget = buff;
            }
        }
        else if (mapObject == null && buff != null && playerObj != null)
        {
            if (playerDist * 1.5f < buffDist)
            {
                newTarget = playerObj;
            }
            else
            {
                newTarget = buff;
            }
        }

        target = newTarget;
    }

    /// <summary>
    /// Grounded means APRController finds ground within 1 unit.
    /// </summary>
    public override bool IsGrounded()
    {
        return APRController.IsGround(1);
    }

    /// <summary>
    /// Damage is ignored while stunned, and stamina is floored at -10. The first drop below 0
    /// starts a stun of stunDuration seconds. For example, stamina 5 hit for 10 becomes -5 and
    /// stuns for 7 s with the defaults.
    /// </summary>
    public void TakeStaminaDamage(int value)
    {
        if (!stunned)
        {
            stamina -= value;
        }

        if (stamina < -10)
        {
            stamina = -10;
        }

        if (stamina < 0)
        {
            if (!stunned)
            {
                stunned = true;
                stunTimer = stunDuration;
            }
        }
    }

    private void AttackTracking()
    {
        // The major re-targets here every frame, because AISearch skips it.
        if (ally == 1)
        {
            SetTarget();
        }

        if (hasThrowable) return;

        if (!canAttack) return;

        // Attack the target
        if (target != null && target is PlayerObject)
        {
            var player = target as PlayerObject;
            var dist = Vector3.Distance(player.playerRoot.transform.position, playerRoot.transform.position);
            var dirToTarget = player.playerRoot.transform.position - playerRoot.transform.position;
            var throwAngle = Vector3.Angle(playerRoot.transform.forward, dirToTarget);

            // Punches a target within 5 units and 140 degrees of the facing when unarmed. An armed
            // character swings within the weapon's attackRange once its weapon cooldown has
            // expired. Anything else returns without stamina damage.
            if (dist < 5 && throwAngle < 140 && !hasEquipment)
            {
                APRController.Punch();
                Random.Range(0, punchSfx.Length);
            }
            else if (hasEquipment && throwAngle < 140 && dist < weapon.attackRange && weaponAttackCooldown <= 0)
            {
                var joints = APRController.GetJoints();
                weaponAttackCooldown = weapon.RightHandLightAttack(joints);
                StartCoroutine(WaitForWeaponAttack());
            }
            else
            {
                return;
            }

            // Stamina damage needs a swing this frame and attackCooldown at exactly 0. Swings
            // between cooldowns animate without draining stamina. With attackSpeed 1 and
            // staminaAtttack 10, that is one 10-point drain per second.
            if (attackCooldown == 0)
            {
                player.TakeStaminaDamage(staminaAtttack);
                attackCooldown = 1 / attackSpeed;
            }
        }
    }

    /// <summary>
    /// Counts the weapon cooldown down frame by frame, which also unblocks the next swing, then
    /// returns the body to a standing pose.
    /// </summary>
    private IEnumerator WaitForWeaponAttack()
    {
        while (weaponAttackCooldown > 0)
        {
            weaponAttackCooldown -= Time.deltaTime;
            yield return null;
        }

        APRController.KeepStanding();
    }

    private void Grab()
    {
        var head = APRController.GetARPHead().transform.position;
    }

    /// <summary>
    /// Refuses while an object is held or a pickup is still timed, then defers to APRController.
    /// </summary>
    public bool CanDoPickingUp()
    {
        if (hasThrowable || pickingTime != 0)
        {
            return false;
        }

        return APRController.CanDoPickingUp();
    }

    public bool TryPickingUp(MeleeWeapon meleeWeapon = null)
    {
        // Refuses while anything is held or being picked up, or while a weapon launch cooldown is
        // positive. With no weapon given, the APRController attempts an object pickup; otherwise
        // the weapon's own Pickup decides.
        if (hasThrowable || pickingTime != 0 || hasEquipment || launchCooldown > 0) return false;
        var picked = true;
        if (meleeWeapon == null)
        {
            picked = APRController.TryPickingUp();
            if (picked)
            {
                hasThrowable = true;
            }
        }
        else
        {
            picked = meleeWeapon.Pickup(this, .5f);
            if (picked)
            {
                hasEquipment = true;
                lastAiWeaponCheckTime = Time.time;
                weapon = meleeWeapon;
                weaponPickingTime = weapon.GetPickupDuration();
                pickingTime = Time.time;
            }
        }

        // Any successful pickup stamps pickingTime and clears the target, so the AI chooses a new
        // target on the next search.
        if (picked)
        {
            pickingTime = Time.time;
            target = null;
        }

        return picked;
    }

    public void MoveTo(Vector3 worldPos, float duration)
    {
        // The coroutine runs on this component, so deactivating this object stops the move.
        StartCoroutine(APRController.MoveTo(worldPos, duration));
    }

    void Look()
    {
        // Pathfinding correction applies only to AI characters with an enabled agent.
        if (ally == 1 || !agent.enabled)
        {
            return;
        }

        ModifiedPathfinding();
    }

    /// <summary>
    /// 修改后的AI的寻路方法：让AI更方便地跑上堆叠在一起的石头
    /// </summary>
    void ModifiedPathfinding()
    {
        if (!agent.isOnNavMesh)
        {
            return;
        }

        // Offset from the body to the agent's next position, projected onto the body's right and
        // forward axes.
        var deltaP = agent.nextPosition - playerRoot.transform.position;
        float deltaX = Vector3.Dot(playerRoot.transform.right, deltaP);
        float deltaY = Vector3.Dot(playerRoot.transform.forward, deltaP);

        Vector2 d = new Vector2(deltaX, deltaY);
        // Smoothing factor deltaTime / 0.15, capped at 1. At 60 fps that is about 0.11, so each
        // frame moves about 11% toward the new offset.
        float smooth = Mathf.Min(1.0f, Time.deltaTime / 0.15f);
        smoothDeltaPosition = Vector2.Lerp(smoothDeltaPosition, d, smooth);
        if (Time.deltaTime > 1e-5f)
        {
            velocity = smoothDeltaPosition / Time.deltaTime;
        }

        // When the agent is moving faster than 0.5, is not yet at its goal and has run more than
        // its radius ahead, its next position is pulled back to 90% of the offset. For example, an
        // agent 2 units ahead is placed 1.8 units from the body.
        if (velocity.magnitude > 0.5f && agent.remainingDistance > agent.radius && deltaP.magnitude > agent.radius)
        {
            agent.nextPosition = playerRoot.transform.position + 0.9f * deltaP;
        }
    }

    private void RandomReaction()
    {
        // While wandering, the chosen direction is followed until the timer ends. The timer then
        // restarts at 0.1 s with an empty direction, so a new direction is drawn on the next
        // frame.
        if (randomWalk)
        {
            if (reactionTimer > 0)
            {
                reactionTimer -= Time.deltaTime;
                if (dir != Vector3.zero)
                {
                    APRController.PlayerAIMovement(dir, playerData.Character.GetActualVelocity());
                }
                else
                {
                    var tmpDir = Quaternion.Euler(Random.value * 360, 0, Random.value * 360).eulerAngles;
                    dir = tmpDir - playerRoot.transform.position;
                }
            }
            else
            {
                reactionTimer = .1f;
                dir = Vector3.zero;
            }
        }
    }

    private void OnGameMapIsTraining()
    {
        if (GameController.instance == null)
        {
            return;
        }

        // During training, agents of characters with ally 2 or higher are switched off every
        // frame.
        if (GameController.instance.IsTraining && ally >= 2)
        {
            agent.enabled = false;
        }
    }

    #region 玩家技能

    //Common
    private Rigidbody GetMainBody()
    {
        // The main body is the first entry of APR_Bodies. Skills move, freeze and restore this
        // rigidbody.
        return APRController.APR_Bodies[0];
    }

    /// <summary>
    /// Starts the 3-second disorientation together with the panic motion.
    /// </summary>
    public void UnicornDebuff()
    {
        StartCoroutine(Unicorn());
        StartCoroutine(APRController.PlayPanic());
    }

    /// <summary>
    /// For 3 seconds the character cannot attack, wanders randomly, shows the stun image and has
    /// its agent off. Its velocity level drops by 15 and is restored by the same amount afterwards.
    /// Because canAttack is false, OnObstacle cannot end the wandering early.
    /// </summary>
    private IEnumerator Unicorn()
    {
        canAttack = false;
        randomWalk = true;
        playerRoot.stunImg.gameObject.SetActive(true);
        playerRoot.playerObject.GetAgent().enabled = false;

        GetPlayerData().Character.AddBuffVelocityLevel(-15);
        yield return new WaitForSeconds(3);

        canAttack = true;
        randomWalk = false;
        playerRoot.stunImg.gameObject.SetActive(false);
        playerRoot.playerObject.GetAgent().enabled = true;

        GetPlayerData().Character.AddBuffVelocityLevel(15);
    }

    public void PlaySkill(int id)
    {
        // SkillFocus makes Move return early for the whole skill. Killing the previous sequence
        // stops its tweens without running its completion callback.
        playerState = Player.PlayerState.SkillFocus;
        _currentSequence?.Kill();

        //停止 Agent 移动
        GetMainBody().Sleep();
        // Freezes the main body in place: asleep, very heavy, zero velocity and no vertical
        // motion. The agent is disabled so it does not fight the tweens. ReSetSkillState undoes
        // each of these.
        GetMainBody().mass = 999999;
        GetMainBody().velocity = Vector3.zero;
        GetMainBody().constraints = RigidbodyConstraints.FreezePositionY;
        agent.enabled = false;
        APRController.KeepStanding();

        StartCoroutine(PreSkill(id));
    }

    private IEnumerator PreSkill(int id)
    {
        // DoSkill runs at the end of the current frame, after the freeze above has been applied.
        yield return new WaitForEndOfFrame();

        DoSkill(id);
    }

    /// <summary>
    /// Dispatches on the skill id. Each case builds _currentSequence, and its completion path (or
    /// StopSkill) must reach ReSetSkillState, either directly or through Explode.
    /// </summary>
    private void DoSkill(int id)
    {
        Debug.Log("Do Skill:" + id);
        switch (id)
        {
            // Dog
            case 1001:
            {
                GameController.instance.audioManager.Play("DogBark");
                float raduis = 12.5f;
                float angle = 90;
                List<PlayerData> players = playerManager.GetPlayers();
                float minDist = 9999;
                PlayerData nearPlayer = null;
                // Finds the nearest player within 12.5 units and within 45 degrees of the facing,
                // half of the 90-degree angle.
                foreach (PlayerData p in players)
                {
                    Transform nowPlayerBody = p.playerObject.GetMainBody().transform;
                    float nowDist = Vector3.Distance(GetMainBody().transform.position, nowPlayerBody.position);
                    if (nowDist < raduis)
                    {
                        Vector3 forward = GetMainBody().transform.rotation * Vector3.forward;
                        Vector3 toOther = nowPlayerBody.position - GetMainBody().transform.position;
                        // Radians are converted to degrees by sita * 360 / 2π. The character
                        // itself has a zero offset, which normalizes to zero and gives a 90-degree
                        // angle, so it never qualifies.
                        float sita = Mathf.Acos(Vector3.Dot(forward.normalized, toOther.normalized));
                        float degree = sita * 360 / (2 * Mathf.PI);
                        if (degree <= angle * 0.5f)
                        {
                            if (nowDist < minDist)
                            {
                                minDist = nowDist;
                                nearPlayer = p;
                            }
                        }
                    }
                }

                if (nearPlayer != null)
                {
                    playerRoot.transform.LookAt(nearPlayer.playerObject.GetMainBody().transform);
                }

                // Saves the first two renderers' colours, then tints them red and adds 3 power for
                // the rush. The completion callback restores both.
                var originColor0 = meshRenderers[0].material.color;
                var originColor1 = meshRenderers[1].material.color;
                // The rush ends 12.5 units ahead of the main body's facing and takes 0.8 s.
                var rushPos = GetMainBody().transform.forward.normalized * (raduis - 0.0f) +
                              GetMainBody().transform.position;
                meshRenderers[0].material.color = Color.red;
                meshRenderers[1].material.color = Color.red;
                playerData.Character.PowerLevel += 3;
                APRController.PlayMotion(1001);
                _currentSequence = DOTween.Sequence();

                _currentSequence.Append(GetMainBody().transform.DOMove(rushPos, 0.8f))
                    .onComplete += () =>
                {
                    ReSetSkillState();
                    playerData.Character.PowerLevel -= 3;
                    meshRenderers[0].material.color = originColor0;
                    meshRenderers[1].material.color = originColor1;

                   if (runEffect)
                   {
                       runEffect.gameObject.SetActive(false);
                   }
                };
                break;
            }

            //Panda
            case 1002:
            {
                APRController.PlayMotion(1002);
                _currentSequence = DOTween.Sequence();

                var y = GetMainBody().transform.position.y;
                // Hops 2 units up over 0.18 s and back down over 0.18 s, then plays a sound and
                // explodes around the landing point.
                _currentSequence.Insert(0, GetMainBody().transform.DOMoveY(y + 2, 0.18f).SetEase(Ease.OutCirc));
                _currentSequence.Insert(0.18f, GetMainBody().transform.DOMoveY(y, 0.18f).SetEase(Ease.InCirc))
                    .onComplete += () =>
                    {
                        if (GameController.instance)
                        {
                            GameController.instance.audioManager.Play("PandaHa");
                        }
                        StartCoroutine(Explode(0));
                    };
                break;
            }

            //Eagle
            case 1003:
            {
                // Leaps 10 units forward over 1 s on an arc 10 units high: 0.5 s up, 0.5 s down,
                // landing 1 unit above the start height.
                int jumpHeight = 10;
                int raduis = 10;
                var tempBody = GetMainBody().transform;
                var startPos = tempBody.position;
                var endPos = tempBody.forward * raduis + startPos;

                float y = startPos.y + 1;

                _currentSequence = DOTween.Sequence();

                _currentSequence.Append(GetMainBody().transform.DOMoveZ(endPos.z, 1f).SetEase(Ease.Linear));
                _currentSequence.Insert(0, GetMainBody().transform.DOMoveX(endPos.x, 1f).SetEase(Ease.Linear));
                _currentSequence.Insert(0, GetMainBody().transform.DOMoveY(y + jumpHeight, 0.5f).SetEase(Ease.OutCirc));
                _currentSequence.Insert(0.5f, GetMainBody().transform.DOMoveY(y, 0.5f).SetEase(Ease.InCirc))
                    .onComplete += ReSetSkillState;

                // Drops a pooled egg bomb at the take-off point. It carries this character's ally
                // and has excludeAlly set.
                var bomb = SceneObjectPool<MapObjectPool, MapObject>.Instance
                    .Get("EggBomb", MapObject.MapObjectType.EggBomb);
                bomb.transform.position = startPos;
                bomb.ally = ally;
                (bomb as Bomb).excludeAlly = true;
                bomb.Launch(startPos, tempBody);

                break;
            }

            //monkey
            case 1004:
            {
                GameController.instance.audioManager.Play("MonkeyJump");
                int high = 15;
                int rush = 15;

                // The landing point is 15 units ahead. An AI cancels the skill and restores its
                // body state when the map reports that point unsafe, while the major always jumps.
                var 目标点 = GetMainBody().transform.forward * rush + GetMainBody().transform.position;
                if (ally != 1)
                {
                    if (!GameController.instance.CurrentMap.IsPositionSafe(目标点))
                    {
                        ReSetSkillState();
                        break;
                    }
                }

                float y = GetMainBody().transform.position.y + 1;
                _currentSequence = DOTween.Sequence();

                // Dust is spawned at take-off and again at landing, where the completion callback
                // also restores body state.
                GameObject effect =
                    SceneObjectPool<FXObjectPool, FXObject>.Instance.Get("jumpDust", FXObject.FXType.MonkeySkill)
                        .gameObject;
                effect.transform.position = playerRoot.transform.position;

                _currentSequence.Append(GetMainBody().transform.DOMoveZ(目标点.z, 1f).SetEase(Ease.Linear));
                _currentSequence.Insert(0, GetMainBody().transform.DOMoveX(目标点.x, 1f).SetEase(Ease.Linear));
                _currentSequence.Insert(0, GetMainBody().transform.DOMoveY(y + high, 0.5f).SetEase(Ease.OutCirc));
                _currentSequence.Insert(0.5f, GetMainBody().transform.DOMoveY(y, 0.5f).SetEase(Ease.InCirc))
                    .onComplete += () =>
                    {
                        effect = SceneObjectPool<FXObjectPool, FXObject>.Instance
                            .Get("jumpDust", FXObject.FXType.MonkeySkill).gameObject;
                        effect.transform.position = playerRoot.transform.position;
                        ReSetSkillState();
                    };

                break;
            }

            // Horse
            case 1005:
            {
                _currentSequence = DOTween.Sequence();

                // Horse buff: red circle, +3 power and +2 move speed for FocusTime seconds.
                // ReSetSkillState runs immediately, so the character moves normally while buffed.
                // The completion callback reverts the buff and the materials.
                redCircle.gameObject.SetActive(true);
                playerData.Character.PowerLevel += 3;
                playerData.playerObject.APRController.moveSpeed += 2f;

                _currentSequence.AppendInterval(playerData.PlayerSkill.FocusTime);
                ReSetSkillState();

                UpdateReleaseSkillMat();
                _currentSequence.onComplete += () =>
                {
                    redCircle.gameObject.SetActive(false);
                    playerData.Character.PowerLevel -= 3;
                    playerData.playerObject.APRController.moveSpeed -= 2f;
                    RecoverMat();
                };

                break;
            }

            // Hippo
            case 1006:
            {
                var body = GetMainBody().transform;
                var jumpHeight = 5;
                var raduis = 13;
                var startPos = body.position;
                var y = startPos.y + 1;
                // Jumps 13 units forward with a 5-unit arc. A TargetSign marks the landing spot at
                // the start height, and landing plays a sound and explodes there.
                var endPos = body.forward * raduis + startPos;

                var tempTarget = Instantiate(Resources.Load<LifeTimeBehaviour>("TargetSign"));
                tempTarget.transform.position = new Vector3(endPos.x, y - 1, endPos.z);

                _currentSequence = DOTween.Sequence();
                _currentSequence.Append(GetMainBody().transform.DOMoveZ(endPos.z, 1f).SetEase(Ease.Linear));
                _currentSequence.Insert(0, GetMainBody().transform.DOMoveX(endPos.x, 1f).SetEase(Ease.Linear));
                _currentSequence.Insert(0, GetMainBody().transform.DOMoveY(y + jumpHeight, 0.5f).SetEase(Ease.OutCirc));
                _currentSequence.Insert(0.5f, GetMainBody().transform.DOMoveY(y, 0.5f).SetEase(Ease.InCirc))
                    .onComplete += () =>
                    {
                        GameController.instance.audioManager.Play("HippoFart");
                        StartCoroutine(Explode(0));
                    };

                break;
            }

            //Unicorn
            case 1007:
            {
                // After 0.2 s, every other player loses its target. Those within 13 units receive
                // UnicornDebuff and record this character and its ally as their attacker.
                float flashRadius = 13;
                var alertEffect =
                    SceneObjectPool<FXObjectPool, FXObject>.Instance.Get("Flash_Gold", FXObject.FXType.UnicornSkill);
                alertEffect.gameObject.transform.position = playerRoot.transform.position;
                APRController.PlayMotion(1002);

                _currentSequence = DOTween.Sequence();
                _currentSequence.AppendInterval(0.2f);
                _currentSequence.onComplete += () =>
                {
                    foreach (var p in playerManager.GetPlayers())
                    {
                        if (p == playerData)
                        {
                            continue;
                        }

                        var otherRoot = p.playerObject.playerRoot;
                        var targetPos = otherRoot.transform.position;
                        var currentPos = playerRoot.transform.position;
                        var forceV = targetPos - currentPos;
                        forceV.y = 0;
                        forceV.Normalize();

                        forceV.y = 0.7f;
                        forceV.Normalize();
                        forceV.y = Mathf.Sqrt(forceV.x * forceV.x + forceV.z * forceV.z) / 3;

                        var distance = (currentPos - targetPos).magnitude;
                        otherRoot.playerObject.target = null;
                        if (distance <= flashRadius)
                        {
                            otherRoot.playerObject.UnicornDebuff();
                            otherRoot.attacker = this;
                            otherRoot.attackerFaction = ally;
                        }
                    }

                    ReSetSkillState();
                };
                break;
            }
        }
    }

    /// <summary>
    /// For every known skill id, pauses the sequence and invokes its completion callback by hand.
    /// That callback runs the skill's cleanup (buff reverts, ReSetSkillState or Explode), and the
    /// reference is then dropped. An unknown id does nothing.
    /// </summary>
    public void StopSkill()
    {
        switch (playerData.PlayerSkill.ID)
        {
            case 1001:
            {
                _currentSequence?.Pause();
                _currentSequence?.onComplete?.Invoke();
                _currentSequence = null;
                break;
            }

            //Panda
            case 1002:
            {
                _currentSequence?.Pause();
                _currentSequence?.onComplete?.Invoke();
                _currentSequence = null;
                break;
            }

            //Eagle
            case 1003:
            {
                _currentSequence?.Pause();
                _currentSequence?.onComplete?.Invoke();
                _currentSequence = null;

                break;
            }

            //monkey
            case 1004:
            {
                _currentSequence?.Pause();
                _currentSequence?.onComplete?.Invoke();
                _currentSequence = null;
                break;
            }

            //Horse
            case 1005:
            {
                _currentSequence?.Pause();
                _currentSequence?.onComplete?.Invoke();
                _currentSequence = null;

                break;
            }

            //Hippo
            case 1006:
            {
                _currentSequence?.Pause();
                _currentSequence?.onComplete?.Invoke();
                _currentSequence = null;
                break;
            }

            //Unicorn
            case 1007:
            {
                _currentSequence?.Pause();
                _currentSequence?.onComplete?.Invoke();
                _currentSequence = null;
                break;
            }
        }
    }

    /// <summary>
    /// Switches all renderers to the release-skill material when playerRoot provides one.
    /// </summary>
    private void UpdateReleaseSkillMat()
    {
        if (playerRoot.releaseSkillMat)
        {
            UpdateMeshrendererMat(playerRoot.releaseSkillMat);
        }
    }

    /// <summary>
    /// Puts every renderer back on playerRoot.OriginMat.
    /// </summary>
    private void RecoverMat()
    {
        foreach (var item in meshRenderers)
        {
            item.material = playerRoot.OriginMat;
        }
    }

    /// <summary>
    /// Undoes the PlaySkill freeze: re-enables the agent, wakes the main body, resets mass to 2,
    /// removes constraints, zeroes velocity and returns to Normal state.
    /// </summary>
    private void ReSetSkillState()
    {
        agent.enabled = true;
        GetMainBody().WakeUp();
        GetMainBody().mass = 2f;
        GetMainBody().constraints = RigidbodyConstraints.None;
        GetMainBody().velocity = Vector3.zero;
        playerState = Player.PlayerState.Normal;
    }

    /// <summary>
    /// Hits every other player within 10 units after the delay: force 420 within 5 units, 380 from
    /// 5 to 10. All hits share one random hitter id, and each hit player gets a 1-second paralysis.
    /// Body state is restored afterwards.
    /// </summary>
    private IEnumerator Explode(float delay)
    {
        yield return new WaitForSeconds(delay);

        float raduis = 5;

        float fatness = 10;
        int maxrepel = 420;
        int minrepel = 380;
        float hitDuration = 0.5f;
        float hitterUUID = Random.Range(41f, 100000000f);
        float paralysisTime = 1;

        var players = playerManager.GetPlayers();

        var 周边粒子 =
            SceneObjectPool<FXObjectPool, FXObject>.Instance.Get("BodySlam", FXObject.FXType.PandaSkill).gameObject;
        周边粒子.transform.position = playerRoot.transform.position;

        if (players != null)
        {
            foreach (var p in players)
            {
                if (p == playerData)
                {
                    continue;
                }

                var playerRoot = p.playerObject.playerRoot;
                var originP = playerRoot.transform.position;
                var pos = this.playerRoot.transform.position;
                // Builds the push direction: level unit vector, lifted by 0.7 and re-normalized,
                // then y set to a third of the horizontal length. For (1, 0, 0) this gives about
                // (0.819, 0.573, 0), then (0.819, 0.273, 0), or roughly (344, 115, 0) at force
                // 420. A player standing exactly at the centre gets a zero vector.
                var forceV = originP - pos;
                forceV.y = 0;
                forceV.Normalize();

                forceV.y = 0.7f;
                forceV.Normalize();
                forceV.y = Mathf.Sqrt(forceV.x * forceV.x + forceV.z * forceV.z) / 3;

                var distance = (pos - originP).magnitude;
                // Every other player loses its target, including those outside the blast.
                playerRoot.playerObject.target = null;
                if (distance <= raduis)
                    playerRoot.HitWithObject(this, forceV * maxrepel, hitterUUID, hitDuration);
                else if (distance <= raduis * 2)
                    playerRoot.HitWithObject(this, forceV * minrepel, hitterUUID, hitDuration);
                else
                    continue;

                playerRoot.attacker = this;
                playerRoot.attackerFaction = ally;

                playerRoot.Paralyze(paralysisTime, false);

                playerRoot.gameObject.AddComponent<ParalysisEffect>().Apply(playerRoot.playerObject);
            }
        }

        ReSetSkillState();
    }

    /// <summary>
    /// Assigns the same material to every renderer in meshRenderers.
    /// </summary>
    public void UpdateMeshrendererMat(Material mat)
    {
        foreach (var item in meshRenderers)
        {
            item.material = mat;
        }
    }

    #endregion

    #region Combat

    /// <summary>
    /// Allows the first punch on a new opponent at once. After that, a punch is refused until
    /// Update has aged the entry below 0, which takes one frame. Each granted punch restarts the
    /// gate.
    /// </summary>
    public bool Punch(PlayerObject playerObject)
    {
        if (!_punchCoolDown.ContainsKey(playerObject))
        {
            _punchCoolDown[playerObject] = 0.001f;
            return true;
        }
        if (_punchCoolDown[playerObject] >= 0)
        {
            return false;
        }

        _punchCoolDown[playerObject] = 0.001f;
        return true;
    }

    #endregion
}
