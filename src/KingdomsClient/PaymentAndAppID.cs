namespace KingdomsClient
{
    /// <summary>
    /// The login scene's payment platform, stepped each frame while it exists. Login sets none
    /// (purchases go through the realm's shop), so there is nothing to step.
    /// </summary>
    public class PaymentAndAppID
    {
        public void Update()
        {
        }
    }
}
