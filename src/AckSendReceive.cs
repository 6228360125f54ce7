using System.Collections.Generic;
using System.IO;
using System;

// This class implements a reliable ordered message connection. Messages are resent until the other side 
// responds with an acknowledge for that message. For each resend attempt there is a delay, which is 
// defined in resendDelay. Messages are sent in the oder they were added to the messages queue.
public class AckSendReceive
{
    /// <summary>
    /// Delivers one already framed package, header included, to the peer identified by id.
    /// </summary>
    public delegate void SendPackageFuction( int id, string package );

    public delegate void SendCompleteCallback();

    /// <summary>
    /// A message is sent once when due, then resent up to this many times before it is dropped
    /// without its callback running.
    /// </summary>
    const int k_maximumResendAttempts = 3;
    const string k_regularMessageHeader = "PackageMsg";
    const string k_acknowledgeMessageHeader = "PackageAck";

    private class QueuedMessage
    {
        public string content;
        public int messageID;
        public SendCompleteCallback sendCompleteCallback;

        public float delayToSend;
        public float delayToResend;
        public int remainingResendAttempts;
    };

    /// <summary>
    /// Sorted by message ID so Update and MessageInProgress always handle the oldest message first.
    /// </summary>
    private SortedDictionary<int, QueuedMessage> m_queuedMessages;

    private int m_nextOutgoingMessageID;
    private int m_nextIncomingMessageID;

    private readonly int m_id;
    private readonly float m_resendDelay;
    private readonly SendPackageFuction m_sendPackageFuction;
    private int m_lastOrderSent;

    public AckSendReceive( int id, float resendDelay, int baseSendDelay, int randomSendDelay, SendPackageFuction sendPackageFunction )
	{
        m_id = id;
        m_resendDelay = resendDelay;
        m_sendPackageFuction = sendPackageFunction;

        m_nextIncomingMessageID = 0;

        m_queuedMessages = new SortedDictionary<int, QueuedMessage>();

        // Seconds since the Unix epoch, refreshed on every send, so callers can tell how long the
        // channel has been idle.
        m_lastOrderSent = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        LastMessageID = -1;
	}

    public int LastMessageID { get; private set; }

    public string MessageInProgress
    {
        get
        {
            return ( m_queuedMessages.Count > 0 ) ? m_queuedMessages.First().content : null;
        }
    }

    public bool HasMessageInProgress
    {
        get
        {
            return m_queuedMessages.Count > 0;
        }
    }

    public bool HasBlockingMessageInProgress
    {
        get
        {
            // Messages whose text contains "Metrics" do not count as blocking.
            return m_queuedMessages.Count > 0 && !MessageInProgress.Contains( "Metrics" );
        }
    }

    public int LastOrderSent
    {
        get
        {
            return m_lastOrderSent;
        }
    }

    public void Update( float deltaTime )
    {
        List<int> keysToRemove = new List<int>();

        // The dictionary is only changed after this loop, because removing entries while
        // enumerating it would throw.
        foreach( int key in m_queuedMessages.Keys )
        {
            // if message havent been send yet, decrease the delay and check if it should be send
            if( m_queuedMessages[key].delayToSend > 0.0f )
            {
                m_queuedMessages[key].delayToSend -= deltaTime;

                // The first send happens here, in the same frame the send delay runs out.
                if( m_queuedMessages[key].delayToSend <= 0.0f )
                {
                    // after we send the message we need to start the timer to resend it
                    m_queuedMessages[key].delayToResend = m_resendDelay;
                    m_lastOrderSent = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
                    m_sendPackageFuction( m_id, m_queuedMessages[key].content );
                }
            }
                // if messages have been send we are supposed to wait for our acknowledge. 
                // if we wait more than the delay we will resend.
            else if( m_queuedMessages[key].delayToResend > 0.0f )
            {
                m_queuedMessages[key].delayToResend -= deltaTime;
            }
            else
            {
                // always reset the delay and start over
                m_queuedMessages[key].delayToResend = m_resendDelay;
                // Example with a resendDelay of 2: the message goes out when due, then again about
                // every 2 seconds, and is dropped after the third resend unless an ack arrives.
                m_lastOrderSent = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
                m_sendPackageFuction( m_id, m_queuedMessages[key].content );

                // if the remaining attempts reaches 0 the message is removed from the sending queue
                --m_queuedMessages[key].remainingResendAttempts;

                if( m_queuedMessages[key].remainingResendAttempts == 0 )
                {
                    keysToRemove.Add( key );
                }
            }
        }

        foreach( int key in keysToRemove )
        {
            m_queuedMessages.Remove( key );
        }
    }

