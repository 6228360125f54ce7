/*
 * Queues messages that arrive as method calls on a Unity component and hands them out later. Each
 * public receiving method appends a typed message to a static list. ProcessMessages takes the
 * oldest message and routes store messages to AppstoreInterface and AppsFlyer messages to
 * AppsFlyerInterface. The queue is static, so every instance shares it, and messages wait until
 * something calls ProcessMessages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityMessageInterface : MonoBehaviour
{
    /// <summary>
    /// One value for each public receiving method; ProcessMessages switches on it.
    /// </summary>
    private enum MessageType
    {
        ProductRequestError,
        ProductsReceived,
        TransactionComplete,
        TransactionCancelled,
        TransactionFailed,
        TransactionRemoved,
        RecordTransaction,
        ApplicationMessage,
        AppsFlyerMessage,
    }

    private class UnityMessage
    {
        public UnityMessage(MessageType type, string messageString)
        {
            Type = type;
            String = messageString;
        }

        public string String { get; private set; }
        public MessageType Type { get; private set; }
    }

    /// <summary>
    /// A shared first-in, first-out queue: the receiving methods append at the end and NextMessage
    /// takes from the front.
    /// </summary>
    private static readonly List<UnityMessage> Messages = new List<UnityMessage>();

    /// <summary>
    /// Set when a product list is queued, before ProcessMessages has dispatched it.
    /// </summary>
    public static bool AppStoreProductsReceived { get; set; }

    //-----------------------------------------------------------------//
    private static UnityMessage NextMessage()
    {
        // Returns null when the queue is empty. Removing the front item shifts the rest forward,
        // so arrival order is kept.
        if (Messages.Count > 0)
        {
            UnityMessage nextMessage = Messages[0];
            Messages.Remove(nextMessage);
            return nextMessage;
        }

        return null;
    }

    //-----------------------------------------------------------------//
    public void AppsFlyerMessage(string message)
    {
        Messages.Add(new UnityMessage(MessageType.AppsFlyerMessage, message));
    }

    //-----------------------------------------------------------------//
    public void ProductRequestError(string errorString)
    {
        Messages.Add(new UnityMessage(MessageType.ProductRequestError, errorString));
    }

    //-----------------------------------------------------------------//
    public void ProductsReceived(string products)
    {
        // The flag is raised before the message is queued, so it is already true while the list is
        // still waiting in the queue.
        AppStoreProductsReceived = true;
        Messages.Add(new UnityMessage(MessageType.ProductsReceived, products));
    }

    //-----------------------------------------------------------------//
    public void TransactionComplete(string product)
    {
        Messages.Add(new UnityMessage(MessageType.TransactionComplete, product));
    }

    //-----------------------------------------------------------------//
    public void TransactionCancelled(string error)
    {
        Messages.Add(new UnityMessage(MessageType.TransactionCancelled, error));
    }

    //-----------------------------------------------------------------//
    public void TransactionFailed(string error)
    {
        Messages.Add(new UnityMessage(MessageType.TransactionFailed, error));
    }

    //-----------------------------------------------------------------//
    public void TransactionRemoved(string product)
    {
        Messages.Add(new UnityMessage(MessageType.TransactionRemoved, product));
    }

    //-----------------------------------------------------------------//
    public void RecordTransaction(string transaction)
    {
        Messages.Add(new UnityMessage(MessageType.RecordTransaction, transaction));
    }

    //-----------------------------------------------------------------//
    public void ApplicationMessage(string message)
    {
        Messages.Add(new UnityMessage(MessageType.ApplicationMessage, message));
    }

    //-----------------------------------------------------------------//
    public void ProcessMessages(bool forLevel)
    {
        // Handles at most one message per call, so a backlog of three needs three calls. The
        // forLevel argument is not read.
        UnityMessage message = NextMessage();

        if (message != null)
        {
            switch (message.Type)
            {
                case MessageType.ProductsReceived:
                    AppstoreInterface.ProductsReceivedCallback(message.String);
                    break;
                case MessageType.ProductRequestError:
                    AppstoreInterface.ProductRequestErrorCallback(message.String);
                    break;
                case MessageType.TransactionComplete:
                    AppstoreInterface.TransactionCompleteCallback(message.String);
                    break;
                case MessageType.TransactionCancelled:
                    AppstoreInterface.TransactionCancelledCallback(message.String);
                    break;
                case MessageType.TransactionFailed:
                    AppstoreInterface.TransactionFailedCallback(message.String);
                    break;
                // These two types, and ApplicationMessage, which has no case, are removed from the
                // queue with no further action.
                case MessageType.TransactionRemoved:
                    // DO NOTHING
                    break;
                case MessageType.RecordTransaction:
                    // DO NOTHING
                    break;
                case MessageType.AppsFlyerMessage:
                    AppsFlyerInterface.DeviceIdentifierReceivedCallback(message.String);
                    break;
            }
        }
    }
}
