/*
 * Makes a prop act as a hittable player root: Start renames it APR_Root and sets its mass, so the
 * hit code in MapObject and Missile treats it like a player of side 0. A hit shoves the rigidbody
 * with a fixed-size impulse away from the hitter instead of using the force passed in. On start it
 * may also spawn one random prop from the matching object pool above itself. Most player
 * behaviours are overridden with empty methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public sealed class Obstacle : PlayerAPRRoot
{
    /// <summary>
    /// When the hitter's position is known, only the magnitude sets the hit strength; the default
    /// is about 21213.
    /// </summary>
    [SerializeField] private Vector3 projectileForce = new Vector3(15000, 0, 15000);
    /// <summary>
    /// Applied to the rigidbody in Start; with Impulse mode, a hit of 21213 changes the speed by
    /// about 21213 / 2000 ≈ 10.6 units per second.
    /// </summary>
    [SerializeField] private float mass = 2000f;
    /// <summary>
    /// Per-hitter overrides, matched by name substring in either direction, and consulted only when
    /// a hitter name is passed to Shake.
    /// </summary>
    [SerializeField] private ProjectileSetting[] settings;
    
    [Serializable]
    private class ProjectileSetting
    {
        public string name;
        public float force;
    }

    [SerializeField] private List<Prop> props;
    [Serializable]
    private class Prop
    {
        public GameObject prop;
    }

    /// <summary>
    /// Passed to GameUtility.GetProbability to decide whether anything drops at all.
    /// </summary>
    [SerializeField] private int propDropoutProbability;

    private BoxCollider boxCollider;
    private Rigidbody rigidBody;
    private object zero;
    private MeshRenderer meshRenderer;

    /// <summary>
    /// Always reports side 0 and ignores assignments, so objects thrown by side 0 skip it and every
    /// other side hits it.
    /// </summary>
    public override int ally { get => 0; set => zero = null; }

    protected sealed override void Start()
    {
        boxCollider = gameObject.GetComponent<BoxCollider>();
        rigidBody = gameObject.GetComponent<Rigidbody>();
        // The APR_Root name is what MapObject and Missile look for when they resolve a hit target.
        gameObject.name = "APR_Root";
        rigidBody.mass = mass;

        meshRenderer = GetComponent<MeshRenderer>();

        DropOutProps();
    }

    /// <summary>
    /// The force, id and duration arguments are not used; only the caller's position matters, and a
    /// caller that is not a MonoBehaviour leaves the direction at zero.
    /// </summary>
    public override void HitWithObject(object caller, Vector3 force, float hitterUUID, float duration)
    {
        string hitter = null;
        Vector3 direction = Vector3.zero;

        if (caller is MonoBehaviour)
        {
            direction = transform.position - ((MonoBehaviour)caller).gameObject.transform.position;
            direction.y = 0;
            direction.Normalize();
        }

        Shake(hitter, direction);
    }

    /// <summary>
    /// A known direction gets the full projectileForce magnitude along it; a zero direction falls
    /// back to projectileForce as it stands.
    /// </summary>
    private void Shake(string hitter, Vector3 direction)
    {
        Vector3 force = projectileForce;
        if(direction != Vector3.zero)
        {
            force = direction * projectileForce.magnitude;
        } else
        {
            direction = projectileForce.normalized;
        }
        if (hitter != null)
        {
            for (int i = 0; i < settings.Length; i++)
            {
                if (settings[i].name.Contains(hitter) || hitter.Contains(settings[i].name))
                {
                    force = settings[i].force * direction;
                    break;
                }
            }
        }

        Debug.Log("************** force: " + force + "**********************");
        rigidBody.AddForce(force, ForceMode.Impulse);
    }

    /// <summary>
    /// Picks one prop uniformly from props, since Random.Range with int bounds excludes Count, and
    /// checks its components in the order MapObject, BuffObject, MeleeWeapon. The first match maps
    /// its type to a pool key and spawns that instance 10 units above the obstacle, and Gold drops
    /// use the Star variants in Knockout mode.
    /// </summary>
    private void DropOutProps()
    {
        if (!GameUtility.GetProbability(propDropoutProbability))
        { 
            return;
        }
        if(props.Count <= 0)
        {
            return;
        }
        string name = "";
        int index = UnityEngine.Random.Range(0, props.Count);
        Prop prop = props[index];
        MapObject mapObject;
        if (prop.prop.TryGetComponent(out mapObject))
        {
            switch (mapObject.mapObjectType)
            {
                case MapObject.MapObjectType.Pickable:
                    name = "Pickable";
                    break;
                case MapObject.MapObjectType.Bomb:
                    name = "Bomb";
                    break;
                case MapObject.MapObjectType.EggBomb:
                    break;
                case MapObject.MapObjectType.Missile:
                    name = "Missile";
                    break;
                default:
                    throw new System.AggregateException();
            }
            GameObject dropped = SceneObjectPool<MapObjectPool, MapObject>.Instance.Get(name, mapObject.mapObjectType).gameObject;
            dropped.transform.localPosition = new Vector3(transform.position.x, transform.position.y + 10, transform.position.z);
            return;
        }

        BuffObject buff;
        if (prop.prop.TryGetComponent(out buff))
        {
            // Big is also the gold type passed to the pool for buffs that are not gold.
            GoldBuff.GoldType goldType = GoldBuff.GoldType.Big;
            switch (buff.buffType)
            {
                case BuffObject.BuffType.PowerBuff:
                    name = "PowerBuffObject";
                    break;
                case BuffObject.BuffType.Gold:
                    goldType = ((GoldBuff)buff).goldType;
                    if(goldType == GoldBuff.GoldType.Big)
                    {
                        name = "Gold_Big";
                        if(GameController.instance && GameController.instance.GameMode == GameMode.Knockout)
                        {
                            name = "Gold_BigStar";
                        }
                    } else if(goldType == GoldBuff.GoldType.Small)
                    {
                        name = "Gold_Small";
                        if (GameController.instance && GameController.instance.GameMode == GameMode.Knockout)
                        {
                            name = "Gold_SmallStar";
                        }
                    }
                    
                    break;
                case BuffObject.BuffType.SpeedBuff:
                    name = "SpeedBuffObject";
                    break;
                case BuffObject.BuffType.SkillBuff:
                    name = "SkillBuffObject";
                    break;
            }
            
            GameObject dropped = SceneObjectPool<BuffObjectPool, BuffObject>.Instance.Get(name, buff.buffType, goldType).gameObject;
            dropped.transform.localPosition = new Vector3(transform.position.x, transform.position.y + 10, transform.position.z);
            return;
        }
        MeleeWeapon weapon;
        if(prop.prop.TryGetComponent(out weapon))
        {
            switch (weapon.meleeWeaponType)
            {
                case MeleeWeapon.MeleeWeaponType.Plunger:
                    name = "Plungers/Plunger";
                    break;
                case MeleeWeapon.MeleeWeaponType.GoldEgg:
                    break;
                
            }
            GameObject dropped = SceneObjectPool<MeleeWeaponPool, MeleeWeapon>.Instance.Get(name, weapon.meleeWeaponType).gameObject;
            dropped.transform.localPosition = new Vector3(transform.position.x, transform.position.y + 10, transform.position.z);
            return;
        }
    }

    /// <summary>
    /// These empty overrides make the obstacle skip player behaviour: it never updates, picks up,
    /// throws, takes buffs or plays hit effects.
    /// </summary>
    public override void ResetStunFXTransform() { }

    protected override void OnTriggerStay(Collider other) { }
    public override void LaunchPickedObject(Vector3 launchPosition, Transform target) { }

    public override void LaunchPickedObject(Vector3 launchPosition, Vector3 direction) { }
    public override void PlayHitEffect() { }

    public override void GetBuff(int provideForce, int provideSpeed, float effectiveTimer, float provideSkillEnergyRadio, BuffObject.BuffType buffType) { }

    public override void AddForce(SceneObject sender, SceneObject collisionObject) { }

    protected override void Update() { }

    protected override void OnTriggerEnter(Collider other) { }
}
