/// <summary>
/// Drives an LsUIState; the state only keeps a reference to it (LsUIState.stateMachine), no member is called.
/// </summary>
public class LsUIStateMachine<T>
{
}
