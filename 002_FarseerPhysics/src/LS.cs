/// <summary>
/// Level states such as Build, Drive, Simulate, Pause, Win, Fail and Intro.
/// </summary>
public enum LS {
    Unloaded,
    Drive,
    Build,
    Simulate,
    Pause,
    Win,
    Fail,
    Intro
}
