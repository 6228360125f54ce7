namespace KingdomsClient
{
    /// <summary>
    /// The texts and the unit shown by the confirmation panel before a unit is disbanded;
    /// ConfirmationPanel.Setup reads them back from this object.
    /// </summary>
    public class ConfirmDisbandUnitPanelInitialiser : GamePanelInitialiser
    {
        public ConfirmDisbandUnitPanelInitialiser(string title, string message, string buttonText, UnitType unitType, int unitRank, UIButtonClick.Clicked onAccept, UIButtonClick.Clicked onCancel)
        {
            Title = title;
            Message = message;
            ButtonText = buttonText;
            UnitType = unitType;
            UnitRank = unitRank;
            OnAccept = onAccept;
            OnCancel = onCancel;
        }

        public string Title { get; private set; }
        public string Message { get; private set; }
        public string ButtonText { get; private set; }
        public UnitType UnitType { get; private set; }
        public int UnitRank { get; private set; }
        public UIButtonClick.Clicked OnAccept { get; private set; }
        public UIButtonClick.Clicked OnCancel { get; private set; }

        public override bool Initialise(GamePanel panel)
        {
            (panel as ConfirmationPanel).Setup(this);
            return true;
        }
    }
}
