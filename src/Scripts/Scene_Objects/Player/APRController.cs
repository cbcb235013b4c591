using System.Collections;
using UnityEngine;

/// <summary>
/// Drives a character's active ragdoll (APR): its parts' joints take poses (punch, hit, pick up, throw, skill
/// motions, panic) and the whole ragdoll moves through its root body. The parts are children of the root, so
/// moving the root moves the ragdoll. A push on the root body (its velocity) carries the ragdoll at the root's
/// share of the ragdoll's mass; the ragdoll falls where no ground holds it and slides to a stop on the ground.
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

    // Ground and motion
    private const float StandHeight = 0.75f;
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

    /// <summary>
    /// Each punch is two steps, wind-up then strike. After the strike's hold the stand pose
    /// returns; PunchRest only lengthens busyEndTime in Punch.
    /// </summary>
    private static readonly Pose[] PunchRight =
    {
        new Pose(PunchWindUp, (Body, Q(-0.15f, -0.15f, 0f)), (UpperRightArm, Q(-0.62f, -0.51f, 0.02f)), (LowerRightArm, Q(1.31f, 0.5f, -0.5f))),
        new Pose(PunchStrike, (Body, Q(-0.15f, 0.15f, 0f)), (UpperRightArm, Q(0.74f, 0.04f, 0f)), (LowerRightArm, Q(0.2f, 0f, 0f)))
    };

    private static readonly Pose[] PunchLeft =
    {
        new Pose(PunchWindUp, (Body, Q(-0.15f, 0.15f, 0f)), (UpperLeftArm, Q(0.62f, -0.51f, 0.02f)), (LowerLeftArm, Q(-1.31f, 0.5f, 0.5f))),
        new Pose(PunchStrike, (Body, Q(-0.15f, -0.15f, 0f)), (UpperLeftArm, Q(-0.74f, 0.04f, 0f)), (LowerLeftArm, Q(-0.2f, 0f, 0f)))
    };

    /// <summary>
    /// Held for HitRecoverDuration, as long as the window in which CanAct is false.
    /// </summary>
    private static readonly Pose HitPose = new Pose(HitRecoverDuration,
        (Body, Q(-0.3f, 0f, 0f)), (Head, Q(-0.2f, 0f, 0f)), (UpperRightArm, Q(0.4f, 0.3f, -0.5f)), (UpperLeftArm, Q(-0.4f, 0.3f, 0.5f)));

    private static readonly Pose PickPose = new Pose(PickReach,
        (Body, Q(0.35f, 0f, 0f)), (UpperRightArm, Q(0.3f, -0.3f, 0.3f)), (UpperLeftArm, Q(-0.3f, -0.3f, -0.3f)));

    /// <summary>
    /// Its hold is never waited on: only StandPose applies it, over the stand targets, while
    /// IsHoldingObject is set.
    /// </summary>
    private static readonly Pose HoldPose = new Pose(0f,
        (UpperRightArm, Q(-0.6f, -0.3f, 0.3f)), (LowerRightArm, Q(0.3f, 0f, 0f)), (UpperLeftArm, Q(0.6f, -0.3f, -0.3f)), (LowerLeftArm, Q(-0.3f, 0f, 0f)));

    private static readonly Pose[] Throw =
    {
        new Pose(ThrowWindUp, (Body, Q(-0.2f, 0f, 0f)), (UpperRightArm, Q(-0.9f, -0.3f, 0.3f)), (UpperLeftArm, Q(0.9f, -0.3f, -0.3f))),
        new Pose(ThrowRelease, (Body, Q(0.2f, 0f, 0f)), (UpperRightArm, Q(0.2f, -0.3f, 0.3f)), (UpperLeftArm, Q(-0.2f, -0.3f, -0.3f)))
    };

    private static readonly Pose[] PanicSwings =
    {
        new Pose(PanicSwing, (UpperRightArm, Q(-1f, 0.4f, 0.6f)), (LowerRightArm, Q(0.6f, 0f, 0f)), (UpperLeftArm, Q(1f, 0.4f, -0.6f)), (LowerLeftArm, Q(-0.6f, 0f, 0f)), (Head, Q(0f, 0.3f, 0f))),
        new Pose(PanicSwing, (UpperRightArm, Q(-0.7f, -0.4f, 0.9f)), (LowerRightArm, Q(1.2f, 0f, 0f)), (UpperLeftArm, Q(0.7f, -0.4f, -0.9f)), (LowerLeftArm, Q(-1.2f, 0f, 0f)), (Head, Q(0f, -0.3f, 0f)))
    };

    /// <summary>
    /// The parts' bodies in APR order: 0 Root, 1 Body, 2 Head, 3 UpperRightArm, 4 LowerRightArm,
    /// 5 UpperLeftArm, 6 LowerLeftArm, 7 UpperRightLeg, 8 LowerRightLeg, 9 UpperLeftLeg, 10 LowerLeftLeg,
    /// 11 RightFoot, 12 LeftFoot.
    /// </summary>
    public Rigidbody[] APR_Bodies;

    /// <summary>No own movement, turning or punching while set.</summary>
    public bool stopped;

    /// <summary>Balancing steps of the legs (set off for the AIs); this ragdoll takes none.</summary>
    public bool useStepPrediction = true;

    /// <summary>Walking speed added to the velocity the movement calls are given.</summary>
    public float moveSpeed;

    /// <summary>The character may walk.</summary>
    public bool IsWalk = true;

    /// <summary>The arms hold a picked object.</summary>
    public bool IsHoldingObject;

    /// <summary>
    /// A part without a ConfigurableJoint keeps a null entry, which every joint loop here skips.
    /// </summary>
    private ConfigurableJoint[] joints;
    private Quaternion[] standPose;
    private ConfigurableJointMotion[] xMotions;
    private ConfigurableJointMotion[] zMotions;

    private bool isRagdoll;
    /// <summary>
    /// Incremented by each BeginPose; a PlayPoses coroutine runs only while the version it started
    /// with is still current.
    /// </summary>
    private int poseVersion;
    private bool punchRight;
    private float busyEndTime;
    /// <summary>
    /// Starts below any Time.time, so no recovery is active before the first Hit.
    /// </summary>
    private float hitRecoverEndTime = -1f;
    private bool isMovingTo;
    /// <summary>
    /// Latches true the first time ground is found in reach, and stays true.
    /// </summary>
    private bool hasStood;

    #region Parts

    public ConfigurableJoint[] GetJoints()
    {
        Resolve();
        return joints;
    }

    public GameObject GetARPHead()
    {
        return APR_Bodies[Head].gameObject;
    }

    public GameObject GetAPRBody()
    {
        return APR_Bodies[Body].gameObject;
    }

    /// <summary>Finds the parts' joints and takes their pose and motions as the standing ones.</summary>
    private void Resolve()
    {
        // Runs only once: bodies added to APR_Bodies later are not picked up.
        if (joints != null)
        {
            return;
        }
        int count = APR_Bodies.Length;
        joints = new ConfigurableJoint[count];
        standPose = new Quaternion[count];
        xMotions = new ConfigurableJointMotion[count];
        zMotions = new ConfigurableJointMotion[count];
        for (int i = 0; i < count; i++)
        {
            joints[i] = APR_Bodies[i].GetComponent<ConfigurableJoint>();
            if (joints[i] != null)
            {
                // The stand pose is whatever target each joint holds at the first call. SetTarget
                // resolves before it writes, so no pose set here can be taken for it.
                standPose[i] = joints[i].targetRotation;
                xMotions[i] = joints[i].angularXMotion;
                zMotions[i] = joints[i].angularZMotion;
            }
        }
    }

    #endregion

    #region Ground

    public bool IsGround(float distance)
    {
        return Physics.Raycast(APR_Bodies[Root].transform.position, Vector3.down, distance, GroundMask());
    }

    private static int GroundMask()
    {
        return 1 << GameLayer.GetLayer(LayerType.Ground);
    }

    /// <summary>The top of the ground within the distance below the position, probing from a little above it.</summary>
    private static bool FindGround(Vector3 position, float below, out float groundY)
    {
        RaycastHit hit;
        // Starting GroundProbeLift above still finds the ground top when the position has sunk up
        // to 0.5 into it; the ray is lengthened to match.
        bool found = Physics.Raycast(new Ray(position + Vector3.up * GroundProbeLift, Vector3.down), out hit, GroundProbeLift + below, GroundMask());
        // Read groundY only when this returns true; on a miss it comes from an empty hit.
        groundY = hit.point.y;
        return found;
    }

    #endregion

    #region Movement

    public void PlayerMovement(Vector2 direction, float velocity)
    {
        Walk(new Vector3(direction.x, 0f, direction.y), velocity);
    }

    public void PlayerRotation(Vector2 direction)
    {
        // Turning ignores IsWalk, unlike Walk.
        if (CanAct())
        {
            Face(new Vector3(direction.x, 0f, direction.y));
        }
    }

    /// <summary>
    /// Only the agent velocity's x and z are used, and only while ground lies within 1 below the
    /// root.
    /// </summary>
    public void PlayerAIMovement(Vector3 velocity, float speed)
    {
        if (IsGround(1f))
        {
            Walk(new Vector3(velocity.x, 0f, velocity.z), speed);
        }
    }

    private bool CanAct()
    {
        return !stopped && !isRagdoll && !InHitRecover();
    }

    /// <summary>
    /// Walks the root this frame along the direction at the speed (plus moveSpeed), facing the way it walks;
    /// the human's Move checks the ground itself (gravity boots walk him along a wall), the AI walks only on it.
    /// </summary>
    private void Walk(Vector3 direction, float speed)
    {
        // Input shorter than DeadZone (0.01) is ignored, so a resting joystick neither moves nor
        // turns the character.
        if (!IsWalk || !CanAct() || direction.sqrMagnitude < DeadZone * DeadZone)
        {
            return;
        }
        // Direction is normalized, so only speed sets the pace: speed 4 plus moveSpeed 2 over a
        // 0.02 s frame moves 0.12. A total of zero or less moves nothing rather than backwards.
        float actualSpeed = speed + moveSpeed;
        Transform root = APR_Bodies[Root].transform;
        // The root transform moves, not its velocity, so walking leaves LateUpdate's push and
        // friction alone.
        root.position = root.position + direction.normalized * (actualSpeed > 0f ? actualSpeed * Time.deltaTime : 0f);
        Face(direction);
    }

    private void Face(Vector3 direction)
    {
        if (direction.sqrMagnitude < DeadZone * DeadZone)
        {
            return;
        }
        // Yaw 0 faces +z and 90 faces +x: direction (1, 0, 0) gives 90. Pitch and roll of the root
        // are reset to 0.
        float yaw = (float)(System.Math.Atan2(direction.x, direction.z) * 180.0 / System.Math.PI);
        APR_Bodies[Root].transform.rotation = Quaternion.Euler(0f, yaw, 0f);
    }

    /// <summary>
    /// A duration of 0 or less skips the loop and places the root at once.
    /// </summary>
    public IEnumerator MoveTo(Vector3 position, float duration)
    {
        Rigidbody root = APR_Bodies[Root];
        Vector3 start = root.transform.position;
        Face(position - start);
        isMovingTo = true;
        for (float elapsed = 0f; elapsed < duration; elapsed += Time.deltaTime)
        {
            root.transform.position = start + (position - start) * Mathf.Clamp01(elapsed / duration);
            yield return null;
        }
        root.transform.position = position;
        // Zeroing keeps LateUpdate from resuming a push left from before the move.
        root.velocity = Vector3.zero;
        isMovingTo = false;
    }

    /// <summary>
    /// Carries the ragdoll by what pushed its root, lets it fall where no ground holds it (once it has stood,
    /// or with ground somewhere below) and lands it on the ground, where it slides to a stop.
    /// </summary>
    private void LateUpdate()
    {
        Rigidbody root = APR_Bodies[Root];
        float dt = Time.deltaTime;
        // A kinematic root, a running MoveTo, or a paused clock (deltaTime 0) leaves the root as
        // it is.
        if (root.isKinematic || isMovingTo || dt <= 0f)
        {
            return;
        }

        float share = RootShare();
        // The root's velocity is read as a push and scaled by the root's share: with share 0.1, a
        // push of 10 moves the ragdoll at 1.
        Vector3 velocity = root.velocity * share;
        Vector3 position = root.transform.position;
        float groundY;
        bool grounded = FindGround(position, 1f, out groundY);
        hasStood = hasStood || grounded;

        Vector3 flat = new Vector3(velocity.x, 0f, velocity.z);
        // The step uses the velocity before friction; friction only slows the next frame.
        position = position + flat * dt;
        // Per-frame factor 1 − rate × dt, floored at 0: at dt 0.02 that is 0.88 on the ground and
        // 0.97 in the air. A ground frame longer than 1/6 s stops the slide at once.
        flat = flat * System.Math.Max(0f, 1f - (grounded ? GroundFriction : AirDrag) * dt);
        // Below MinSpeed (0.05) the slide ends outright instead of creeping.
        if (flat.sqrMagnitude < MinSpeed * MinSpeed)
        {
            flat = Vector3.zero;
        }

        float fall = velocity.y;
        // A frozen Y neither falls nor lands; PlayerObject's skills set it.
        bool frozenY = (root.constraints & RigidbodyConstraints.FreezePositionY) != 0;
        if (frozenY)
        {
            fall = 0f;
        }
        else if (hasStood || fall > 0f || FindGround(position, FarGroundDistance, out groundY))
        {
            // It falls once it has stood, while moving up, or with ground within 500 below; a
            // ragdoll that never touched ground and has nothing under it hangs still.
            fall -= root.useGravity ? Gravity * dt : 0f;
            float dy = fall * dt;
            // Lands when the step would end StandHeight above the ground or lower; the probe
            // reaches StandHeight plus the step below. From y 1.0 over ground at 0, dy −0.1 stays
            // airborne at 0.9, while dy −0.3 lands at 0.75.
            if (dy < 0f && FindGround(position, StandHeight - dy, out groundY) && position.y + dy <= groundY + StandHeight)
            {
                position.y = groundY + StandHeight;
                fall = 0f;
                hasStood = true;
            }
            else
            {
                position.y += dy;
            }
        }

        // Dividing by share undoes the scaling on the way in, so the carried slide and fall (and
        // gravity on it) keep their value from frame to frame; only fresh pushes are scaled down.
        root.velocity = new Vector3(flat.x, fall, flat.z) / share;
        root.transform.position = position;
    }

    /// <summary>The root's share of the ragdoll's mass: a push on the root moves the whole ragdoll that much.</summary>
    private float RootShare()
    {
        float total = 0f;
        foreach (Rigidbody body in APR_Bodies)
        {
            total += body.mass;
        }
        // Root mass 2 in a ragdoll of 20 gives 0.1; the share is capped at 1.
        return System.Math.Min(1f, APR_Bodies[Root].mass / total);
    }

    #endregion

    #region Ragdoll

    /// <summary>The joints go limp: no pose holds the parts.</summary>
    public void ActivateRagdoll()
    {
        Resolve();
        isRagdoll = true;
        BeginPose();
        // Only X and Z angular motions are freed; Y motion and the targets are left as they are.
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
                // These are the motions the joints had at the first Resolve.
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
        // Clearing it lets a Punch start at once.
        busyEndTime = 0f;
        StandPose();
    }

    #endregion

    #region Combat

    /// <summary>Swings the left and the right arm in turn, one punch at a time.</summary>
    public void Punch()
    {
        if (!CanAct() || Time.time < busyEndTime)
        {
            return;
        }
        // punchRight starts false and flips first, so the first punch is right-handed; punches
        // come 0.12 + 0.18 + 0.1 = 0.4 s apart.
        punchRight = !punchRight;
        busyEndTime = Time.time + PunchWindUp + PunchStrike + PunchRest;
        StartCoroutine(PlayPoses(BeginPose(), punchRight ? PunchRight : PunchLeft));
    }

    /// <summary>Took a hit: a short recovery, during which the character neither walks nor punches.</summary>
    public void Hit()
    {
        // The recovery window is set even in ragdoll, where no pose is played.
        hitRecoverEndTime = Time.time + HitRecoverDuration;
        if (!isRagdoll)
        {
            // This cancels a pose in progress, a punch included; that punch's busyEndTime still
            // stands.
            StartCoroutine(PlayPoses(BeginPose(), HitPose));
        }
    }

    public bool InHitRecover()
    {
        return Time.time < hitRecoverEndTime;
    }

    #endregion

    #region Picking up and throwing

    public bool CanDoPickingUp()
    {
        // Unlike CanAct, hit recovery does not block picking up.
        return !IsHoldingObject && !isRagdoll && !stopped;
    }

    public bool TryPickingUp()
    {
        if (!CanDoPickingUp())
        {
            return false;
        }
        // Set before the pose, so the stand after PickPose brings in HoldPose.
        IsHoldingObject = true;
        StartCoroutine(PlayPoses(BeginPose(), PickPose));
        return true;
    }

    public void ThrowObject()
    {
        // Cleared first, so the stand after the throw drops HoldPose.
        IsHoldingObject = false;
        if (!isRagdoll)
        {
            StartCoroutine(PlayPoses(BeginPose(), Throw));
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
        // Punches stay blocked for the whole motion.
        busyEndTime = Time.time + sequence.PlayTime;
        Pose[] poses = new Pose[sequence.Groups.Count];
        for (int i = 0; i < poses.Length; i++)
        {
            Player.AprMotionGroup group = sequence.Groups[i];
            // A group's hold runs to the next group's start, the last one's to PlayTime: starts 0,
            // 0.2, 0.5 with PlayTime 0.8 give holds 0.2, 0.3, 0.3. The first group is set at once,
            // whatever its StartTime.
            float end = i + 1 < poses.Length ? sequence.Groups[i + 1].StartTime : sequence.PlayTime;
            poses[i] = new Pose(end - group.StartTime, group.Motions.ConvertAll(m => (JointIndex(m.AprJointType), m.GetTargetRotation())).ToArray());
        }
        StartCoroutine(PlayPoses(BeginPose(), poses));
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
            // SetTarget skips −1, so motions on any other joint type have no effect.
            default:
                return -1;
        }
    }

    /// <summary>Flails the arms and head for a while, then stands again.</summary>
    public IEnumerator PlayPanic()
    {
        // PanicDuration / PanicSwing swings (3 / 0.15, about 20), the cast dropping any fraction,
        // alternating the two PanicSwings.
        Pose[] poses = new Pose[(int)(PanicDuration / PanicSwing)];
        for (int i = 0; i < poses.Length; i++)
        {
            poses[i] = PanicSwings[i % 2];
        }
        // Not an iterator itself, so BeginPose runs at this call, even if the caller starts the
        // coroutine later or never.
        return PlayPoses(BeginPose(), poses);
    }

    #endregion

    #region Poses

    /// <summary>Target rotations for some parts, held for a while.</summary>
    private class Pose
    {
        public readonly float Hold;
        /// <summary>
        /// Static poses share their Targets arrays across every controller.
        /// </summary>
        public readonly (int part, Quaternion rotation)[] Targets;

        public Pose(float hold, params (int part, Quaternion rotation)[] targets)
        {
            Hold = hold;
            Targets = targets;
        }
    }

    private static Quaternion Q(float x, float y, float z)
    {
        // w is fixed at 1; x, y and z are passed through without normalizing.
        return new Quaternion(x, y, z, 1f);
    }

    /// <summary>Starts a new pose: a pose still being played stops at its next step.</summary>
    private int BeginPose()
    {
        poseVersion++;
        return poseVersion;
    }

    /// <summary>Takes the poses in turn, then stands again, unless another pose has begun meanwhile.</summary>
    private IEnumerator PlayPoses(int version, params Pose[] poses)
    {
        foreach (Pose pose in poses)
        {
            // Checked before every step, so a newer pose or the ragdoll ends this one within one
            // hold.
            if (version != poseVersion || isRagdoll)
            {
                yield break;
            }
            SetTargets(pose);
            yield return new WaitForSeconds(pose.Hold);
        }
        // ActivateRagdoll also bumps the version, so no stand is set here once it has gone limp.
        if (version == poseVersion)
        {
            StandPose();
        }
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
            SetTargets(HoldPose);
        }
    }

    private void SetTargets(Pose pose)
    {
        foreach ((int part, Quaternion rotation) in pose.Targets)
        {
            SetTarget(part, rotation);
        }
    }

    private void SetTarget(int index, Quaternion rotation)
    {
        Resolve();
        // Indices outside the joints array and parts without a joint are skipped.
        if (index >= 0 && index < joints.Length && joints[index] != null)
        {
            joints[index].targetRotation = rotation;
        }
    }

    #endregion
}
