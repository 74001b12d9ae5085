/*
 * Holds a pause flag; every assignment, even of the same value, signals a change to listeners.
 */
using TordeRel;

public class Pauser : InitializationBehaviour
{
    bool _isPaused;

    public bool isPaused
    {
        get
        {
            return _isPaused;
        }
        set
        {
            _isPaused = value;
            SetChanged();
        }
    }
}