    // Given a package from the other side of the connection, this removes the sequence header and checks whether it 
    // was an acknowledge of a previously send package (and if so removes it from the pending messages), or whether 
    // it is a new message that needs its own acknowledge being sent. The latter case means this returns the inner
    // package without the sequence header, so it can be handled while the former just returns null.
    public string ReceiveMessage( string packagedMessage )
    {
        string messageHeader;
        int messageID;

        // The empty-string concatenation turns a null package into "" so it is rejected below
        // rather than throwing.
        StringReader stringReader = new StringReader( string.Empty + packagedMessage );

        try
        {
            // Expected first line: a header and an ID, such as "PackageMsg 5"; any parse failure
            // makes the package ignored.
            string firstLine = stringReader.ReadLine();
            string[] splittedFirstLine = firstLine.Split( new char[] { ' ' } );

            messageHeader = splittedFirstLine[0];
            messageID = int.Parse( splittedFirstLine[1] );
        }
        catch
        {
            return null;
        }

        if( messageHeader == k_regularMessageHeader )
        {
            // ID 0 with a Connect body means the peer started again, so both counters and the
            // queue are reset before the ack is sent.
            if( packagedMessage.StartsWith( "PackageMsg 0\nConnect" ) )
            {
                Reset();
            }

            // send back acknowledge message so the other side knows to stop resending the message.
            m_sendPackageFuction( m_id, "PackageAck " + messageID );

            // The ack is sent again for duplicates, because the peer may have missed the earlier
            // one, but the duplicate body is not passed on.
            if( messageID < m_nextIncomingMessageID )
            {
                return null;
            }

            // Later IDs are accepted even when some earlier IDs never arrived; gaps are skipped.
            m_nextIncomingMessageID = messageID + 1;

            return stringReader.ReadToEnd();
        }
        else if( messageHeader == k_acknowledgeMessageHeader )
        {
            // Recorded even for acks of messages that are no longer queued.
            LastMessageID = messageID;

            if( !m_queuedMessages.ContainsKey( messageID ) )
            {
                return null;
            }

            QueuedMessage message = m_queuedMessages[messageID];
            m_queuedMessages.Remove( messageID );

            if( message.sendCompleteCallback != null )
            {
                message.sendCompleteCallback();
            }
        }

        return null;
    }

    /// <summary>
    /// Queues a message for the first send after one resendDelay rather than now, and returns the
    /// framed package.
    /// </summary>
    public string AddMessageToRetryQueue( string message, SendCompleteCallback sendCompleteCallback = null )
    {
        QueuedMessage queuedMessage = new QueuedMessage
        {
            content = k_regularMessageHeader + " " + m_nextOutgoingMessageID + "\n" + message,
            sendCompleteCallback = sendCompleteCallback,
            messageID = m_nextOutgoingMessageID++,

            // Set to resend delay so it does not attempt to send immediately
            delayToSend = m_resendDelay,
            delayToResend = m_resendDelay,
            remainingResendAttempts = k_maximumResendAttempts
        };

        m_queuedMessages.Add( queuedMessage.messageID, queuedMessage );

        return queuedMessage.content;
    }

    /// <summary>
    /// Always returns true; true only means the message was queued and sent once, not that it was
    /// delivered.
    /// </summary>
    public bool SendMessage( string message, out int messageID, SendCompleteCallback sendCompleteCallback = null )
    {
        // construct the package into QueuedMessage object.
        QueuedMessage queuedMessage = new QueuedMessage
        {
            content = k_regularMessageHeader + " " + m_nextOutgoingMessageID + "\n" + message,
            sendCompleteCallback = sendCompleteCallback,
            messageID = m_nextOutgoingMessageID++,

            // Set to zero so it sends immediately
            delayToSend = 0.0f,
            delayToResend = m_resendDelay,
            remainingResendAttempts = k_maximumResendAttempts
        };

        messageID = queuedMessage.messageID;

        // add the message to the list that will be checked in the Update function and resend if needed.
        m_queuedMessages.Add( queuedMessage.messageID, queuedMessage );

        // only send package instantly if message is not delayed
        if( queuedMessage.delayToSend <= 0.0f )
        {
            m_lastOrderSent = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;

            // send the package using the sendPackageFunction
            m_sendPackageFuction( m_id, queuedMessage.content );
        }

        // NB: At this point, we don't actually know whether the package has been delivered or not.
        // For getting feedback as to when whether it was delivered, we'll have to use sequence numbers and call back functions
        // from the Update function and ReceiveMessage.
        return true;
    }

    public void CancelMessageInProgress()
    {
        Reset();
    }

    /// <summary>
    /// Drops every pending message without calling its callback, and restarts numbering at 0 in
    /// both directions.
    /// </summary>
    private void Reset()
    {
        m_queuedMessages.Clear();

        m_nextIncomingMessageID = 0;
        m_nextOutgoingMessageID = 0;
    }
}
