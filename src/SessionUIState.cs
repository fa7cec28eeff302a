/// <summary>
/// The states of the session's root UI; SessionUI ties each panel to the states it shows in.
/// </summary>
public enum SessionUIState
{
    IDLE,
    OVERVIEW_ANTEUP,
    OVERVIEW_WAIT,
    SWING,
    BETTING_CHECK,
    BETTING_CALL
}
