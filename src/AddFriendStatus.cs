/// <summary>
/// The state of a friend request, parsed by name from the realm server's AddFriendStatusChanged
/// message and sent back by name in the ConfirmFriend order. The target answers Accept, Decline or
/// Block; the others are the server's replies to the player who asked (the Friends_Message_*
/// texts). None means nothing to tell.
/// </summary>
public enum AddFriendStatus
{
    None = 0,
    Accept,
    Decline,
    Block,
    WrongCluster,
    MaxFriends,
    YouMaxFriends,
    NotFound,
    FriendSelf,
    AlreadyFriend,
    WaitToAdd,
    WaitToRemove,
    NoLordName,
}
