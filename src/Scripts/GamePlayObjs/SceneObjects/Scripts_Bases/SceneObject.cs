/*
 * Base for scene objects, tracking the last attacker, the hexagon tile underneath and whether the
 * object has fallen. Trigger contacts with a player raise OnSceneObjectCollision, which by default
 * calls AddForce; subclasses override either step. Contact with a Ground trigger updates
 * CurrentHex, and on Normal mode that update repeats every frame of overlap.
 */
using System;
using UnityEngine;

public class SceneObject : MonoBehaviour
{
    protected SceneObject _target;
    protected int _attackerFaction = 0;
    public Rigidbody rb;

    public bool isDied { get; set; }

    public SceneObject target
    {
        get => _target;
        set => _target = value;
    }

    public virtual int attackerFaction
    {
        get => _attackerFaction;
        set => _attackerFaction = value;
    }

    public HexagonBlock CurrentHex { get; set; }
    public bool IsFalled { get; set; }

    public virtual SceneObject attacker{ get; set; }
    public virtual int ally { get; set; }

    /// <summary>
    /// Subclasses that override Start without calling this must assign rb themselves.
    /// </summary>
    protected virtual void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
    }

    protected virtual void OnCollisionExit(Collision collision)
    {
    }

    public virtual string GetObjectType()
    {
        return "SceneObject";
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        // 攻击者对象
        if (other.gameObject.layer == GameLayer.GetLayer(LayerType.SceneObject) ||
            other.gameObject.layer == GameLayer.GetLayer(LayerType.MajorPlayer))
        {
            SceneObject sceneObject = other.gameObject.GetComponent<SceneObject>();
            if (sceneObject)
            {
                // Any SceneObject on these layers becomes the attacker, but only a player raises
                // the collision.
                attacker = sceneObject;
                if (sceneObject is PlayerAPRRoot)
                {
                    PlayerAPRRoot root = sceneObject as PlayerAPRRoot;
                    // 攻击者的阵营
                    attacker.ally = root.ally;
                    
                    OnSceneObjectCollision(this, new SceneObjectArgs(root));
                }
            }
        }
        // 场地碰撞
        else if (other.gameObject.layer == GameLayer.GetLayer(LayerType.Ground))
        {
            HexagonBlock hex = other.GetComponent<HexagonBlock>();
            if (hex)
            {
                CurrentHex = hex;
            }
        }
        else if (other.gameObject.layer == GameLayer.GetLayer(LayerType.SceneObjectDeathTrigger))
        {
            // Only set to true here.
            IsFalled = true;
        }
    }

    protected virtual void OnTriggerStay(Collider other)
    {
        // Continuous tile tracking happens only in Normal mode; other modes rely on the entry
        // event above.
        if (GameController.instance && GameController.instance.GameMode == GameMode.Normal)
        {
            // 场地碰撞
            if (other.gameObject.layer == GameLayer.GetLayer(LayerType.Ground))
            {
                HexagonBlock hex = other.GetComponent<HexagonBlock>();
                if (hex)
                {
                    CurrentHex = hex;
                }
            }
        }
    }

    protected virtual void OnSceneObjectCollision(SceneObject sender, SceneObjectArgs e)
    {
        AddForce(sender, e.sceneObject);
    }

    public virtual void AddForce(SceneObject sender, SceneObject collisionObject)
    {
    }

    /// <summary>
    /// The default treats objects as always grounded.
    /// </summary>
    public virtual bool IsGrounded()
    {
        return true;
    }
}

/// <summary>
/// Carries the other party of a collision to OnSceneObjectCollision.
/// </summary>
public class SceneObjectArgs:EventArgs
{
    public readonly SceneObject sceneObject;

    public SceneObjectArgs(SceneObject sceneObject)
    {
        this.sceneObject = sceneObject;
    }
}
