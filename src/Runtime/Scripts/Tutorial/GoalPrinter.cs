/*
 * Lists tutorial goals on screen and tracks their completion. Init copies the prefab and container
 * into GoalWrapper's static fields, which every wrapper constructor reads, so Init must run before
 * AppendGoal. AppendGoal creates a row that slides in from hiddenPosition. CompleteGoal marks a
 * Single goal done at once, or moves a MultiSteps counter forward until stepCount, and IsCompleted
 * reports the stored flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TutorialGoal
{
    public string baseText;
    public TutorialGoalType goalType;
    public int stepCount;
}

public class GoalPrinter : MonoBehaviour
{
    /// <summary>
    /// Pairs a goal with its progress counter, its done flag and the row instantiated for it.
    /// </summary>
    private class GoalWrapper
    {
        /// <summary>
        /// These are static, so they are shared by every GoalPrinter, and the most recent Init call
        /// sets them.
        /// </summary>
        public static GoalElement prefab;
        public static Transform container;

        public TutorialGoal goal;
        public int currentStep;
        public bool completed;
        public GoalElement goalElement;

        public GoalWrapper(TutorialGoal g)
        {
            goal = g;
            goalElement = Instantiate(prefab, container);
        }
    }

    [SerializeField]
    private Transform hiddenPosition;

    [SerializeField]
    private Transform goalContainer;

    [SerializeField]
    private GoalElement goalElementPrefab;

    [SerializeField]
    private float moveDuration;

    private List<GoalWrapper> goals = new List<GoalWrapper>();

    public virtual void Init()
    {
        gameObject.SetActive(true);
        Debug.Log("[Goal Printer] current Position is : " + transform.position.ToString());
        GoalWrapper.prefab = goalElementPrefab;
        GoalWrapper.container = goalContainer;
    }

    public virtual void ClearGoals()
    {

    }

    public virtual void AppendGoal(TutorialGoal goal)
    {
        var goalWrapper = new GoalWrapper(goal);
        goals.Add(goalWrapper);
        // Goal types other than these two still get a row, but it has no text.
        switch (goal.goalType)
        {
            case TutorialGoalType.Single:
                goalWrapper.goalElement.SetText(goal.baseText, hiddenPosition.position);
                break;
            case TutorialGoalType.MultiSteps:
                // With baseText "Jump" and stepCount 3, the row starts as "Jump  0/3".
                goalWrapper.goalElement.SetText(goal.baseText + "  0" + "/" + goal.stepCount.ToString(), hiddenPosition.position);
                break;
        }
    }

    public virtual void CompleteGoal(TutorialGoal goal)
    {
        GoalWrapper goalW = null;
        // The lookup compares references, so the same TutorialGoal instance that was appended must
        // be passed; if it was appended twice, only the first wrapper is updated.
        for(int i = 0; i < goals.Count; ++i)
        {
            if (goals[i].goal == goal)
            {
                goalW = goals[i];
                break;
            }
        }
        if(goalW == null)
        {
            return;
        }
        // Finished goals ignore further calls, so a 3-step goal reaches "3/3", is crossed out, and
        // a fourth call changes nothing.
        if (goalW.completed)
        {
            return;
        }
        switch (goalW.goal.goalType)
        {
            case TutorialGoalType.Single:
                goalW.completed = true;
                goalW.goalElement.CrossOut(true);
                break;
            case TutorialGoalType.MultiSteps:
                ++goalW.currentStep;
                goalW.goalElement.SetText(goalW.goal.baseText + "  " + goalW.currentStep.ToString() + "/" + goalW.goal.stepCount.ToString());
                // Because the check uses >=, a stepCount of 0 or less completes on the first call.
                if(goalW.currentStep >= goalW.goal.stepCount)
                {
                    goalW.completed = true;
                    goalW.goalElement.CrossOut(true);
                }
                break;
        }

    }

    public virtual bool IsCompleted(TutorialGoal goal)
    {
        GoalWrapper goalW = null;
        for (int i = 0; i < goals.Count; ++i)
        {
            if (goals[i].goal == goal)
            {
                goalW = goals[i];
                break;
            }
        }
        // A goal that was never appended reports false.
        if (goalW == null)
        {
            return false;
        }
        return goalW.completed;
    }
}
