/*
 * Stacks bridge construction steps tagged with group IDs so one PerformLastStep call performs and
 * removes a whole group, newest first. StartGroup and EndGroup keep a count of open groups; while
 * that count is above zero, Add reuses the current ID instead of taking a new one.
 */
using System.Collections.Generic;
using UnityEngine;

public class BridgeConstructionStack
{
    private class BridgeConstructionStepWithMetaInfo
    {
        public readonly BridgeConstructionStep step;
        public readonly int groupId;

        public BridgeConstructionStepWithMetaInfo(BridgeConstructionStep step, int groupId)
        {
            this.step = step;
            this.groupId = groupId;
        }
    }

    int _currentGroupID = 0;
    List<BridgeConstructionStepWithMetaInfo> _steps = new List<BridgeConstructionStepWithMetaInfo>();
    int _groupRequestCount = 0;

    public BridgeConstructionStack()
    {
    }

    public int Count
    {
        get
        {
            return _steps.Count;
        }
    }

    public void Add(BridgeConstructionStep step)
    {
        // Outside a group each step gets its own ID. Example: A (1), StartGroup (2), B and C (2),
        // EndGroup, D (3); PerformLastStep performs D, then C and B together, then A.
        if (_groupRequestCount == 0)
        {
            _currentGroupID++;
        }
        BridgeConstructionStepWithMetaInfo stepWithMeta = new BridgeConstructionStepWithMetaInfo(step, _currentGroupID);
        _steps.Add(stepWithMeta);
    }

    public bool PerformLastStep()
    {
        // An empty stack returns false and performs nothing.
        if (_steps.Count > 0)
        {
            int index = _steps.Count - 1;
            int groupId = _steps[index].groupId;

            do
            {
                _steps[index].step.Perform();
                _steps.RemoveAt(index);
                index--;
            } while (index >= 0 && _steps[index].groupId == groupId);

            return true;
        }

        return false;
    }

    public void Clear()
    {
        _currentGroupID = 0;
        _groupRequestCount = 0;
        _steps.Clear();
    }

    /// <summary>
    /// Starts an undo group. All link actions added after StartGroup() until EndGroup() is called
    /// are perform in one PerformLastStep() call.
    /// </summary>
    /// <param name="addToLastGroup">in effect only the link actions added after StartGroup() until EndGroup() but also all previously added link actions can be undone in one PerformLastStep() call.</param>
    public void StartGroup(bool addToLastGroup = false)
    {
        _groupRequestCount++;
        // addToLastGroup keeps the current ID so new steps join the previous group, unless no ID
        // was handed out yet; otherwise a new ID is taken, even inside a group that is already
        // open.
        if (!addToLastGroup || _currentGroupID == 0)
        {
            _currentGroupID++;
        }
    }

    /// <summary>
    /// ends an undo group
    /// </summary>
    public void EndGroup()
    {
        if (_groupRequestCount > 0)
        {
            _groupRequestCount--;
        }
        else
        {
            Debug.LogWarning("_currentGroupID <= 0 ");
        }
    }

    public BridgeConstructionStack Clone()
    {
        var destination = new BridgeConstructionStack();
        destination._currentGroupID = _currentGroupID;
        destination._groupRequestCount = _groupRequestCount;
        // The copy has its own list but shares the wrapper and step objects.
        for (int i = 0; i < _steps.Count; i++)
        {
            destination._steps.Add(_steps[i]);
        }
        return destination;
    }

    public Vector2? GetLastTriggeredByTap()
    {
        if (_steps.Count > 0)
        {
            var lastStep = _steps[_steps.Count - 1];
            return lastStep.step.triggeredByTap;
        }
        return null;
    }
}
