using System.Collections;
using UnityEngine;

/// <summary>
/// Drives a character's active ragdoll (APR): its parts' joints take poses (punch, hit, pick up, throw, skill
/// motions, panic, walking steps) and the whole ragdoll moves through its root body. The parts are children of
/// the root, so moving the root moves the ragdoll. The root body's velocity is the push on the root; the
/// ragdoll carries it at the root's share of the ragdoll's mass, falls where no ground holds it, slides to a
/// stop on the ground and stands still when its own walking ends.
/// </summary>
public class APRController : MonoBehaviour
{
    // Parts in APR order
    private const int Root = 0;
    private const int Body = 1;
    private const int Head = 2;
    private const int UpperRightArm = 3;
    private const int LowerRightArm = 4;
    private const int UpperLeftArm = 5;
    private const int LowerLeftArm = 6;
    private const int UpperRightLeg = 7;
    private const int LowerRightLeg = 8;
    private const int UpperLeftLeg = 9;
    private const int LowerLeftLeg = 10;

    private static readonly string[] PartNames =
    {
        "APR_Root", "APR_Body", "APR_Head",
        "APR_UpperRightArm", "APR_LowerRightArm", "APR_UpperLeftArm", "APR_LowerLeftArm",
        "APR_UpperRightLeg", "APR_LowerRightLeg", "APR_UpperLeftLeg", "APR_LowerLeftLeg",
        "APR_RightFoot", "APR_LeftFoot"
    };

    // Ground and motion
    private const float GroundedDistance = 1f;
    private const float LandHeight = 0.75f;
    private const float GroundProbeLift = 0.5f;
    private const float FarGroundDistance = 500f;
    private const float Gravity = 9.81f;
    private const float GroundFriction = 6f;
    private const float AirDrag = 1.5f;
    private const float MinSpeed = 0.05f;
    private const float DeadZone = 0.01f;

    // Pose timing
    private const float PunchWindUp = 0.12f;
    private const float PunchStrike = 0.18f;
    private const float PunchRest = 0.1f;
    private const float HitRecoverDuration = 0.5f;
    private const float PickReach = 0.25f;
    private const float ThrowWindUp = 0.1f;
    private const float ThrowRelease = 0.15f;
    private const float PanicDuration = 3f;
    private const float PanicSwing = 0.15f;
    private const float StepDuration = 0.2f;
    private const float StepLift = 0.3f;

    private static readonly Quaternion PunchRightWindUpBody = new Quaternion(-0.15f, -0.15f, 0f, 1f);
    private static readonly Quaternion PunchRightWindUpUpper = new Quaternion(-0.62f, -0.51f, 0.02f, 1f);
    private static readonly Quaternion PunchRightWindUpLower = new Quaternion(1.31f, 0.5f, -0.5f, 1f);
    private static readonly Quaternion PunchRightStrikeBody = new Quaternion(-0.15f, 0.15f, 0f, 1f);
    private static readonly Quaternion PunchRightStrikeUpper = new Quaternion(0.74f, 0.04f, 0f, 1f);
    private static readonly Quaternion PunchRightStrikeLower = new Quaternion(0.2f, 0f, 0f, 1f);
    private static readonly Quaternion PunchLeftWindUpBody = new Quaternion(-0.15f, 0.15f, 0f, 1f);
    private static readonly Quaternion PunchLeftWindUpUpper = new Quaternion(0.62f, -0.51f, 0.02f, 1f);
    private static readonly Quaternion PunchLeftWindUpLower = new Quaternion(-1.31f, 0.5f, 0.5f, 1f);
    private static readonly Quaternion PunchLeftStrikeBody = new Quaternion(-0.15f, -0.15f, 0f, 1f);
    private static readonly Quaternion PunchLeftStrikeUpper = new Quaternion(-0.74f, 0.04f, 0f, 1f);
    private static readonly Quaternion PunchLeftStrikeLower = new Quaternion(-0.2f, 0f, 0f, 1f);

