/// <summary>
/// Receives the store event strings that UnityMessageInterface.ProcessMessages dispatches: product
/// list, request error, and completed, cancelled or failed transaction. Each method has an empty
/// body, so dispatching to them has no further effect.
/// </summary>
public static class AppstoreInterface
{
    //-----------------------------------------------------------------//
    public static void ProductsReceivedCallback(string s)
    {
    }

    //-----------------------------------------------------------------//
    public static void ProductRequestErrorCallback(string s)
    {
    }

    //-----------------------------------------------------------------//
    public static void TransactionCompleteCallback(string s)
    {
    }

    //-----------------------------------------------------------------//
    public static void TransactionCancelledCallback(string s)
    {
    }

    //-----------------------------------------------------------------//
    public static void TransactionFailedCallback(string s)
    {
    }
}
