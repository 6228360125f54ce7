/// <summary>
/// Lists the outcomes of a friendly duel request: error and timeout alongside the player's accept,
/// decline or postpone.
/// </summary>
public enum FriendlyDuelResponseType
{
    None = 0,
    Error = 1,
    Timedout = 2,
    Accept = 3,
    Decline = 4,
    Postpone = 5
}
