/*
 * Runs a throwable bomb from pickup to detonation and back into the map object pool. When a major
 * player picks the bomb up, the main camera zooms out, and the box collider becomes a trigger.
 * Launch scales the detection radius by the thrower's explosion bonus and starts a coroutine. That
 * coroutine moves the bomb, hands it to physics, counts down the fuse and makes the material blink
 * near the end. When the fuse runs out, the bomb arms its BombTrigger, detonates it, undoes the
 * camera zoom and recycles itself. OnEnable and OnDisable restore the radius, collider and colour
 * so a reused bomb starts from its defaults.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

public class Bomb: MapObject
{
	[SerializeField] float bombTimer = 2f;

	[SerializeField] float cameraSmoothTime = 1f;

	[SerializeField] float zoomLevel = 2f;

	[HideInSubClass]
	public float upOffset = 0.2f;

	public BombTrigger bombTrigger;

	[HideInSubClass]
	public SphereCollider detectionTrigger;

	[SerializeField]
	BoxCollider boxCollider;

	public MeshRenderer meshRenderer;

	Color originMatColor;

	[HideInSubClass]
	public float twinkleTimer;

	bool isTwinkle;

	Vector3 playerCamOffset;

	bool isSmoothing;

	protected ZoomCamera zoomCamera;

	[HideInSubClass]
	public bool excludeAlly;

	/// <summary>
	/// Set when Pickup zooms the camera out for a major player. Detonation or OnDisable, whichever
	/// comes first, zooms back in and clears it, so the zoom is undone only once.
	/// </summary>
	bool calledCameraZoomAndNotDone;

	private float defaultTriggerRadius;

	protected bool isFirstTriggerGround;

	protected virtual void Awake()
	{
		if(detectionTrigger)
		{
			// Captured once so OnEnable can undo the bonus that Launch multiplies into the radius
			// each time a pooled bomb is thrown.
			defaultTriggerRadius = detectionTrigger.radius;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (this.detectionTrigger != null)//Reset explosion radius
		{
			this.detectionTrigger.radius = defaultTriggerRadius;
		}

		if(boxCollider)
		{
			boxCollider.isTrigger = false;
		}
	}

	protected override void OnDisable()
	{
		if(calledCameraZoomAndNotDone && zoomCamera != null)
		{
			zoomCamera.ZoomIn();
			calledCameraZoomAndNotDone = false;
		}
		base.OnDisable();
		RecoverMaterialColor();
		if(boxCollider)
		{
			boxCollider.isTrigger = false;
		}
	}

	protected override void Start()
	{
		base.Start();
		// Cached so RecoverMaterialColor can restore this colour after the red blink tween.
		originMatColor = meshRenderer.material.GetColor("_Color");
	}

	protected override IEnumerator EnablePhysics(Vector3 launchPosition, Transform target)
	{
		var countDown = 0.1f;

		var pickable = triggerBody.gameObject.transform;
		// The aim is given a fixed climb. With the default upOffset, a flat (1,0,0) becomes
		// (1,0.2,0), which normalizes to about (0.98,0.20,0).
		var direction = target.position - launchPosition;
		direction.Normalize();
		direction.y = upOffset;
		direction.Normalize();
		// For the first 0.1 s the body is kinematic and moved by hand along the aim at
		// launchSpeed. After that it is released with an impulse of the same size.
		triggerBody.isKinematic = true;
		while (countDown > 0f)
		{
			countDown -= Time.deltaTime;
			yield return null;
			pickable.position += direction * launchSpeed * Time.deltaTime;
		}


		triggerBody.isKinematic = false;
		triggerBody.AddForce(direction * launchSpeed, ForceMode.Impulse);
		EnablePhysicsColliders(true);

		var remainingTime = bombTimer;

		while (remainingTime > 0f)
		{
			yield return null;
			remainingTime -= Time.deltaTime;
			// Twinkle only starts its tween on the first call, so the later calls during the last
			// twinkleTimer seconds do nothing.
			if (remainingTime <= twinkleTimer)
			{
				Twinkle();
			}
		}

		owned = false;
		// The trigger's random number is copied onto the bomb, and the bomb's ally becomes the
		// faction credited for the blast.
		this.magicNumber = bombTrigger.magicNumber;
		bombTrigger.faction = this.ally;
		bombTrigger.Detonate();

		if (this.picker && this.picker.IsMajor() && calledCameraZoomAndNotDone)
		{
			zoomCamera.ZoomIn();
			calledCameraZoomAndNotDone = false;
		}
		// MagicRecycle is virtual, so subclasses can change where a spent bomb goes.
		MagicRecycle();
	}

	protected override IEnumerator EnablePhysicsDir(Vector3 launchPosition, Vector3 direction)
	{
		direction.Normalize();
		direction.y = upOffset;
		direction.Normalize();

		triggerBody.isKinematic = true;
		var countDown = 0.1f;
		while (countDown > 0f)
		{
			yield return null;
			countDown -= Time.deltaTime;
			transform.position += direction * launchSpeed * Time.deltaTime;
		}

		triggerBody.isKinematic = false;
		triggerBody.AddForce(direction * launchSpeed, ForceMode.Impulse);

		EnablePhysicsColliders(true);

		var remainingTime = bombTimer;

		while (remainingTime > 0f)
		{
			yield return null;
			remainingTime -= Time.deltaTime;
			if (remainingTime <= twinkleTimer)
			{
				Twinkle();
			}
		}

		owned = false;
		this.magicNumber = bombTrigger.magicNumber;
		bombTrigger.faction = this.ally;
		bombTrigger.Detonate();

		if (this.picker.IsMajor())
		{
			if (calledCameraZoomAndNotDone)
			{
				zoomCamera.ZoomIn();
				calledCameraZoomAndNotDone = false;
			}
		}

		MagicRecycle();
	}

	protected virtual void MagicRecycle()
	{
		SceneObjectPool<MapObjectPool, MapObject>.Instance.Recycle(this);
	}

	public override void Pickup(PlayerObject picker, float duration = .5f)
	{
		base.Pickup(picker, duration);
		if (picker.IsMajor())
		{
			zoomCamera = Camera.main.gameObject.GetComponent<ZoomCamera>();
			zoomCamera.ZoomOut(picker, zoomLevel, cameraSmoothTime);
			calledCameraZoomAndNotDone = true;
		}
		if(boxCollider)
		{
			boxCollider.isTrigger = true;
		}
	}

	public override void Launch(Vector3 launchPosition, Transform target)
	{
		// A second targeted Launch on the same bomb is ignored.
		if (launched)
		{
			return;
		}
		if (this.detectionTrigger != null)//Scale explosion radius
        {
			// The bonus is a fraction. For example, radius 3 with ExplosionRadiusBonus 0.5 becomes
			// 3 × 1.5 = 4.5. OnEnable puts the default back, so the bonus does not compound across
			// reuses.
			detectionTrigger.radius *= (1 + picker.equipmentBonus.ExplosionRadiusBonus);
		}
		owned = false;
		launchTime = Time.time;
		launched = true;
		launchPosition.y += launchHeight;
		center.transform.parent = originalParent;
		
		// Unity cannot start a coroutine on an inactive object, so the fuse only runs while the
		// bomb is active.
		if(this.gameObject.activeSelf)
		{
			StartCoroutine(EnablePhysics(launchPosition, target));
		}

		if(boxCollider)
		{
			boxCollider.isTrigger = true;
		}
	}

	public override void Launch(Vector3 launchPosition, Vector3 direction)
	{
		if(detectionTrigger != null)
        {
			detectionTrigger.radius *= (1 + picker.equipmentBonus.ExplosionRadiusBonus);
		}
		base.Launch(launchPosition, direction);
		launched = true;

		if(boxCollider)
		{
			boxCollider.isTrigger = true;
		}
	}

	TweenerCore<Color, Color, ColorOptions> tweenerCore;
	void Twinkle()
	{
		if(!isTwinkle)
		{
			// Yoyo loops swing the colour between the original and red every 0.5 s, with no end,
			// until RecoverMaterialColor kills the tween.
			tweenerCore = meshRenderer.material.DOColor(Color.red, "_Color", 0.5f).SetLoops(-1, LoopType.Yoyo);
			isTwinkle = true;
		}
	}

	void RecoverMaterialColor()
	{
		tweenerCore.Kill();
		meshRenderer.material.SetColor("_Color", originMatColor);
		isTwinkle = false;
	}

	protected override void OnTriggerEnter(Collider other) 
	{
		// Falling into a death trigger recycles the bomb without detonating it.
		if (other.gameObject.layer == GameLayer.GetLayer(LayerType.SceneObjectDeathTrigger))
		{
			MagicRecycle();
		}
		else if(other.gameObject.layer == GameLayer.GetLayer(LayerType.Ground) && !isFirstTriggerGround)
		{
			// Only the first ground contact zeroes the velocity of both bodies.
			isFirstTriggerGround = true;
			rb.velocity = Vector3.zero;
			triggerBody.velocity = Vector3.zero;
		}
	}
}
