/// <summary>
/// Drives an LsState; the state only keeps a reference to it (LsState.stateMachine), no member is called.
/// </summary>
public class LsStateMachine<T>
{
}
