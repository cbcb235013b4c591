/*
 * Steps through timed joint poses. Each pose sets targetRotation on the matching
 * ConfigurableJoint. Subclasses fill actions and durations in CreateActions, which must run before
 * Play.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class APRActionSequence : MonoBehaviour
{
    protected List<JointData[]> actions;

    protected List<float> durations;

    protected float lastPlayTime;

    protected int actionIndex = -1;

    protected float currentActionDuration = -1f;

    public abstract void CreateActions();

    /// <summary>
    /// A pose is applied only once its predecessor's duration has passed. The starting values of -1
    /// make the first call apply pose 0. The index wraps to loop, and null entries leave their
    /// joint unchanged.
    /// </summary>
    public virtual void Play(ConfigurableJoint[] joints)
    {
        if (Time.time-lastPlayTime>currentActionDuration)
        {
            lastPlayTime = Time.time;
            actionIndex += 1;
            if (actionIndex>=actions.Count)
            {
                actionIndex = 0;
            }
            currentActionDuration = durations[actionIndex];
            int len = Mathf.Min(joints.Length, actions[actionIndex].Length);
            for (int i = 0; i < len; i++)
            {
                if (actions[actionIndex][i] != null)
                {
                    joints[i].targetRotation = actions[actionIndex][i].data;
                }
            }
        }
    }
}
