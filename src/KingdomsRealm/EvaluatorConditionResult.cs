namespace KingdomsRealm
{
    /// <summary>
    /// One condition of an action: which requirement (ErrorID), its text for the player, and
    /// whether it is met.
    /// </summary>
    public class EvaluatorConditionResult
    {
        public EvaluatorConditionResult(LocalizedStringID errorID, string formattedError, bool passed)
        {
            ErrorID = errorID;
            FormattedError = formattedError;
            Passed = passed;
        }

        public LocalizedStringID ErrorID        { get; private set; }
        public string            FormattedError { get; private set; }
        public bool              Passed         { get; private set; }
    }
}
