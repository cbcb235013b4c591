/*
 * A pooled pickup that grants a timed buff to the player who touches it. It clears that player's
 * target if the target was a buff, then returns itself to the pool. While active, it switches
 * between falling and resting depending on whether ground lies within three units below it.
 */
using UnityEngine;

public class BuffObject : SceneObject
{
    public enum BuffType
    {
        PowerBuff, Gold, SpeedBuff, SkillBuff, HelthPointBuff
    }
    public int provideForce;
    public int provideSpeed;
    public float provideScale = 0.1f;
    public float provideSkillEnergyRadio = 1;
    public float effectiveTimer = 10;
    public BuffType buffType;

    /// <summary>
    /// Seconds to wait before the first ground check.
    /// </summary>
    float delay = 0.1f;
    float originEffectiveTimer;
    private MeshRenderer meshRenderer;

    /// <summary>
    /// Sets rb here because Start is overridden without calling SceneObject.Start.
    /// </summary>
    void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    protected override void Start()
    {
        originEffectiveTimer = effectiveTimer;
        meshRenderer = GetComponent < MeshRenderer >();
    }

    protected override void OnSceneObjectCollision(SceneObject sender, SceneObjectArgs e)
    {
        if (e.sceneObject is PlayerAPRRoot)
        {
            PlayerAPRRoot player = e.sceneObject as PlayerAPRRoot;

            player.GetBuff(provideForce, provideSpeed, effectiveTimer, provideSkillEnergyRadio, buffType);
            
            SceneObject target = player.playerObject.target;
            // The target is cleared whenever it is any BuffObject, not only this one.
            if (target != null && target is BuffObject)
            {
                player.playerObject.target = null;
            }

            // Recycled before the view call; the UI feedback is shown only for the major player.
            SceneObjectPool<BuffObjectPool, BuffObject>.Instance.Recycle(this);
            if(player.playerObject.IsMajor())
            {
                GetPropsView.instance.ShowGetBuffImage(effectiveTimer, buffType);
            }
        }
    }

    protected virtual void Update()
    {
        if (rb)
        {
            // Skips ground checks for the first 0.1 seconds.
            if (delay > 0)
            {
                delay -= Time.deltaTime;
                return;
            }
            // With no ground within three units, physics and gravity drop the object. Otherwise it
            // is held kinematic in place.
            if (!IsGround(3))
            {
                rb.useGravity = true;
                
                rb.isKinematic = false;
            }
            else
            {
                rb.useGravity = false;
                
                rb.isKinematic = true;
            }
        }
    }

    protected virtual bool IsGround(float maxDistance = 3f)
    {
        // Casts straight down from the mesh bounds centre, hitting only the Ground layer.
        // meshRenderer is assigned in Start.
        Ray ray = new Ray(meshRenderer.bounds.center, Vector3.down);
        Debug.DrawRay(meshRenderer.bounds.center, Vector3.down, Color.red);
        return Physics.Raycast(ray, out var hit, maxDistance,1 << GameLayer.GetLayer(LayerType.Ground))
            ? true
            : false;
    }
}
