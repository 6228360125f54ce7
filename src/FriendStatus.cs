/// <summary>
/// Gives friend states from the direction of a pending request to presence in a realm or a battle,
/// with None at 0.
/// </summary>
public enum FriendStatus
{
    None = 0,
    RequestSource = 1,
    RequestTarget = 2,
    Offline = 3,
    InRealm = 4,
    InBattle = 5
}