    private static readonly Quaternion HitBody = new Quaternion(-0.3f, 0f, 0f, 1f);
    private static readonly Quaternion HitHead = new Quaternion(-0.2f, 0f, 0f, 1f);
    private static readonly Quaternion HitRightUpper = new Quaternion(0.4f, 0.3f, -0.5f, 1f);
    private static readonly Quaternion HitLeftUpper = new Quaternion(-0.4f, 0.3f, 0.5f, 1f);

    private static readonly Quaternion PickBody = new Quaternion(0.35f, 0f, 0f, 1f);
    private static readonly Quaternion PickRightUpper = new Quaternion(0.3f, -0.3f, 0.3f, 1f);
    private static readonly Quaternion PickLeftUpper = new Quaternion(-0.3f, -0.3f, -0.3f, 1f);
    private static readonly Quaternion HoldRightUpper = new Quaternion(-0.6f, -0.3f, 0.3f, 1f);
    private static readonly Quaternion HoldRightLower = new Quaternion(0.3f, 0f, 0f, 1f);
    private static readonly Quaternion HoldLeftUpper = new Quaternion(0.6f, -0.3f, -0.3f, 1f);
    private static readonly Quaternion HoldLeftLower = new Quaternion(-0.3f, 0f, 0f, 1f);

    private static readonly Quaternion ThrowWindUpBody = new Quaternion(-0.2f, 0f, 0f, 1f);
    private static readonly Quaternion ThrowWindUpRightUpper = new Quaternion(-0.9f, -0.3f, 0.3f, 1f);
    private static readonly Quaternion ThrowWindUpLeftUpper = new Quaternion(0.9f, -0.3f, -0.3f, 1f);
    private static readonly Quaternion ThrowReleaseBody = new Quaternion(0.2f, 0f, 0f, 1f);
    private static readonly Quaternion ThrowReleaseRightUpper = new Quaternion(0.2f, -0.3f, 0.3f, 1f);
    private static readonly Quaternion ThrowReleaseLeftUpper = new Quaternion(-0.2f, -0.3f, -0.3f, 1f);

    private static readonly Quaternion PanicRightUpperA = new Quaternion(-1f, 0.4f, 0.6f, 1f);
    private static readonly Quaternion PanicRightLowerA = new Quaternion(0.6f, 0f, 0f, 1f);
    private static readonly Quaternion PanicLeftUpperA = new Quaternion(1f, 0.4f, -0.6f, 1f);
    private static readonly Quaternion PanicLeftLowerA = new Quaternion(-0.6f, 0f, 0f, 1f);
    private static readonly Quaternion PanicHeadA = new Quaternion(0f, 0.3f, 0f, 1f);
    private static readonly Quaternion PanicRightUpperB = new Quaternion(-0.7f, -0.4f, 0.9f, 1f);
    private static readonly Quaternion PanicRightLowerB = new Quaternion(1.2f, 0f, 0f, 1f);
    private static readonly Quaternion PanicLeftUpperB = new Quaternion(0.7f, -0.4f, -0.9f, 1f);
    private static readonly Quaternion PanicLeftLowerB = new Quaternion(-1.2f, 0f, 0f, 1f);
    private static readonly Quaternion PanicHeadB = new Quaternion(0f, -0.3f, 0f, 1f);

    /// <summary>
    /// The parts' bodies in APR order: 0 Root, 1 Body, 2 Head, 3 UpperRightArm, 4 LowerRightArm,
    /// 5 UpperLeftArm, 6 LowerLeftArm, 7 UpperRightLeg, 8 LowerRightLeg, 9 UpperLeftLeg, 10 LowerLeftLeg,
    /// 11 RightFoot, 12 LeftFoot. Left empty, the parts are found by their "APR_" names.
    /// </summary>
    public Rigidbody[] APR_Bodies;

    /// <summary>No own movement, turning or punching while set.</summary>
    public bool stopped;

    /// <summary>Legs take balancing steps while the ragdoll is pushed along the ground.</summary>
    public bool useStepPrediction = true;

    /// <summary>Walking speed added to the velocity the movement calls are given.</summary>
    public float moveSpeed;

    /// <summary>The character may walk.</summary>
    public bool IsWalk = true;

