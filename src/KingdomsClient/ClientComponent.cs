/*
 * Base Unity behaviour for a client scene, linking the UI, per-frame timing and an acknowledged
 * HTTP message channel to the server. Awake makes this the client's active component and builds
 * the UI. Start runs the subclass Initialise; m_ackSendReceive exists only once a subclass calls
 * Initialise(address). Each Update measures real time, advances the dynamic texture manager and
 * calls FrameStepUpdate, which ticks the ack channel and message bars. HTTP replies and errors
 * enter a locked queue from WebRequest callbacks and are drained by ProcessServerMessages into the
 * subclass's ProcessServerMessage. NGUI press, drag and scroll events become finger callbacks,
 * with a minimum distance before movement counts as a drag.
 */
using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

namespace KingdomsClient
{
    public abstract class ClientComponent : MonoBehaviour
    {
        public bool ReloadScene { get; set; }

        protected delegate void ProcessServerMessageErrorCallback(string message);

        /// <summary>
        /// Passed to AckSendReceive inside Initialise(address), so a subclass must change it before
        /// that call for it to take effect.
        /// </summary>
        protected float m_resendMessageSeconds = 5.0f;
        protected bool Destroyed { get; private set; }
        protected string AckSendReceiveAddress { get; private set; }

        public DynamicTextureManager DynamicTextureManager { get { return m_dynamicTextureManager; } }

        protected const ShopType ClientShopType = ShopType.Steam;

        protected AckSendReceive m_ackSendReceive;
        protected int m_baseSendDelay;
        protected int m_randomSendDelay;
        protected float m_debugTimeMultiplier = 1.0f;
        /// <summary>
        /// Filled by OnReceive and OnError and emptied by ProcessServerMessages, all of which lock
        /// on this instance, so reads and writes of the queue are serialised.
        /// </summary>
        private readonly Queue<HTTPResponse> m_pendingServerMessages = new Queue<HTTPResponse>();
        private readonly DynamicTextureManager m_dynamicTextureManager = new DynamicTextureManager();
        private static float ms_timeToAddNextUpdate = 0.0f;
        private readonly List<string> m_queuedMessages = new List<string>();
        /// <summary>
        /// Static, so it is shared by every component; only Update increases it and only
        /// ResetTimeSinceConnect clears it.
        /// </summary>
        private static float ms_timeSinceConnect = 0.0f;

        protected abstract void Initialise();
        protected abstract bool ProcessServerMessage(string message);

        protected virtual bool IsConnectedToServer { get { return false; } }

        public static float DuelDisplayTimeout;

        /// <summary>
        /// Measured in seconds, because it is compared against Unix time.
        /// </summary>
        private const int m_mobileConnectionKeepAliveInterval = 5;
        private int m_lastMobileConnectionKeepAlive = 0;

        public MessageBar MessageBar { get; private set; }
        public MessageBar LiveOpsMessageBar { get; private set; }

        public bool HasPendingMessage { get { return m_ackSendReceive.HasMessageInProgress; } }

        public bool HasBlockingPendingMessage { get { return m_ackSendReceive.HasBlockingMessageInProgress; } }

        public float DeltaRealtime { get; private set; }

        /// <summary>
        /// Sends at most one ping per interval: with the last ping at 1000, a call at 1005 does
        /// nothing (1005 is not greater than 1005) and a call at 1006 sends and records 1006. The
        /// ping goes straight to SendHTTPMessage and skips AckSendReceive, but its "/?send.c"
        /// request still routes the reply through ReceiveMessage.
        /// </summary>
        protected void KeepMobileConnectionsAlive()
        {
            int nowUnixTime = TimeHelpers.GetUnixTime();
            if (nowUnixTime > m_lastMobileConnectionKeepAlive + m_mobileConnectionKeepAliveInterval)
            {
                SendHTTPMessage(AckSendReceiveAddress, "/?send.c&compression=1&session=" + Client.ClientSettings.SessionID + "&order=ping");
                m_lastMobileConnectionKeepAlive = nowUnixTime;
            }
        }
        
        public static string TWASID { get; set; }
        
        public static float TimeSinceConnect { get { return ms_timeSinceConnect; } }

        public static Transform UIRoot { get; private set; }

        protected static LoadingPanel ms_loadingPanel;

        public void Awake()
        {
            // force a garbage collection as we don't need it anymore and it could a nice time to do it
            System.GC.Collect();

            Application.targetFrameRate = 90;
            Time.timeScale = 1.0f;

            // Set UI to default
            NGUIHelpers.ResetUIScale();
            Client.Instance.ActiveComponent = this;

            InitialiseUI();
        }

