using KingdomsRealm;

namespace KingdomsClient
{
    /// <summary>
    /// The texts and the item shown by the confirmation panel before a crafted item is destroyed;
    /// ConfirmationPanel.Setup reads them back from this object.
    /// </summary>
    public class ConfirmDestroyCraftingItemPanelInitialiser : GamePanelInitialiser
    {
        public ConfirmDestroyCraftingItemPanelInitialiser(string title, string message, string buttonText, UIButtonClick.Clicked onAccept, UIButtonClick.Clicked onCancel, CraftingItem craftingItem)
        {
            Title = title;
            Message = message;
            ButtonText = buttonText;
            OnAccept = onAccept;
            OnCancel = onCancel;
            CraftingItem = craftingItem;
        }

        public string Title { get; private set; }
        public string Message { get; private set; }
        public string ButtonText { get; private set; }
        public UIButtonClick.Clicked OnAccept { get; private set; }
        public UIButtonClick.Clicked OnCancel { get; private set; }
        public CraftingItem CraftingItem { get; private set; }

        public override bool Initialise(GamePanel panel)
        {
            (panel as ConfirmationPanel).Setup(this);
            return true;
        }
    }
}
