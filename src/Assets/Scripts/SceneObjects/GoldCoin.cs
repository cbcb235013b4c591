/*
 * A coin that scores for a player who keeps holding it. Pickup attaches it to the player's root,
 * subscribes to OnAttacked and starts CountForScore, which shows one countdown sprite per second.
 * If every sprite is shown, the coin adds to the player's score, clears the player's holding state
 * and is recycled. An attack or a launch drops the coin through RandomLaunch instead.
 * DetectStopping then waits until the coin settles and sets stopped, which is what hasOwner reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
public class GoldCoin: MeleeWeapon
{
	[SerializeField]
	private Vector3 equipPosition = new Vector3(-0.23f, 7.3f, 3f);

	[SerializeField]
	private Vector3 equipRotation = new Vector3(-7, 0, 0);

	[SerializeField]
	private int score = 15;

	[SerializeField]
	private Collider mainCollider;

	[SerializeField]
	private Sprite[] numbers;

	[SerializeField]
	private float holdDuration = 3f;

	PlayerObject user;

	/// <summary>
	/// Starts true, so a fresh coin reports no owner.
	/// </summary>
	protected bool stopped = true;

    bool isHeld;

	protected override void Start()
	{
		weaponData = new GoldCoinData();
		originalParent = transform.parent;
	}

	public override bool hasOwner()
	{
		return !stopped;
	}

	public override bool Pickup(PlayerObject picker, float duration = 0.5F)
	{
		var result = base.Pickup(picker, duration);
		if (result)
		{
			stopped = false;
			user = picker;
			user.playerRoot.OnAttacked += OnAttacked;

			// While held, the body is kinematic and the main collider is off, so the coin follows
			// the player's root.
			triggerBody.isKinematic = true;
			mainCollider.enabled = false;
			transform.parent = picker.playerRoot.gameObject.transform;
			transform.localPosition = equipPosition;
			transform.localRotation = Quaternion.Euler(equipRotation);
            isHeld = true;
			StartCoroutine(CountForScore());
		}
		return result;
	}

	protected virtual IEnumerator CountForScore()
	{
		// The first sprite appears 1.5 s after pickup. With N sprites, the score is paid about 0.5
		// + N seconds after pickup.
		yield return new WaitForSeconds(0.5f);
		
		var duration = 0f;
		var step = 1f;
		var index = 0;
		while (isHeld && index < numbers.Length && user != null)
		{
			yield return new WaitForSeconds(step);
            // A drop during the wait ends the loop with index short of the sprite count, so no
            // score is paid.
            if (!isHeld)
            {
                break;
            }
			if(KOView.instance)
			{
				KOView.instance.DestroyCoinTimerImg();
			}
			if(KOView.instance)
			{
				KOView.instance.ShowGetCoinTimer(numbers[index], user.playerRoot.transform, new Vector3(0, 4f, 0));
			}
			index++;
			
			if (duration > holdDuration)
			{
				break;
			}
		}

        if (index >= numbers.Length)//If effect complete
		{
			user.GetPlayerData().totalScore += score;
			user.hasEquipment = false;
			user.APRController.IsHoldingObject = false;
			user.pickingTime = 0f;
			user.weapon = null;
			user.playerRoot.weapon = null;
			equipped = false;
			user.playerRoot.OnAttacked -= OnAttacked;
			SceneObjectPool<MeleeWeaponPool, MeleeWeapon>.Instance.Recycle(this);
		}
		// This runs whether the coin was scored or dropped.
		user.APRController.KeepStanding();
        stopped = true;
    }

	private void OnAttacked(SceneObject attacker)
	{
		// Unsubscribes before the drop so further attacks on the same player do not start it
		// again.
		user.playerRoot.OnAttacked -= OnAttacked;
        isHeld = false;
		StartCoroutine(RandomLaunch());
		StartCoroutine(DetectStopping());
	}

	public override float Launch(ConfigurableJoint[] aprjoints, Transform launchPosition, Transform target)
	{
		StartCoroutine(RandomLaunch());
        return 1;
	}

	public override float Launch(ConfigurableJoint[] aprjoints, Transform launchPosition, Vector3 direction)
	{
		StartCoroutine(RandomLaunch());
        return 1;
	}

	public virtual IEnumerator RandomLaunch()
	{
		if(user == null)
		{
			yield break;
		}
		user.playerRoot.OnAttacked -= OnAttacked;
		isHeld = false;
		var direction = new Vector3(Random.Range(0, 1f), 0, Random.Range(0, 1f));
		direction.Normalize();
		transform.parent = originalParent;
		triggerBody.isKinematic = false;
		// Waits one frame after unparenting and releasing the body, then clears the holder's
		// weapon state and re-enables the main collider.
		yield return null;
		user.hasEquipment = false;
		mainCollider.enabled = true;
		user.weapon = null;
		user.playerRoot.weapon = null;
		user.pickingTime = 0f;
		equipped = false;
		user.launchCooldown = 0f;
		user.isLaunchingWeapon = false;
		// The former holder stays referenced for one more second after the drop.
		yield return new WaitForSeconds(1f);
		user = null;
	}

	protected virtual IEnumerator DetectStopping()
	{
		var detectionDuration = 0.2f;
		var speed = 0f;
		Debug.Log("Start Detection");
		do
		{
			var initialPosition = transform.position;
			yield return new WaitForSeconds(detectionDuration);
			// The coin is sampled every 0.2 s. For example, moving 0.5 in one sample gives 2.5
			// units per second, which is at or below 3, so the coin counts as stopped.
			speed = (transform.position - initialPosition).magnitude / detectionDuration;
		}while(speed > 3f);
		stopped = true;
		Debug.Log("stop detection");
	}
}
public class GoldCoinData: WeaponData
{
	/// <summary>
	/// One right-hand attack pose lasting 1 second, with 13 joint slots; null slots carry no joint
	/// data.
	/// </summary>
	public GoldCoinData() {
		rightHandAttack.Add(
						new JointData[13]{
							null,
							new JointData(new Quaternion(0.1f, 0, 0, 1f)),
                            new JointData(new Quaternion(0.1f, 0, 0, 1f)),
							new JointData(new Quaternion(1.2f,-1.5f,-0.3f,1f)), //right pectoral
							null,
							new JointData(new Quaternion(-1.2f, -1.5f, 0.3f, 1f)), //left pectoral
							null,
							null,
							null,
							null,
							null,
							null,
							null
						});

		rightHandAttackDuration.Add(1f);
	}
}