        public void Start()
        {
            // The `as` casts are truthy only for that subclass. The drag threshold is a fraction
            // of screen height, for example 0.05 × 1080 = 54 pixels; for any other subclass it
            // stays 0, so any movement counts as a drag.
            if (this as ClientBattle)
            {
                m_minMoveDrag = Client.ClientSettings.MinMoveToDragBattle * Screen.height;
            }
            if (this as ClientRealm)
            {
                m_minMoveDrag = Client.ClientSettings.MinMoveToDragRealm * Screen.height;
            }

            Initialise();
            SimpleProfiler.FrameCountForAverage = 1;
            // base the deltatime on the time when we get here, the perframe stuff actually started way earlier on desktop
            m_realtimeSinceStartup = Time.realtimeSinceStartup;
        }

        protected virtual void FrameStepPostUpdate() { }

        protected virtual void FrameStepPostUpdate(float deltaGameTime) { }

        public void Update()
        {
            // Once Destroy has set this flag, Update does no work and TimeSinceConnect stops
            // growing.
            if (Destroyed)
            {
                return;
            }

            //If the loading panel isn't set, try and find it
            if (ms_loadingPanel == null)
            {
                // The camera comes from the "Loading" scene that InitialiseUI loads additively, so
                // the lookup is retried every frame until that scene is present.
                var go = GameObject.Find("LoadingCamera");
                if (go != null)
                    ms_loadingPanel = new LoadingPanel(go.GetComponent<Camera>());
            }

            var newRealtimeSinceStartup = Time.realtimeSinceStartup;
            // Uses unscaled real time, so Time.timeScale does not affect the delta passed to frame
            // updates.
            DeltaRealtime = newRealtimeSinceStartup - m_realtimeSinceStartup;
            m_realtimeSinceStartup = newRealtimeSinceStartup;
            
            m_dynamicTextureManager.FramestepUpdate();

            float addedAnimationTime = 0.0f;
            // Exceptions from subclass frame logic are logged and not rethrown, so later frames
            // still run and TimeSinceConnect still advances.
            try
            {
                FrameStepUpdate(DeltaRealtime, addedAnimationTime);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            ms_timeSinceConnect += DeltaRealtime;
        }

        public void LateUpdate() { FrameStepPostUpdate(); }

        public void OnApplicationQuit()
        {
            if (IsConnectedToServer)
            {
                SendClientMessage("Quit");
            }

            // Disconnect from the server and return to splash screen.
            WebRequest.DisconnectAll();

            //call application quit function after to send last message is send properly
            ApplicationQuit();

            // Cleanup
            Destroy();
        }

        public virtual void GlobalOnButtonClicked(UIButton button) { }

        /// <summary>
        /// Returns the id AckSendReceive assigns to the message; this needs the channel created by
        /// Initialise(address).
        /// </summary>
        public int SendClientMessage(string message)
        {
            int id;
            m_ackSendReceive.SendMessage(message, out id, null);
            return id;
        }

        /// <summary>
        /// Adds to a static total that is shared by every component.
        /// </summary>
        public static void AddTime(float secondsToAdd)
        {
            ms_timeToAddNextUpdate += secondsToAdd;
        }

        public void ResetAcksendReceive()
        {
            m_ackSendReceive.CancelMessageInProgress();
        }

        protected virtual void FrameStepUpdate(float deltaRealtime, float addedTime)
        {
            // Sends at most one queued message per frame, and only when none is in progress, so
            // queued messages go out first in, first out.
            if (!HasPendingMessage && m_queuedMessages.Count > 0)
            {
                string queuedMessage = m_queuedMessages[0];
                m_queuedMessages.RemoveAt(0);
                SendClientMessage(queuedMessage);
            }

            if (m_ackSendReceive != null)
            {
                m_ackSendReceive.Update(deltaRealtime);
            }
            if (MessageBar != null)
            {
                MessageBar.FrameStepUpdate(deltaRealtime);
            }
            if (LiveOpsMessageBar != null)
            {
                LiveOpsMessageBar.FrameStepUpdate(deltaRealtime);
            }
        }

        protected virtual void ApplicationQuit() { }

        /// <summary>
        /// Replaces '.', ';' and ':' with '_', so a model string "A1.2;b" becomes "A1_2_b".
        /// </summary>
        protected static string ClientDeviceType
        {
            get
            {
                string name = SystemInfo.deviceModel;
                name = name.Replace('.', '_');
                name = name.Replace(';', '_');
                name = name.Replace(':', '_');
                return name;
            }
        }

        //Remove all objects to reset the scene
        public virtual void Destroy()
        {
            // OnApplicationQuit also calls this; Destroyed is set last, and from then on Update
            // returns at once.
            Resources.UnloadUnusedAssets();
            UIPanel.ReleaseLists();// HACK added for NGUI, would be better if NGUI cleaned this up on scene change
            m_dynamicTextureManager.Destroy();

            Destroyed = true;
        }

        protected void Initialise(string ackSendReceiveAddress)
        {
            AckSendReceiveAddress = ackSendReceiveAddress;
            // The channel starts at id 0 and sends through AckSendReceiveSendFunction, so the
            // delay fields must already hold their values when this runs.
            m_ackSendReceive = new AckSendReceive(0, m_resendMessageSeconds, m_baseSendDelay, m_randomSendDelay, AckSendReceiveSendFunction);
        }
        
        protected void SendHTTPMessage(string serverAddress, string message)
        {
            // The message must begin with the path and query, because it is appended directly
            // after the address.
            WebRequest.Send("http://" + serverAddress + message, OnError, OnReceive, null);
        }

        /// <summary>
        /// Drains the whole queue under the lock. Only a 200 reply with a non-empty body is parsed;
        /// every other reply goes to errorCallback with its message, or is dropped if no callback
        /// is given. The synthetic 404 from OnError always takes the error path. Returns true if
        /// any reply produced processed content.
        /// </summary>
        protected bool ProcessServerMessages(ProcessServerMessageErrorCallback errorCallback = null)
        {
            bool processedSomething = false;
            lock (this)
            {
                while (m_pendingServerMessages.Count > 0)
                {
                    HTTPResponse response = m_pendingServerMessages.Dequeue();
                    if (response.Code == 200 && response.BytesRead > 0) //-V3012
                    {
                        if (ProcessServerMessage(response.Request, response.Bytes))
                        {
                            processedSomething = true;
                        }
                    }
                    else
                    {
                        if (errorCallback != null)
                        {
                            errorCallback(response.Message);
                        }
                    }
                }
            }
            return processedSomething;
        }

        protected virtual void InitialiseUI()
        {
            UICamera.fallThrough = gameObject;

            // Hang on to a reference to the UI so we can use it to set player info
            UIRoot = GameObject.Find("UIRoot").transform;

            // Hack around all the broken UI layouts! (should be 1080)
            bool isWin64 = QualityTypeInfo.IsWindows(Client.ClientSettings.Quality);
            // Setting the minimum, maximum and manual heights to one value fixes the UI height:
            // 1080 for Windows quality settings, otherwise 960.
            UIRoot.GetComponent<UIRoot>().minimumHeight = isWin64 ? 1080 : 960;
            UIRoot.GetComponent<UIRoot>().maximumHeight = isWin64 ? 1080 : 960;
            UIRoot.GetComponent<UIRoot>().manualHeight  = isWin64 ? 1080 : 960;

            // Load LoadPanel
            if (ms_loadingPanel == null)
            {
                Application.LoadLevelAdditive("Loading");
            }

            var t = UIRoot.FindIncludingInactive("MessageBarNode");
            // MessageBarNode is used without a null check, while the live-ops node below is
            // optional.
            MessageBar = new MessageBar(t.gameObject);

            t = UIRoot.FindIncludingInactive("LiveOpsMessageBarNode");
            if (t != null)
            {
                LiveOpsMessageBar = new MessageBar(t.gameObject);
            }
        }

        public static void ReturnToLogin(string message)
        {
            if (Login.InitialMessageToShow == null)
            {
                Login.InitialMessageToShow = string.Empty;
            }

            LocalizedStringID test = LocalizedStringID.None;
            // Treats the message as a LocalizedStringID name, ignoring case. If parsing fails, the
            // exception is swallowed and test stays None, so the raw text is shown instead.
            try { test = (LocalizedStringID)Enum.Parse(typeof(LocalizedStringID), message, true); } catch (Exception) { }
            if (test != LocalizedStringID.None)
            {
                message = Client.Instance.LanguageManager.GetLocalizedString(test);
            }

            Login.InitialMessageToShow = message;
            Client.Instance.GotoLogin();
        }

        protected void ResetTimeSinceConnect()
        {
            ms_timeSinceConnect = 0.0f;
        }

        private void OnReceive(string message, HTTPResponse response)
        {
            lock (this)
            {
                m_pendingServerMessages.Enqueue(response);
            }
        }
        
        private void OnError(string message, HTTPResponse response)
        {
            if (response == null)
            {
                // A null response is replaced by a 404 with zero bytes, so the error still reaches
                // the queue and errorCallback.
                response = HTTPResponse.CreateResponse(404, "ERROR", 0);
            }
            lock (this)
            {
                m_pendingServerMessages.Enqueue(response);
            }
        }

        private bool ProcessServerMessage(string request, byte[] inputBytes)
        {
            // Returns false for input under 2 bytes. Input that starts with 'Z','|' is a zlib
            // payload: 100 bytes in gives 98 bytes to inflate, decoded as ASCII. Replies with no
            // request that contain "Package", and every "/?send.c" reply, pass through
            // ReceiveMessage. A null result there leaves nothing for the subclass.
            string serverMessage = Encoding.Default.GetString(inputBytes);

            if (inputBytes.Length < 2)
            {
                return false;
            }

            //Test if the input byte stream is compressed, if so decompress
            if (inputBytes[1] == '|' && inputBytes[0] == 'Z')
            {
                byte[] zBytes = new byte[inputBytes.Length - 2];
                System.Buffer.BlockCopy(inputBytes, 2, zBytes, 0, zBytes.Length);
                byte[] decompressedBytes = ZLIBW.Decompress(zBytes);
                serverMessage = Encoding.ASCII.GetString(decompressedBytes);
            }

            // AckSendReceive messages
            if (request == null)
            {
                if (serverMessage.Contains("Package"))
                    serverMessage = m_ackSendReceive.ReceiveMessage(serverMessage);
            }
            else if (request.Contains("/?send.c"))
            {
                serverMessage = m_ackSendReceive.ReceiveMessage(serverMessage);
            }

            bool processedSomething = false;
            if (serverMessage != null)
            {
                processedSomething = ProcessServerMessage(serverMessage);
            }
            return processedSomething;
        }

        private void AckSendReceiveSendFunction(int id, string message)
        {
            // The order text is URL-escaped so that it fits in a single query parameter.
            SendHTTPMessage(AckSendReceiveAddress, "/?send.c&compression=1&session=" + Client.ClientSettings.SessionID + "&order=" + WWW.EscapeURL(message));
        }

        public virtual void OnFingerDown(Vector2 position, int touchID) { }

        protected virtual void OnFingerUp(Vector2 position, int touchID, bool drag) { }

        protected virtual void OnFingerDragged(Vector2 position, int touchID) { }

        protected virtual void OnFingerScroll(Vector2 position, float delta) { }

        private float m_realtimeSinceStartup;
        private bool m_fingerDrag;
        private Vector2 m_fingerDownPosition;
        private float m_minMoveDrag;

        public static LoadingPanel LoadingPanel { get { return ms_loadingPanel; } }

        public void OnPress(bool isDown)
        {
            int touchID = UICamera.currentTouchID;
            // Under the mouse scheme, only touch id -1 is handled; events from other mouse buttons
            // are ignored.
            if (UICamera.currentScheme == UICamera.ControlScheme.Mouse && touchID != -1)
            {
                return;
            }
            
            Vector2 position = UICamera.lastTouchPosition;
            if (isDown)
            {
                // A press clears the drag flag and records the start point, which OnDrag uses to
                // measure drag distance.
                m_fingerDrag = false;
                m_fingerDownPosition = position;
                OnFingerDown(position, touchID);
            }
            else
            {
                OnFingerUp(position, touchID, m_fingerDrag);
            }
        }

        private void OnDrag(Vector2 delta)
        {
            int touchID = UICamera.currentTouchID;
            if (UICamera.currentScheme == UICamera.ControlScheme.Mouse && touchID != -1)
            {
                return;
            }
            
            Vector2 position = UICamera.lastTouchPosition;

            if (m_fingerDrag == false)
            {
                float dragLength = (position - m_fingerDownPosition).magnitude;

                // The drag flag turns on once the pointer moves more than m_minMoveDrag from the
                // press point. It stays on until the next press, and from then on every drag
                // forwards the frame delta, not a position.
                if (dragLength > m_minMoveDrag)
                {
                    m_fingerDrag = true;
                }

            }

            if (m_fingerDrag)
            {
                OnFingerDragged(delta, touchID);
            }
        }

        private void OnScroll(float delta)
        {
            // Scroll is forwarded with the last touch position and the scroll amount.
            OnFingerScroll(UICamera.lastTouchPosition, delta);
        }
    }
}