    /// <summary>The arms hold a picked object.</summary>
    public bool IsHoldingObject;

    private Rigidbody[] resolvedBodies;
    private ConfigurableJoint[] joints = new ConfigurableJoint[0];
    private Quaternion[] standPose = new Quaternion[0];
    private ConfigurableJointMotion[] xMotions = new ConfigurableJointMotion[0];
    private ConfigurableJointMotion[] zMotions = new ConfigurableJointMotion[0];

    private bool isRagdoll;
    private int poseVersion;
    private bool punchRight;
    private float punchEndTime;
    private float motionEndTime;
    private float hitRecoverEndTime = -1f;
    private float scriptedMoveEndTime = -1f;

    private float lastDriveTime = -1f;
    private Vector3 lastDriveVelocity;
    private bool hasStood;

    private float stepTimer;
    private bool stepRight;
    private bool legsStepping;

    private void Awake()
    {
        Resolve();
    }

    #region Parts

    public ConfigurableJoint[] GetJoints()
    {
        Resolve();
        return joints;
    }

    public GameObject GetARPHead()
    {
        return GetPart(Head);
    }

    public GameObject GetAPRBody()
    {
        return GetPart(Body);
    }

    private GameObject GetPart(int index)
    {
        Resolve();
        if (APR_Bodies == null || index >= APR_Bodies.Length || APR_Bodies[index] == null)
        {
            return null;
        }
        return APR_Bodies[index].gameObject;
    }

    private Rigidbody GetRoot()
    {
        Resolve();
        if (APR_Bodies == null || APR_Bodies.Length == 0)
        {
            return null;
        }
        return APR_Bodies[Root];
    }

    private void Resolve()
    {
        if (APR_Bodies == null || APR_Bodies.Length == 0)
        {
            Rigidbody[] found = FindParts();
            if (found.Length > 0)
            {
                APR_Bodies = found;
            }
        }
        if (APR_Bodies == null || resolvedBodies == APR_Bodies)
        {
            return;
        }

        resolvedBodies = APR_Bodies;
        int count = APR_Bodies.Length;
        joints = new ConfigurableJoint[count];
        standPose = new Quaternion[count];
        xMotions = new ConfigurableJointMotion[count];
        zMotions = new ConfigurableJointMotion[count];
        for (int i = 0; i < count; i++)
        {
            standPose[i] = new Quaternion(0f, 0f, 0f, 1f);
            xMotions[i] = ConfigurableJointMotion.Limited;
            zMotions[i] = ConfigurableJointMotion.Limited;
            if (APR_Bodies[i] == null)
            {
                continue;
            }
            joints[i] = APR_Bodies[i].GetComponent<ConfigurableJoint>();
            if (joints[i] != null)
            {
                standPose[i] = joints[i].targetRotation;
                xMotions[i] = joints[i].angularXMotion;
                zMotions[i] = joints[i].angularZMotion;
            }
        }
    }

    private Rigidbody[] FindParts()
    {
        Rigidbody[] all = GetComponentsInChildren<Rigidbody>();
        Rigidbody[] parts = new Rigidbody[PartNames.Length];
        int named = 0;
        foreach (Rigidbody body in all)
        {
            for (int i = 0; i < PartNames.Length; i++)
            {
                if (parts[i] == null && body.name == PartNames[i])
                {
                    parts[i] = body;
                    named++;
                    break;
                }
            }
        }
        return named == PartNames.Length ? parts : all;
    }

    #endregion

    #region Ground

    public bool IsGround(float distance)
    {
        Rigidbody root = GetRoot();
        if (root == null)
        {
            return false;
        }
        return Physics.Raycast(root.transform.position, Vector3.down, distance, GroundMask());
    }

    private static int GroundMask()
    {
        return 1 << GameLayer.GetLayer(LayerType.Ground);
    }

