/*
 * Keeps a per-vehicle record of named bendies and whether each has jumped, so that several escape
 * animators sharing a name stay in step. VehicleBendyTrigger reports collisions through
 * FireBendyTriggerTriggered, which raises BendyTriggerCollided only if IsBendyTriggerEnabled, 3
 * simulated seconds after enable, allows it. The records are cleared on disable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TordeRel;

public class VehicleBendies : MonoBehaviour
{
    public event Action BendyTriggerCollided;

    private float startSimulationTime;
    /// <summary>
    /// One entry per name, created on first lookup.
    /// </summary>
    private List<BendyJump> bendies = new List<BendyJump>();

    public bool areBendiesInVehicle
    {
        get
        {
            return remainingBendies > 0;
        }
    }

    /// <summary>
    /// Counts entries not yet jumped. Because lookups create entries, any name that is queried
    /// counts here until it jumps.
    /// </summary>
    public int remainingBendies
    {
        get
        {
            int amount = 0;
            for (int i = 0; i < bendies.Count; i++)
            {
                if (bendies[i].jumped == false)
                    amount++;
            }
            return amount;
        }
    }
    
    /// <summary>
    /// BendyJump is a struct, so changes to jumped must be written back into the list. The
    /// animators list is a shared reference, so adding to it through a copy still takes effect.
    /// </summary>
    struct BendyJump
    {
        public string name;
        public List<IngameBendyEscapeAnimator> animators;
        public bool jumped;
    }

    protected void OnEnable()
    {
        startSimulationTime = SingletonInitializationBehaviour<PhysicsSynchronizer>.instance.simulatedTime;
    }

    protected void OnDisable()
    {
        bendies.Clear();
    }

    public void FireBendyTriggerTriggered()
    {
        if (BendyTriggerCollided != null)
            BendyTriggerCollided();
    }

    public bool IsBendyTriggerEnabled()
    {
        return SingletonInitializationBehaviour<PhysicsSynchronizer>.instance.simulatedTime > startSimulationTime + 3f;
    }

    /// <summary>
    /// Returns the existing index, or appends a new unjumped entry and returns its index. It never
    /// fails, so IsJumped on an unknown name also registers it.
    /// </summary>
    int GetEntryIdx(string name)
    {
        for (int i = 0; i < bendies.Count; i++)
        {
            if (bendies[i].name == name)
                return i;
        }

        BendyJump entry = new BendyJump();
        entry.name = name;
        entry.jumped = false;
        entry.animators = new List<IngameBendyEscapeAnimator>();

        bendies.Add(entry);

        return bendies.Count - 1;
    }

    public bool IsJumped(string name)
    {
        var index = GetEntryIdx(name);
        return bendies[index].jumped;
    }

    internal void RegisterBendy(string name, IngameBendyEscapeAnimator escapeAnimator)
    {
        var index = GetEntryIdx(name);
        var entry = bendies[index];

        if (!entry.animators.Contains(escapeAnimator))
        {
            entry.animators.Add(escapeAnimator);
        }

        // An animator that registers after its name has already jumped is told at once, so it
        // matches the others.
        if (entry.jumped)
        {
            escapeAnimator.JumpedOnOtherInstance();
        }
    }

    /// <summary>
    /// Only the first jump for a name counts. It stores the flag and notifies every other animator
    /// with that name, but not the caller. Later calls only log.
    /// </summary>
    public void Jump(string name, IngameBendyEscapeAnimator escapeAnimator)
    {
        int index = GetEntryIdx(name);
        var entry = bendies[index];

        if (entry.jumped == false)
        {
            entry.jumped = true;
            bendies[index] = entry;

            for (int i = 0; i < entry.animators.Count; i++)
            {
                var animator = entry.animators[i];
                if (animator == escapeAnimator)
                    continue;

                animator.JumpedOnOtherInstance();
            }
        }
        else
        {
            Debug.Log("Bendy already jumped!");
        }
    }
}
