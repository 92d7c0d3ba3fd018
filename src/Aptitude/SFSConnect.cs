/*
 * Wraps one SmartFox client in a Unity component that survives scene loads and turns the client's
 * events into public callbacks that other code subscribes to. InitSmartFox builds a fresh client
 * and hooks its events, Connect opens the connection with the settings made in Awake, and
 * FixedUpdate drains queued events so the handlers run on Unity's main thread. Connection failures
 * set a retry flag that Update counts down in one-second ticks before rebuilding the client and
 * connecting again. After a room join, a repeating timer sends a small extension request every two
 * minutes while a game room is the last one joined.
 */
using System;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Util;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

using UnityEngine;
/*
 * This class for initiating the connection with smartfox server 
 */
namespace Aptitude
{
    public class SFSConnect : MonoBehaviour
    {
        /// <summary>
        /// Cached singleton, filled lazily by Instance when it is first read.
        /// </summary>
        private static SFSConnect mInstance = null;

        string defaultHost = "203.0.113.10";
        string defaultZone = "GamingSSPHP";
        int defaultTcpPort = 9938;
		
        /// <summary>
        /// After a failure or loss, an automatic retry is allowed only while noOfRetryAttempts
        /// stays below this, so a value of 2 permits one automatic retry.
        /// </summary>
        static int MAX_RETRY_ATTEMPTS = 2;
        /// <summary>
        /// The number of one-second ticks Update waits before reconnecting.
        /// </summary>
        static int RECONNECT_WAIT_TIME = 3;
        /// <summary>
        /// Static, so every SFSConnect component shares this one client, and IsInitialized and
        /// IsConnected can be read without an instance.
        /// </summary>
        static SmartFox sfs = null;
        public static SFSConnect Instance
        {
            get
            {
                if (mInstance == null)
                {
                    // Searches the loaded scene only once, on the first read; later reads return
                    // the cached reference.
                    mInstance = FindObjectOfType<SFSConnect>();
                }
                return mInstance;
            }
        }

        public User GetUserById(int userId)
        {
            return sfs.UserManager.GetUserById(userId);
        }

        //Actions
        public Action<bool> onConnection;
        /// <summary>
        /// Each handler below checks its callback for null before invoking it, so unset callbacks
        /// are skipped and these callbacks run inside ProcessEvents.
        /// </summary>
        public Action<string> onConnectionLost;
        public Action<int> onPingPong;
        public Action onLoginSuccess;
        public Action<string, string> onLoginError;
        public Action onLogout;
        public Action<string> onRoomJoined;
        public Action<string> onRoomJoinError;
        public Action onUDPInitSuccess;
        public Action<string> onUDPInitFailure;
        public Action onUserLeaveRoom;
        public Action<string, string, string> onUserDataReceived;
        public Action<string, ISFSObject> onExtensionResponse;

        /// <summary>
        /// Seconds left in the current one-second tick of Update's reconnect countdown.
        /// </summary>
        private float timeLeft = 1.0F;
        double conAttemptStartTime = 0.0;
        double conAttemptEndTime = 0.0;
        /// <summary>
        /// Sticky: once a connection has taken 8 seconds or more, it stays true for the component's
        /// lifetime.
        /// </summary>
        bool slowInternetConnectivity = false;
        int noOfRetryAttempts = 0;
        public bool IsSlowInternetConnectivity { get { return slowInternetConnectivity; } }
        int reconnectCounter = 0;
        /// <summary>
        /// Gate set by a failed or lost connection; it lets Update run the reconnect countdown.
        /// </summary>
        bool canAttempt = false;
        private ConfigData cfg;
        public static bool IsInitialized { get { return sfs != null; } }
        public static bool IsConnected { get { return sfs != null && sfs.IsConnected; } }

        void Awake()
        {
            // Keeps the connection component, and with it the event pumping in FixedUpdate, alive
            // across scene changes.
            DontDestroyOnLoad(gameObject);
            cfg = new ConfigData();
            cfg.Host = defaultHost;
            cfg.Port = defaultTcpPort;
            cfg.Zone = defaultZone;
            cfg.Debug = false;
            cfg.UseBlueBox = false;

            // Replaces the library's text for these login error codes, so OnLoginError passes
            // these messages to onLoginError.
            SFSErrorCodes.SetErrorMessage(200, "Empty username or password..");//login error
            SFSErrorCodes.SetErrorMessage(201, "Incorrect pasword");//login error
            SFSErrorCodes.SetErrorMessage(202, "Invalid Username");//login error
            SFSErrorCodes.SetErrorMessage(203, "User already logged In");//login error
            SFSErrorCodes.SetErrorMessage(204, "Upgrade Game to latest version");//login error
            SFSErrorCodes.SetErrorMessage(206, "Need Authentication");//login error
            SFSErrorCodes.SetErrorMessage(207, "Network error");//login error
        }