    /// <summary>Ground within the distance below the root, probing from a little above it.</summary>
    private static bool FindGround(Vector3 position, float below, out float groundY)
    {
        Ray ray = new Ray(position + Vector3.up * GroundProbeLift, Vector3.down);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, GroundProbeLift + below, GroundMask()))
        {
            groundY = hit.point.y;
            return true;
        }
        groundY = 0f;
        return false;
    }

    #endregion

    #region Movement

    public void PlayerMovement(Vector2 direction, float velocity)
    {
        Drive(new Vector3(direction.x, 0f, direction.y), velocity);
    }

    public void PlayerRotation(Vector2 direction)
    {
        if (stopped || isRagdoll || InHitRecover() || direction.sqrMagnitude < DeadZone * DeadZone)
        {
            return;
        }
        Face(new Vector3(direction.x, 0f, direction.y));
    }

    public void PlayerAIMovement(Vector3 velocity, float speed)
    {
        Drive(new Vector3(velocity.x, 0f, velocity.z), speed);
    }

    /// <summary>Walks the root along the direction at the speed (plus moveSpeed), facing the way it walks.</summary>
    private void Drive(Vector3 direction, float speed)
    {
        Rigidbody root = GetRoot();
        if (root == null || stopped || !IsWalk || isRagdoll || InHitRecover())
        {
            return;
        }

        Vector3 velocity = root.velocity;
        lastDriveTime = Time.time;
        if (direction.sqrMagnitude < DeadZone * DeadZone)
        {
            root.velocity = new Vector3(0f, velocity.y, 0f);
            lastDriveVelocity = Vector3.zero;
            return;
        }

        float actualSpeed = speed + moveSpeed;
        if (actualSpeed < 0f)
        {
            actualSpeed = 0f;
        }
        direction.Normalize();
        Vector3 walk = direction * actualSpeed;
        root.velocity = new Vector3(walk.x, velocity.y, walk.z);
        root.transform.position = root.transform.position + walk * Time.deltaTime;
        lastDriveVelocity = walk;
        Face(direction);
    }

    private void Face(Vector3 direction)
    {
        Rigidbody root = GetRoot();
        direction.y = 0f;
        if (root == null || direction.sqrMagnitude < DeadZone * DeadZone)
        {
            return;
        }
        float yaw = (float)(System.Math.Atan2(direction.x, direction.z) * 180.0 / System.Math.PI);
        root.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
    }

    public IEnumerator MoveTo(Vector3 position, float duration)
    {
        Rigidbody root = GetRoot();
        if (root == null)
        {
            yield break;
        }

        Transform rootTransform = root.transform;
        Vector3 start = rootTransform.position;
        Face(position - start);
        scriptedMoveEndTime = Time.time + duration;
        float elapsed = 0f;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            rootTransform.position = start + (position - start) * Mathf.Clamp01(elapsed / duration);
            yield return null;
        }
        rootTransform.position = position;
        root.velocity = Vector3.zero;
        lastDriveVelocity = Vector3.zero;
    }

    /// <summary>
    /// Carries the root by what pushed it, lets it fall where no ground holds it and stops it on the ground.
    /// Runs after every Update, so a movement call of this frame has already moved the root.
    /// </summary>
    private void LateUpdate()
    {
        Rigidbody root = GetRoot();
        float dt = Time.deltaTime;
        if (root == null || root.isKinematic || dt <= 0f || Time.time <= scriptedMoveEndTime)
        {
            return;
        }

        Transform rootTransform = root.transform;
        Vector3 position = rootTransform.position;
        Vector3 velocity = root.velocity;
        float share = RootShare();
        float groundY;
        bool supported = FindGround(position, GroundedDistance, out groundY);
        if (supported)
        {
            hasStood = true;
        }

        bool driven = lastDriveTime == Time.time;
        Vector3 flat = new Vector3(velocity.x, 0f, velocity.z);
        if (!driven)
        {
            if ((flat - lastDriveVelocity).sqrMagnitude < MinSpeed * MinSpeed)
            {
                // Its own walk is over: the legs stop the body.
                flat = Vector3.zero;
            }
            else
            {
                position = position + flat * (share * dt);
                float keep = 1f - (supported ? GroundFriction : AirDrag) * dt;
                if (keep < 0f)
                {
                    keep = 0f;
                }
                flat = flat * keep;
                if (flat.sqrMagnitude < MinSpeed * MinSpeed)
                {
                    flat = Vector3.zero;
                }
            }
            lastDriveVelocity = Vector3.zero;
        }

        float verticalSpeed = velocity.y;
        bool frozenY = (root.constraints & RigidbodyConstraints.FreezePositionY) != 0;
        if (!frozenY)
        {
            if (supported && verticalSpeed <= 0f)
            {
                verticalSpeed = 0f;
            }
            else if (hasStood || verticalSpeed > 0f || FindGround(position, FarGroundDistance, out groundY))
            {
                if (root.useGravity)
                {
                    verticalSpeed -= Gravity / share * dt;
                }
                float dy = verticalSpeed * share * dt;
                float landY;
                if (dy < 0f && FindGround(position, LandHeight - dy, out landY) && position.y + dy <= landY + LandHeight)
                {
                    float standY = landY + LandHeight;
                    if (standY < position.y)
                    {
                        position.y = standY;
                    }
                    verticalSpeed = 0f;
                    hasStood = true;
                }
                else
                {
                    position.y += dy;
                }
            }
        }

        root.velocity = new Vector3(flat.x, verticalSpeed, flat.z);
        rootTransform.position = position;
        UpdateLegs(driven, flat, supported, dt);
    }

    /// <summary>The root's share of the ragdoll's mass: a push on the root moves the whole ragdoll that much.</summary>
    private float RootShare()
    {
        float total = 0f;
        foreach (Rigidbody body in APR_Bodies)
        {
            if (body != null)
            {
                total += body.mass;
            }
        }
        float rootMass = APR_Bodies[Root].mass;
        if (total <= 0f || rootMass <= 0f)
        {
            return 1f;
        }
        float share = rootMass / total;
        return share > 1f ? 1f : share;
    }

    private void UpdateLegs(bool driven, Vector3 flat, bool supported, float dt)
    {
        bool walking = !isRagdoll && supported && flat.sqrMagnitude > 0.01f && (driven || useStepPrediction);
        if (walking)
        {
            stepTimer -= dt;
            if (stepTimer <= 0f)
            {
                stepTimer = StepDuration;
                stepRight = !stepRight;
                StepPose(stepRight);
                legsStepping = true;
            }
        }
        else if (legsStepping)
        {
            legsStepping = false;
            stepTimer = 0f;
            for (int i = UpperRightLeg; i <= LowerLeftLeg; i++)
            {
                SetTarget(i, StandOf(i));
            }
        }
    }

    private void StepPose(bool right)
    {
        int upper = right ? UpperRightLeg : UpperLeftLeg;
        int lower = right ? LowerRightLeg : LowerLeftLeg;
        int otherUpper = right ? UpperLeftLeg : UpperRightLeg;
        int otherLower = right ? LowerLeftLeg : LowerRightLeg;
        SetTarget(upper, OffsetOf(upper, StepLift));
        SetTarget(lower, OffsetOf(lower, -2f * StepLift));
        SetTarget(otherUpper, OffsetOf(otherUpper, -0.4f * StepLift));
        SetTarget(otherLower, StandOf(otherLower));
    }

    #endregion

    #region Ragdoll

    /// <summary>The joints go limp: no pose holds the parts.</summary>
    public void ActivateRagdoll()
    {
        Resolve();
        isRagdoll = true;
        BeginPose();
        legsStepping = false;
        foreach (ConfigurableJoint joint in joints)
        {
            if (joint != null)
            {
                joint.angularXMotion = ConfigurableJointMotion.Free;
                joint.angularZMotion = ConfigurableJointMotion.Free;
            }
        }
    }

    /// <summary>The joints hold the standing pose again.</summary>
    public void DeactivateRagdoll()
    {
        Resolve();
        isRagdoll = false;
        for (int i = 0; i < joints.Length; i++)
        {
            if (joints[i] != null)
            {
                joints[i].angularXMotion = xMotions[i];
                joints[i].angularZMotion = zMotions[i];
            }
        }
        KeepStanding();
    }

    /// <summary>Back to the standing pose, ending whatever pose was being played.</summary>
    public void KeepStanding()
    {
        BeginPose();
        motionEndTime = 0f;
        StandPose();
    }

    #endregion

    #region Combat

    public void Punch()
    {
        if (stopped || isRagdoll || InHitRecover() || Time.time < punchEndTime || Time.time < motionEndTime)
        {
            return;
        }
        punchRight = !punchRight;
        punchEndTime = Time.time + PunchWindUp + PunchStrike + PunchRest;
        StartCoroutine(PunchRoutine(punchRight, BeginPose()));
    }

    private IEnumerator PunchRoutine(bool right, int version)
    {
        if (right)
        {
            SetTarget(Body, PunchRightWindUpBody);
            SetTarget(UpperRightArm, PunchRightWindUpUpper);
            SetTarget(LowerRightArm, PunchRightWindUpLower);
        }
        else
        {
            SetTarget(Body, PunchLeftWindUpBody);
            SetTarget(UpperLeftArm, PunchLeftWindUpUpper);
            SetTarget(LowerLeftArm, PunchLeftWindUpLower);
        }
        yield return new WaitForSeconds(PunchWindUp);
        if (version != poseVersion)
        {
            yield break;
        }

        if (right)
        {
            SetTarget(Body, PunchRightStrikeBody);
            SetTarget(UpperRightArm, PunchRightStrikeUpper);
            SetTarget(LowerRightArm, PunchRightStrikeLower);
        }
        else
        {
            SetTarget(Body, PunchLeftStrikeBody);
            SetTarget(UpperLeftArm, PunchLeftStrikeUpper);
            SetTarget(LowerLeftArm, PunchLeftStrikeLower);
        }
        yield return new WaitForSeconds(PunchStrike);
        if (version == poseVersion)
        {
            StandPose();
        }
    }

    /// <summary>Took a hit: a short recovery, during which the character neither walks nor punches.</summary>
    public void Hit()
    {
        hitRecoverEndTime = Time.time + HitRecoverDuration;
        if (isRagdoll)
        {
            return;
        }
        StartCoroutine(HitRoutine(BeginPose()));
    }

    public bool InHitRecover()
    {
        return Time.time < hitRecoverEndTime;
    }

    private IEnumerator HitRoutine(int version)
    {
        SetTarget(Body, HitBody);
        SetTarget(Head, HitHead);
        SetTarget(UpperRightArm, HitRightUpper);
        SetTarget(UpperLeftArm, HitLeftUpper);
        while (InHitRecover())
        {
            yield return null;
            if (version != poseVersion)
            {
                yield break;
            }
        }
        StandPose();
    }

    #endregion

    #region Picking up and throwing

    public bool CanDoPickingUp()
    {
        return !IsHoldingObject && !isRagdoll && !stopped;
    }

    public bool TryPickingUp()
    {
        if (!CanDoPickingUp())
        {
            return false;
        }
        IsHoldingObject = true;
        StartCoroutine(PickUpRoutine(BeginPose()));
        return true;
    }

    private IEnumerator PickUpRoutine(int version)
    {
        SetTarget(Body, PickBody);
        SetTarget(UpperRightArm, PickRightUpper);
        SetTarget(UpperLeftArm, PickLeftUpper);
        yield return new WaitForSeconds(PickReach);
        if (version == poseVersion)
        {
            StandPose();
        }
    }

    public void ThrowObject()
    {
        IsHoldingObject = false;
        if (isRagdoll)
        {
            return;
        }
        StartCoroutine(ThrowRoutine(BeginPose()));
    }

    private IEnumerator ThrowRoutine(int version)
    {
        SetTarget(Body, ThrowWindUpBody);
        SetTarget(UpperRightArm, ThrowWindUpRightUpper);
        SetTarget(UpperLeftArm, ThrowWindUpLeftUpper);
        yield return new WaitForSeconds(ThrowWindUp);
        if (version != poseVersion)
        {
            yield break;
        }
        SetTarget(Body, ThrowReleaseBody);
        SetTarget(UpperRightArm, ThrowReleaseRightUpper);
        SetTarget(UpperLeftArm, ThrowReleaseLeftUpper);
        yield return new WaitForSeconds(ThrowRelease);
        if (version == poseVersion)
        {
            StandPose();
        }
    }

    #endregion

    #region Motions

    /// <summary>Plays the skill motion of AprMotionFactory with that id, group by group at their start times.</summary>
    public void PlayMotion(int id)
    {
        Player.AprMotionSequence sequence = Player.AprMotionFactory.GetSequence(id);
        if (sequence == null || isRagdoll)
        {
            return;
        }
        motionEndTime = Time.time + sequence.PlayTime;
        StartCoroutine(MotionRoutine(sequence, BeginPose()));
    }

    private IEnumerator MotionRoutine(Player.AprMotionSequence sequence, int version)
    {
        float start = Time.time;
        foreach (Player.AprMotionGroup group in sequence.Groups)
        {
            while (Time.time - start < group.StartTime)
            {
                yield return null;
                if (version != poseVersion)
                {
                    yield break;
                }
            }
            foreach (Player.JointMotion motion in group.Motions)
            {
                SetTarget(JointIndex(motion.AprJointType), motion.GetTargetRotation());
            }
        }
        while (Time.time - start < sequence.PlayTime)
        {
            yield return null;
            if (version != poseVersion)
            {
                yield break;
            }
        }
        StandPose();
    }

    private static int JointIndex(Player.AprJointType type)
    {
        switch (type)
        {
            case Player.AprJointType.Body:
                return Body;
            case Player.AprJointType.UpperRightArm:
                return UpperRightArm;
            case Player.AprJointType.LowerRightArm:
                return LowerRightArm;
            case Player.AprJointType.UpperLeftArm:
                return UpperLeftArm;
            case Player.AprJointType.LowerLeftArm:
                return LowerLeftArm;
            default:
                return -1;
        }
    }

    /// <summary>Flails the arms and head for a while, then stands again.</summary>
    public IEnumerator PlayPanic()
    {
        int version = BeginPose();
        float end = Time.time + PanicDuration;
        bool swing = false;
        while (Time.time < end)
        {
            if (version != poseVersion || isRagdoll)
            {
                yield break;
            }
            swing = !swing;
            SetTarget(UpperRightArm, swing ? PanicRightUpperA : PanicRightUpperB);
            SetTarget(LowerRightArm, swing ? PanicRightLowerA : PanicRightLowerB);
            SetTarget(UpperLeftArm, swing ? PanicLeftUpperA : PanicLeftUpperB);
            SetTarget(LowerLeftArm, swing ? PanicLeftLowerA : PanicLeftLowerB);
            SetTarget(Head, swing ? PanicHeadA : PanicHeadB);
            yield return new WaitForSeconds(PanicSwing);
        }
        if (version == poseVersion)
        {
            StandPose();
        }
    }

    #endregion

    #region Poses

    /// <summary>Starts a new pose: a pose still being played stops at its next step.</summary>
    private int BeginPose()
    {
        poseVersion++;
        return poseVersion;
    }

    private void StandPose()
    {
        Resolve();
        for (int i = 0; i < joints.Length; i++)
        {
            SetTarget(i, standPose[i]);
        }
        if (IsHoldingObject)
        {
            SetTarget(UpperRightArm, HoldRightUpper);
            SetTarget(LowerRightArm, HoldRightLower);
            SetTarget(UpperLeftArm, HoldLeftUpper);
            SetTarget(LowerLeftArm, HoldLeftLower);
        }
    }

    private void SetTarget(int index, Quaternion rotation)
    {
        Resolve();
        if (index >= 0 && index < joints.Length && joints[index] != null)
        {
            joints[index].targetRotation = rotation;
        }
    }

    private Quaternion StandOf(int index)
    {
        return index < standPose.Length ? standPose[index] : new Quaternion(0f, 0f, 0f, 1f);
    }

    private Quaternion OffsetOf(int index, float x)
    {
        Quaternion stand = StandOf(index);
        return new Quaternion(stand.x + x, stand.y, stand.z, stand.w);
    }

    #endregion
}
