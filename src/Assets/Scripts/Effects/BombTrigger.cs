/*
 * Applies a bomb's blast to the players inside its trigger volume. OnTriggerStay and OnTriggerExit
 * keep a list of PlayerAPRRoot objects in range until the bomb explodes. Detonate, called by Bomb
 * when its fuse ends, spawns the pooled explosion effect. It then gives every listed player a
 * knockback scaled by distance, plus paralysis. OnEnable clears the list, the faction and the
 * exploded flag, and re-enables the colliders, so a pooled bomb starts fresh.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Will get triggered when attached to the collider with
/// isTrigger set to true getting triggered,
/// </summary>
public class BombTrigger: MonoBehaviour
{
	[SerializeField]
	private GameObject bombEffectPrefab;

	[SerializeField] protected float explosionForce = 280f;   //The physical force the hit gives to character

	[SerializeField] float paralysisEffectDuration = 1f;

	protected float impactDuration = 0.5f;     //Duration of animation

	[SerializeField]
	protected Bomb theBomb;
	List<PlayerAPRRoot> players = new List<PlayerAPRRoot>();

	float explosionRadius = -1f;

	public float magicNumber;

	public int faction = 0;

	Collider[] colliders;

    public bool exploded { get; protected set; }

    private void OnEnable()
    {
        exploded = false;
        faction = 0;
        players.Clear();
        if(colliders != null && colliders.Length > 0)
        {
			foreach(var collider in colliders)
            {
				collider.enabled = true;
            }
        }
    }

    protected void Start()
	{
		// Picked once per instance. Bomb copies it before detonation, and it is passed with every
		// hit.
		magicNumber = UnityEngine.Random.Range(41f, 100000000f);
		Collider[] componets = this.gameObject.GetComponents<Collider>();
		//Find the explostion collider that is a trigger, used for hurting player and other objects
		for (int i = 0; i < componets.Length; i++)
		{
			// The first trigger collider on this object is read as the blast sphere. If none
			// exists, explosionRadius keeps the -1 sentinel and an error is logged.
			if (componets[i].isTrigger)
			{
				var collider = componets[i] as SphereCollider;
				this.explosionRadius = collider.radius;
				break;
			}
		}//END for()
		if (this.explosionRadius == -1)
		{
			Debug.LogError("unable to find detonation collider on bomb");
		}

		colliders = GetComponents<Collider>();
	}

	public virtual void Detonate()
	{
		// The exploded flag limits the effect and the hits to one blast per enable.
		if (exploded)
		{
			return;
		}
		exploded = true;
		var explosionFX = SceneObjectPool<FXObjectPool, FXObject>.Instance.Get("FX_CloudExplosionYellow", FXObject.FXType.Bomb);
		explosionFX.gameObject.transform.position = this.gameObject.transform.position;
		DelayedDetonation();
	}

	void DelayedDetonation()
	{
		for (int i = 0; i < this.players.Count; ++i)
		{
			var player = this.players[i];
			if (player)
			{
				// With excludeAlly set on the bomb, players on the bomb's own ally are skipped.
				if(theBomb.excludeAlly && theBomb.ally == player.ally)
				{
					continue;
				}
				// The push points away from the centre with a shallow lift. For a player along +x,
				// (1,0,0) becomes (1,0.7,0), normalized to about (0.82,0.57,0), and then y is set
				// to 0.82/3 ≈ 0.27. A player directly above the centre ends with a zero vector.
				var direction = player.transform.position - this.transform.position;
				direction.y = 0;
				direction.Normalize();
				direction.y = 0.7f;
				direction.Normalize();
				direction.y = Mathf.Sqrt(direction.x * direction.x + direction.z * direction.z) / 3f;
				var distance = (this.transform.position - this.players[i].transform.position).magnitude;
				if(players[i].playerObject != null)
				{
					players[i].playerObject.target = null;
				}
				// Force falls off in three bands. With radius 4 and force 280, a player 3.5 away
				// (beyond 3) gets 280 × 0.41 ≈ 115, one 2 away (beyond 1.4) gets about 199, and a
				// closer one gets the full 280.
				if (distance > 0.75f * this.explosionRadius)
				{
					this.players[i].HitWithObject(this, direction * this.explosionForce * 0.41f, this.magicNumber, this.impactDuration); //Hit the character
				}
				else if (distance > 0.35f * this.explosionRadius)
				{
					this.players[i].HitWithObject(this, direction * this.explosionForce * 0.71f, this.magicNumber, this.impactDuration); //Hit the character
				}
				else
				{
					this.players[i].HitWithObject(this, direction * this.explosionForce, this.magicNumber, this.impactDuration); //Hit the character
				}

				// Only players with a playerObject record the bomb as their attacker and get
				// paralyzed.
				if(players[i].playerObject != null)
				{
					players[i].attacker = theBomb;
					players[i].attackerFaction = faction;
					players[i].Paralyze(paralysisEffectDuration, false);
					players[i].gameObject.AddComponent<ParalysisEffect>().Apply(players[i].playerObject, 1);
				}
			}
		}
	}

	protected virtual void OnTriggerExit(Collider other) 
	{
		// Once exploded, the list is frozen, so exits after the blast change nothing.
		if(exploded)
		{
			return;
		}
		// Players are only removed when the exiting collider is on one of these three layers.
		if (other.gameObject.layer == GameLayer.GetLayer(LayerType.SceneObject) 
		|| other.gameObject.layer == GameLayer.GetLayer(LayerType.MajorPlayer) 
		|| other.gameObject.layer == GameLayer.GetLayer(LayerType.Obstacle))
		{
			SceneObject other_player = other.gameObject.GetComponent<SceneObject>();
			if (other_player is PlayerAPRRoot)
			{
				PlayerAPRRoot other_apr = other_player as PlayerAPRRoot;
				if (this.players.Contains(other_apr))
				{
					this.players.Remove(other_apr);
				}
			}
		}
	}

	protected virtual void OnTriggerStay(Collider other)
	{
		// Stay runs every physics step while a player overlaps, and Contains keeps each player
		// listed once.
		if(exploded)
		{
			return;
		}
		SceneObject other_player = other.gameObject.GetComponent<SceneObject>();
		if (other_player is PlayerAPRRoot)
		{
			PlayerAPRRoot other_apr = other_player as PlayerAPRRoot;
			if (!this.players.Contains(other_apr))
			{
				this.players.Add(other_apr);
			}
		}
	}
}
