/*
 * Holds timed joint-rotation keyframes for motions and looks them up by ID. An AprMotionSequence
 * lasts PlayTime seconds and holds groups. Each group starts at StartTime and lists JointMotion
 * entries, each giving a joint and a target rotation. Init must run before GetSequence: it appends
 * the hard-coded sequences to the shared static Sequences list, then fills every group's Interval
 * from the start times. Callers fetch a sequence by ID and read each group's Interval and the
 * per-joint rotations from GetTargetRotation.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// One motion, found by ID; PlayTime is the total length that the last group's Interval runs up
    /// to.
    /// </summary>
    public class AprMotionSequence
    {
        public int ID;
        public float PlayTime;
        public List<AprMotionGroup> Groups = new List<AprMotionGroup>();
    }

    /// <summary>
    /// One keyframe of joint targets; StartTime is its offset from the start of the sequence.
    /// </summary>
    public class AprMotionGroup
    {
        public float StartTime;
        /// <summary>
        /// None of the initializers below set this, so it reads 0 until AprMotionFactory.Init
        /// computes it.
        /// </summary>
        public float Interval;
        public List<JointMotion> Motions = new List<JointMotion>();
    }

    public class JointMotion
    {
        public Quaternion Destination;
        public AprJointType AprJointType;
        
        /// <summary>
        /// Builds a Quaternion from Destination's four components unchanged, with no normalization,
        /// so (0.15, -0.18, -0.46, 1) reaches the caller as written.
        /// </summary>
        public Quaternion GetTargetRotation()
        {
            return new Quaternion(this.Destination.x, this.Destination.y, this.Destination.z, this.Destination.w);
        }
    }
    
    
    public static class AprMotionFactory
    {
        /// <summary>
        /// Shared by all callers and filled only by Init; it stays empty until Init runs.
        /// </summary>
        public static readonly List<AprMotionSequence> Sequences = new List<AprMotionSequence>();

        /// <summary>
        /// Returns the first sequence whose ID matches, or null when none does, which includes
        /// every call made before Init.
        /// </summary>
        public static AprMotionSequence GetSequence(int id)
        {
            return Sequences.FirstOrDefault(m=>m.ID==id);
        }

        /// <summary>
        /// Each call appends both sequences again, so after a second call there are duplicates and
        /// GetSequence keeps returning the earlier copy.
        /// </summary>
        public static void Init()
        {
            Sequences.Add(new AprMotionSequence
            {
                ID = 1002,
                PlayTime = 0.35f,
                Groups = new List<AprMotionGroup>
                {
                    new AprMotionGroup
                    {
                        // Start times must be ascending and no later than PlayTime, because Init
                        // derives each Interval by subtracting neighbouring start times.
                        StartTime = 0f,
                        Motions = new List<JointMotion>
                        {
                            new JointMotion
                            {
                                AprJointType = AprJointType.UpperLeftArm,
                                Destination = new Quaternion(0.15f, -0.18f, -0.46f, 1f)
                            },
                            new JointMotion
                            {
                                AprJointType = AprJointType.UpperRightArm,
                                Destination = new Quaternion(-0.15f, -0.18f, 0.46f, 1f)
                            },
                        }
                    },
                    new AprMotionGroup
                    {
                        StartTime = 0.05f,
                        Motions = new List<JointMotion>
                        {
                            new JointMotion
                            {
                                AprJointType = AprJointType.UpperLeftArm,
                                Destination = new Quaternion(0.15f, -0.18f, 0.39f, 1f)
                            },
                            new JointMotion
                            {
                                AprJointType = AprJointType.LowerLeftArm,
                                Destination = new Quaternion(-0.15f, 0f, -0.01f, 1f)
                            },
                            new JointMotion
                            {
                                AprJointType = AprJointType.UpperRightArm,
                                Destination = new Quaternion(-0.15f, -0.18f, -0.46f, 1f)
                            },
                            new JointMotion
                            {
                                AprJointType = AprJointType.LowerRightArm,
                                Destination = new Quaternion(0.15f, 0f, -0.01f, 1f)
                            },
                        }
                    },
                    new AprMotionGroup
                    {
                        StartTime = 0.3f,
                        Motions = new List<JointMotion>
                        {
                            new JointMotion
                            {
                                AprJointType = AprJointType.UpperLeftArm,
                                Destination = new Quaternion(0.15f, -0.18f, -0.46f, 1f)
                            },
                            new JointMotion
                            {
                                AprJointType = AprJointType.UpperRightArm,
                                Destination = new Quaternion(-0.15f, -0.18f, 0.46f, 1f)
                            },
                        }
                    }
                }
            });
            Sequences.Add(new AprMotionSequence
            {
                ID = 1001,
                PlayTime = 0.8f,
                
                Groups = new List<AprMotionGroup>
                {
                    new AprMotionGroup
                    {
                        StartTime = 0f,
                        Motions = new List<JointMotion>
                        {
                            new JointMotion
                            {
                                AprJointType = AprJointType.Body,
                                Destination = new Quaternion(-0.34f, 0f, 0f, 1f)
                            },
                            new JointMotion
                            {
                                AprJointType = AprJointType.UpperLeftArm,
                                Destination = new Quaternion(0f, 0f, -0.45f, 1f)
                            },
                            new JointMotion
                            {
                                AprJointType = AprJointType.LowerLeftArm,
                                Destination = new Quaternion(-1.91f, -0.94f, -0.92f, 1f)
                            },
                            new JointMotion
                            {
                                AprJointType = AprJointType.UpperRightArm,
                                Destination = new Quaternion(0.82f, -2.3f, 0f, 1f)
                            }
                        }
                    }
                }
            });
            // Worked example for ID 1002: start times 0, 0.05 and 0.3 with PlayTime 0.35 give
            // Intervals of 0.05, 0.25 and 0.05. For ID 1001, the single group at 0 gets 0.8.
            foreach (var sequence in Sequences)
            {
                var groups = sequence.Groups;
                int count = groups.Count;
                for (var i = 0; i < count; i++)
                {
                    // Every group except the last runs until the next one begins, and the last
                    // runs until PlayTime, so the Intervals sum to PlayTime minus the first
                    // StartTime.
                    if (i < count - 1)
                    {
                        groups[i].Interval = groups[i + 1].StartTime - groups[i].StartTime;
                    }
                    else
                    {
                        groups[i].Interval = sequence.PlayTime - groups[i].StartTime;
                    }
                }
            }
        }
    }
}
