/*
 * A floor hexagon that can drop out of the map in two ways. Trigger blocks start a countdown once
 * a player touches them, then call Fall. Blocks that reach Twinkle flash through a colour tween
 * whose end sets Auto and isAutoFall, so Update calls Fall every frame. An optional NavMeshAgent
 * probes for a path to the map's mainHex, and a block without a complete path is sent to Twinkle.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;
using Utils;

public class HexagonBlock : SceneObject
{
    public enum FallType
    {
        None = 0,
        Trigger = 1,
        Auto = 2,
    }

    /// <summary>
    /// Set only when the Twinkle tween finishes; KnockoutMap reads it to skip blocks already
    /// falling.
    /// </summary>
    public bool isAutoFall = false;
    public FallType fallType;
    public float fallTimer = 2f;
    public float twinkleTipTimer = 2f;
    public float fallSppd = 2f;
    public float maxDistance = 10f;
    public NavMeshAgent agent;

    public MeshRenderer Mesh { get; private set; }

    /// <summary>
    /// Start copies the inspector fallTimer here so TriggerFall can restart its countdown.
    /// </summary>
    private float originFallTimer;
    private float originTwinkleTipTimer;

    public bool IsTwinkleing { get; set; } = false;

    private bool isTriggerFall;

    private HexagonBlock targetHex;

    private NavMeshSourceTag navMeshSourceTag;

    private SceneObject currentObject;

    private Vector3 originPos;

    /// <summary>
    /// Makes CheckAccessiblePath call Twinkle only once.
    /// </summary>
    private bool isTwinkle;

    public HexagonBlock GetTarget()
    {
        return targetHex;
    }

    void Awake()
    {
        Mesh = GetComponent<MeshRenderer>();
    }
    protected override void Start()
    {
        rb = GetComponent<Rigidbody>();

        originFallTimer = fallTimer;
        originTwinkleTipTimer = twinkleTipTimer;

        // The block hangs in place until Fall hands it to physics.
        rb.isKinematic = true;
        rb.useGravity = false;

        isAutoFall = false;

        if (navMeshSourceTag == null)
        {
            navMeshSourceTag = GetComponent<NavMeshSourceTag>();
        }

        // Blocks without an agent skip path probing, and originPos keeps its default.
        if (agent == null)
        {
            return;
        }

        originPos = agent.transform.position;
        agent.updateRotation = false;
        if (agent.isOnNavMesh && GameController.instance.CurrentMap)
        {
            agent.SetDestination(GameController.instance.CurrentMap.mainHex.transform.position);
        }
    }

    protected override void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == GameLayer.GetLayer(LayerType.SceneObject) || other.gameObject.layer == GameLayer.GetLayer(LayerType.MajorPlayer))
        {
            SceneObject so = other.GetComponent<SceneObject>();
            if (so is PlayerAPRRoot)
            {
                PlayerAPRRoot playerAPRRoot = so as PlayerAPRRoot;
                if (playerAPRRoot)
                {
                    if (fallType == FallType.Trigger)
                    {
                        Twinkle();
                        isTriggerFall = true;
                    }

                    // The flag is set from IsTwinkleing at the moment of entry and is not
                    // refreshed while the player stays.
                    if (IsTwinkleing)
                    {
                        playerAPRRoot.playerObject.IsDangerous = true;
                    }
                    else
                    {
                        playerAPRRoot.playerObject.IsDangerous = false;
                    }
                }
            }

            // Only the last buff or map object to enter is tracked, and Fall marks it as fallen.
            if (so is BuffObject || so is MapObject)
            {
                currentObject = so;
                currentObject.CurrentHex = this;
            }
        }
        else if (other.gameObject.layer == GameLayer.GetLayer(LayerType.SceneObjectDeathTrigger))
        {
            Destroy(gameObject);
        }
    }

    protected virtual void Update()
    {
        if (fallType == FallType.Trigger)
        {
            TriggerFall();
        }
        else if (fallType == FallType.Auto)
        {
            AutoFall();
            CheckAccessiblePath();
        }
    }

    public void Fall()
    {
        // Gravity takes over, and each call also moves the block down by fallSppd times deltaTime;
        // with fallSppd 2 at 60 fps that is about 0.033 units.
        rb.useGravity = true;
        rb.isKinematic = false;

        float y = transform.position.y;
        y -= Time.deltaTime * fallSppd;
        transform.position = new Vector3(transform.position.x, y, transform.position.z);

        if (currentObject)
        {
            currentObject.IsFalled = true;
        }
    }

    public void Twinkle()
    {
        // rb is assigned in Start, so Twinkle does nothing before then; IsTwinkleing makes later
        // calls do nothing.
        if (rb && !IsTwinkleing)
        {
            navMeshSourceTag.enabled = false;
            IsTwinkleing = true;
            GameController.instance.CurrentMap.fallHexagonBlocks.Remove(this);
            // Three chained stages run 3, 3 and 4 half-second yoyo loops, about 5 seconds in all,
            // resetting to white between stages. Only the last stage's completion switches the
            // block to Auto falling.
            Mesh.material.DOColor(new Color(0.9811321f, 0.9118048f, 0.4396582f, 1), "_Color", 0.5f).SetLoops(3, LoopType.Yoyo)
                .OnComplete(() =>
                {
                    Mesh.material.SetColor("_Color", Color.white);
                    Mesh.material.DOColor(new Color(0.9803922f, 0.7180669f, 0.4392157f, 1), "_Color", 0.5f).SetLoops(3, LoopType.Yoyo)
                    .OnComplete(() =>
                    {
                        Mesh.material.SetColor("_Color", Color.white);
                        Mesh.material.DOColor(new Color(0.9803922f, 0.553372f, 0.4392157f, 1), "_Color", 0.5f).SetLoops(4, LoopType.Yoyo)
                            .OnComplete(() =>
                            {
                                fallType = FallType.Auto;
                                isAutoFall = true;
                            });
                    });
                });
        }
    }

    private void TriggerFall()
    {
        if (!isTriggerFall)
        {
            return;
        }

        if (GameSceneController.instance.CurrentGameState == GameState.End)
        {
            return;
        }

        // With fallTimer 2, the source tag is disabled after about 1 second and Fall runs at 2
        // seconds. The countdown then restarts from originFallTimer, so Fall repeats every 2
        // seconds while isTriggerFall stays set.
        if (fallTimer > 0)
        {
            fallTimer -= Time.deltaTime;
            if (fallTimer < 1f)
            {
                navMeshSourceTag.enabled = false;
            }
        }
        else
        {
            Fall();
            fallTimer = originFallTimer;
        }
    }

    private void AutoFall()
    {
        if (!isAutoFall)
        {
            return;
        }

        Fall();
    }

    private void CheckAccessiblePath()
    {
        if (GameController.instance.GameMode == GameMode.Tutorial)
        {
            return;
        }

        if (isAutoFall)
        {
            return;
        }

        if (agent)
        {
            if (agent.pathStatus == NavMeshPathStatus.PathComplete)
            {
                // A complete path that has come within maxDistance of mainHex warps the agent back
                // to originPos to probe again, so the check repeats while the block stands.
                if (Vector3.Distance(agent.transform.position, GameController.instance.CurrentMap.mainHex.transform.position) <= maxDistance)
                {
                    if (agent.isOnNavMesh && agent.hasPath && agent.isActiveAndEnabled)
                    {
                        agent.Warp(originPos);
                        agent.SetDestination(GameController.instance.CurrentMap.mainHex.transform.position);
                    }
                }
            }
            else
            {
                // Any other path status marks the block as cut off and starts Twinkle, which ends
                // in an auto fall.
                if (!isTwinkle)
                {
                    isTwinkle = true;
                    Twinkle();
                }
            }
        }
    }
}