        /* 
         * Initiate Smartfox instance with TCP protocol and add corresponding responses.
         */
        public void InitSmartFox()
        {
            // Listeners come off the old client before it is dropped, so its events no longer
            // reach these handlers once a new client replaces it.
            if (sfs != null)
            {
                sfs.RemoveAllEventListeners();
                sfs = null;
            }
            sfs = new SmartFox();
            //Set ThreadSafeMode explicitly, or Windows Store builds will get a wrong default value.
            sfs.ThreadSafeMode = true;

            //configuration 
            sfs.AddEventListener(SFSEvent.CONFIG_LOAD_SUCCESS, OnConfigFileLoaded);
            sfs.AddEventListener(SFSEvent.CONFIG_LOAD_FAILURE, OnConfigFileLoadFailed);
            //Ping Response
            sfs.AddEventListener(SFSEvent.PING_PONG, OnPingPong);
            //connection 
            sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
            sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
            //login
            sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
            sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
            sfs.AddEventListener(SFSEvent.LOGOUT, OnLogout);
            //zone
            sfs.AddEventListener(SFSEvent.ROOM_JOIN, OnRoomJoin);
            sfs.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnRoomJoinError);
            sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserLeaveRoom);
            sfs.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, OnUserVarUpdate);
            //common
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
        }

        void OnPingPong(BaseEvent evt)
        {
            if (onPingPong != null)
                onPingPong((int)evt.Params["lagValue"]);
        }

        public void Connect()
        {
            // The attempt length is later taken as the difference from this start.
            conAttemptStartTime = Time.time;
            // InitSmartFox must run first, because sfs is still null before then.
            sfs.Connect(cfg);
        }

        void Update()
        {
            // The countdown runs only while disconnected, not mid-connect, and after a failure has
            // allowed a retry.
            if (IsInitialized && !sfs.IsConnected && !sfs.IsConnecting && canAttempt)
            {
                timeLeft -= Time.deltaTime;

                // Example: the countdown drops below zero about once per second, and on the third
                // tick reconnectCounter reaches 3, so the reconnect starts about three seconds
                // after the failure.
                if (timeLeft < 0.0)
                {
                    timeLeft = 1F;
                    reconnectCounter++;

                    if (reconnectCounter == RECONNECT_WAIT_TIME)
                    {
                        reconnectCounter = 0;
                        // Cleared before reconnecting so the countdown stops; only OnConnection or
                        // OnConnectionLost can set it again.
                        canAttempt = false;
                        InitSmartFox();
                        Connect();
                    }
                }
            }
        }


        void FixedUpdate()
        {
            //Process incoming packet 
            if (sfs != null)
            {
                // With ThreadSafeMode on, the client queues its events, and they are dispatched
                // here, at the fixed-timestep rate.
                sfs.ProcessEvents();
            }
        }

        void OnRoomJoin(BaseEvent evt)
        {
            // Cancelling first keeps repeated room joins from stacking several two-minute timers.
            CancelInvoke("SendNeverExpireSessionRequest");
            InvokeRepeating("SendNeverExpireSessionRequest", 120f, 120f);
            Room room = (Room)evt.Params["room"];
            Debug.Log("Room join succes " + room.Name);
            if (room.IsGame)
            {
                if (onRoomJoined != null)
                    onRoomJoined(room.Name);
            }

            else if (!sfs.UdpInited)
            {
                if (onUDPInitSuccess != null)
                    onUDPInitSuccess();
            }
            else
            {
                if (onUDPInitSuccess != null)
                    onUDPInitSuccess();
            }
        }

        void OnRoomJoinError(BaseEvent evt)
        {
            if (onRoomJoinError != null)
                onRoomJoinError("Room join failed: " + (string)evt.Params["errorMessage"]);
        }

        void OnConnection(BaseEvent evt)
        {
            conAttemptEndTime = Time.time;

            // Example: a start at 2.0 s and a success at 11.0 s gives 9 s, which is 8 or more, so
            // the slow flag is set.
            if ((bool)evt.Params["success"])
            {

                noOfRetryAttempts = 0;
                canAttempt = false;
                slowInternetConnectivity |= conAttemptEndTime - conAttemptStartTime >= 8;

                if (onConnection != null)
                    onConnection(true);
            }
            else
            {
                // Restarts the one-second tick so Update's countdown begins fresh from this
                // failure.
                timeLeft = 1.0F;
                noOfRetryAttempts++;
                // First failure: the count becomes 1, which is below 2, so the retry panel shows
                // and an automatic retry is queued. A second failure makes the count 2, and
                // onConnection(false) is raised instead.
                if (noOfRetryAttempts < MAX_RETRY_ATTEMPTS)
                {
                    UIManager.Instance.EnablePanel(PanelType.RetryConnection, true);
                    canAttempt = true;

                }
                else if (onConnection != null)
                    onConnection(false);
            }
        }

        void OnConnectionLost(BaseEvent evt)
        {
            Debug.Log("Connection Lost");
            // A lost connection counts against the same retry budget as a failed connect, and only
            // a successful connection resets it.
            noOfRetryAttempts++;
            if (noOfRetryAttempts < MAX_RETRY_ATTEMPTS)
                canAttempt = true;

            timeLeft = 1.0F;
            if (onConnectionLost != null)
            {
                string reason = (string)evt.Params["reason"];
                onConnectionLost("Connection was lost; reason is: " + reason);
            }
        }

        void OnLogin(BaseEvent evt)
        {
            Debug.Log("OnLogin Success");
            if (onLoginSuccess != null)
                onLoginSuccess();

            // Lag monitoring starts only after login, with a 10-second interval, and its results
            // come back through PING_PONG to OnPingPong.
            sfs.EnableLagMonitor(true, 10);
        }

        void OnLoginError(BaseEvent evt)
        {
            Debug.Log("OnLogin Error");
            if (onLoginError != null)
            {
                // The error code is converted to text before it is passed on with the message.
                string errorCode = evt.Params["errorCode"].ToString();
                onLoginError((string)evt.Params["errorMessage"], errorCode);
            }

        }

        void OnLogout(BaseEvent evt)
        {
            if (onLogout != null)
                onLogout();
        }


        void OnUserLeaveRoom(BaseEvent evt)
        {
            Room room = (Room)evt.Params["room"];
            User user = (User)evt.Params["user"];

            // Only the local user leaving a game room raises onUserLeaveRoom; other users leaving
            // are ignored.
            if (room.IsGame && user.IsItMe)
            {
                if (onUserLeaveRoom != null)
                    onUserLeaveRoom();
            }
        }

        void OnUserVarUpdate(BaseEvent evt)
        {
            // Variables the user does not carry stay empty strings in the callback.
            string name = string.Empty;
            string balance = string.Empty;
            string joinedRooms = string.Empty;
            SFSUser user = (SFSUser)evt.Params["user"];
            List<UserVariable> sfsVars = user.GetVariables();
            foreach (UserVariable sfsVar in sfsVars)
            {
                if (sfsVar.Name == "name")
                    name = sfsVar.GetStringValue();
                if (sfsVar.Name == "rooms")
                    joinedRooms = sfsVar.GetStringValue();
                else if (sfsVar.Name == "balance")
                    balance = sfsVar.GetStringValue();
            }
            if (onUserDataReceived != null)
                onUserDataReceived(name, balance, joinedRooms);
        }

        void OnExtensionResponse(BaseEvent evt)
        {
            string cmd = (string)evt.Params["cmd"];
            ISFSObject dt = (SFSObject)evt.Params["params"];
            if (onExtensionResponse != null)
                onExtensionResponse(cmd, dt);

        }

        void OnConfigFileLoaded(BaseEvent evt)
        {
            Debug.Log("Config File Found ");
            // Resets the start time used by OnConnection's slow-connection check.
            conAttemptStartTime = Time.time;
        }

        void OnConfigFileLoadFailed(BaseEvent evt)
        {
            Debug.Log("Config File Not Found");
        }

        public void SendExtensionRequest(string cmd, ISFSObject requestData)
        {
            // The request is sent with the last joined room.
            Room lastRoom = sfs.LastJoinedRoom;
            ExtensionRequest request = new ExtensionRequest(cmd, requestData, lastRoom);
            sfs.Send(request);
        }

        public void JoinRoom(string roomName)
        {
            Debug.Log("roomName: " + roomName);
            ISFSObject requestData = new SFSObject();
            // Joining goes through the server extension command join_room, with the app version
            // and a fixed game type, and not through the client's own room-join request.
            requestData.PutText("room_name", roomName);
            requestData.PutText("game_version", Application.version);
            requestData.PutText("game_type", "P");//PLATFORM_CODE
            SendExtensionRequest("join_room", requestData);
        }

        void SendNeverExpireSessionRequest()
        {
            // The keep-alive is sent only while connected and when the last joined room is a game
            // room; otherwise the timer tick does nothing.
            if (sfs.IsConnected)
            {
                Room lastRoom = sfs.LastJoinedRoom;
                if (lastRoom != null)
                {
                    if (lastRoom.IsGame)
                    {
                        SendExtensionRequest("dummy", new SFSObject());
                    }
                }
            }
        }

        public void SendLoginRequest(String username, String password)
        {
            ISFSObject loginData = new SFSObject();
            // Login sends extra data: a fixed room name, the app version, Unity's device
            // identifier and a fixed device type, and it logs into the zone the client currently
            // holds.
            loginData.PutText("room_name", "TC1");
            loginData.PutText("game_version", Application.version);
            loginData.PutText("mac_address", SystemInfo.deviceUniqueIdentifier);
            loginData.PutText("device_type", "P");
            sfs.Send(new LoginRequest(username, password, sfs.CurrentZone, loginData));
        }

        public void SendLogoutRequest()
        {
            sfs.Send(new LogoutRequest());
        }

        public void OnApplicationQuit()
        {
            // Listeners are removed first so the disconnect does not call the connection-lost
            // handler while the app quits.
            if (sfs != null && sfs.IsConnected)
            {
                sfs.RemoveAllEventListeners();
                sfs.Disconnect();
                sfs.KillConnection();
                Debug.Log("disconnected");
            }
        }
    }
}
