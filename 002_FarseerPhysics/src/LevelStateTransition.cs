/// <summary>
/// Matches a state change using null as a wildcard: only to, only from, or both are compared. With
/// both null, it matches only a transition whose to is null.
/// </summary>
public struct LevelStateTransition
{
    public LS? from;
    public LS? to;

    public LevelStateTransition(LS? from = null, LS? to = null)
    {
        this.from = from;
        this.to = to;
    }

    public bool Transition(LevelStateTransition currentTransition)
    {
        if (from == null)
        {
            return to == currentTransition.to;
        }

        if (to == null)
        {
            return from == currentTransition.from;
        }

        return from == currentTransition.from && to == currentTransition.to;
    }
}
