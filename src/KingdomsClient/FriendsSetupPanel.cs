/*
 * Sends friend requests by name and shows the answer to one. The Add Friend button issues an order
 * with the typed name and then empties the field. SetupForFriendResponse turns a status into a
 * localized message, filled in with the player's name.
 */
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The records tab of friends: a name entered in "NameInput" is sent as a friend request,
    /// and the server's answer to it is shown here.
    /// </summary>
    public class FriendsSetupPanel : GamePanel
    {
        private readonly UIInput m_nameInput;
        /// <summary>
        /// Holds the last answer until the next SetupForFriendResponse call replaces it.
        /// </summary>
        private readonly UILabel m_responseLabel;

        public FriendsSetupPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.FriendsSetupPanel)
        {
            SetTitle(LocalizedStringID.Friends_Title);
            InitialiseLabel("FriendsListTitle", LocalizedStringID.Friends_Header_FriendsList);
            // Found even if it is inactive, and kept as its UIInput so the typed name can be read
            // and cleared.
            m_nameInput = TransformHelpers.FindIncludingInactive(Transform, "NameInput").GetComponent<UIInput>();
            m_responseLabel = GetLabel("Response");
            InitialiseButton("AddFriend", OnAddFriendClicked, null, LocalizedStringID.Friends_Action_AddFriend);
            InitialiseButton("Exit", OnExitClicked);
        }

        /// <summary>
        /// Shows the answer to a friend request; refusals name their reason.
        /// </summary>
        public void SetupForFriendResponse(string playerName, AddFriendStatus status)
        {
            LocalizedStringID messageID;
            switch (status)
            {
                case AddFriendStatus.Decline: messageID = LocalizedStringID.Friends_Message_Declined; break;
                case AddFriendStatus.Block: messageID = LocalizedStringID.Friends_Message_Blocked; break;
                case AddFriendStatus.WrongCluster: messageID = LocalizedStringID.Friends_Message_WrongCluster; break;
                case AddFriendStatus.MaxFriends: messageID = LocalizedStringID.Friends_Message_MaxFriends; break;
                case AddFriendStatus.YouMaxFriends: messageID = LocalizedStringID.Friends_Message_YouMaxFriends; break;
                case AddFriendStatus.NotFound: messageID = LocalizedStringID.Friends_Message_NotFound; break;
                case AddFriendStatus.FriendSelf: messageID = LocalizedStringID.Friends_Message_FriendSelf; break;
                case AddFriendStatus.AlreadyFriend: messageID = LocalizedStringID.Friends_Message_AlreadyFriend; break;
                case AddFriendStatus.WaitToAdd: messageID = LocalizedStringID.Friends_Message_WaitToAdd; break;
                case AddFriendStatus.WaitToRemove: messageID = LocalizedStringID.Friends_Message_WaitToRemove; break;
                case AddFriendStatus.NoLordName: messageID = LocalizedStringID.Friends_Message_NoLordName; break;
                // Any status not listed here falls back to the pending text.
                default: messageID = LocalizedStringID.FriendsList_Pending; break;
            }

            // Messages that name the player carry a {0}.
            m_responseLabel.text = string.Format(LanguageManager.GetLocalizedString(messageID), playerName);
        }

        private void OnAddFriendClicked(GameObject button)
        {
            // An empty field sends nothing and leaves the field as it is.
            if (!string.IsNullOrEmpty(m_nameInput.value))
            {
                ClientRealmState.IssueAddFriendOrder(m_nameInput.value);
                // Cleared only after the order is issued, so the next request starts from an empty
                // field.
                m_nameInput.value = string.Empty;
            }
        }

        private void OnExitClicked(GameObject button)
        {
            // Exit hides whichever panel is current.
            GamePanelManager.HideCurrentPanel();
        }
    }
}
