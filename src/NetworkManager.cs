/*
 * Runs both ends of a one-player legacy network session through the master server. Start checks
 * LAN reachability, takes the text fetched from a web service as the room name, and uses the
 * device name as the host comment. Non-mobile builds then register as a dedicated server and build
 * an MD5 session id. Mobile builds act as clients: Update sends one host-list request once the
 * delay has passed, OnMasterServerEvent filters the reply and either connects or offers buttons in
 * OnGUI, and failure paths call SearchServer to rearm the request. Server callbacks spawn and
 * remove the networked helper objects, and SendScore reports the best score.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public class NetworkManager : MonoBehaviour {
    bool isClient = false;

    /// <summary>
    /// Set once a host-list request is out and cleared only by SearchServer, so Update asks just
    /// once per search.
    /// </summary>
    bool requestHasBeenSent = false;
    public float delayBetweenRequests;
    float lastServerResponse;    //Last time we asked for a list of server.

    bool  wifiOn = false;
    bool internetAccess = false;
    bool externalIPFound = false;

    public const string DEV_UNIQUE_GAME_NAME = "RiftBasket";
	public const int DEV_PORT = 26673;

    /// <summary>
    /// The host last passed to ConnectHost; the success and failure messages read its comment, so
    /// it must be set before those callbacks fire.
    /// </summary>
    HostData serverData;
    private HostData[] hostList;
    string host_roomName = "Anonymous room";
    string host_comment = "Anonynous device";

    string log = string.Empty;

    bool startDone = false;

    IEnumerator Start() {
        if(Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) {

            wifiOn = true;

            // Any non-empty response body becomes the room name exactly as received.
            WWW www = new WWW("http://icanhazip.com");
            yield return www;

            if(www.error == null) {
				internetAccess = true;

                if(www.text != string.Empty) {
                    externalIPFound = true;
                    host_roomName = www.text;
                } else {
                    externalIPFound = false;
                    log = "Can't get the external IP.";
                    Debug.Log("Can't find the external IP.");
                }
            } else {
                internetAccess = false;
                log = "No internet connection.";
                Debug.Log("www.error=" + www.error + "#");
            }
        } else {
            wifiOn = false;
        }

        host_comment = SystemInfo.deviceName;

        // An empty device name only sets the log, but that non-empty log then suppresses the
        // session id below.
        if(host_comment == string.Empty) {
            log = "No device name found.";
            Debug.Log("No device name found.");
        }
        
        if(!Globals.isMobile) {
            MasterServer.dedicatedServer = true;

            //	Register the Host

            RegisterHost();
            
            // Any message set above (no internet, no IP, no device name) skips the session id,
            // leaving Session.instance.id empty, which in turn stops SendScore.
            if(log == string.Empty) {   //    If no error
                // Generate a session ID
                System.DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
                int timestamp = (int) (System.DateTime.UtcNow - epochStart).TotalSeconds; // Time unique everytime.

                byte[] randomBytes = new byte[16];
                new RNGCryptoServiceProvider().GetBytes(randomBytes);

                // Joins the device name, room name, seconds count and 16 random bytes in hex, then
                // hashes the result to 32 lowercase hex characters.
                string sessionID = host_comment + host_roomName + timestamp.ToString() + BitConverter.ToString(randomBytes).Replace("-", string.Empty);
                sessionID = GetMD5(sessionID);

                Session.instance.id = sessionID;
            }
        }

        // Starting one delay in the past lets the first request go out on the first eligible
        // Update instead of waiting.
        lastServerResponse = -delayBetweenRequests;
        startDone = true;
    }

    void Update() {
        if(startDone && Globals.isMobile && !isClient && wifiOn && !requestHasBeenSent) {   //    If this application is run as a client

            //	If not start a search for servers
            if(Time.realtimeSinceStartup - lastServerResponse > delayBetweenRequests) {
                // Fires once delayBetweenRequests seconds of real time have passed since the last
                // SearchServer call.
                MasterServer.RequestHostList(DEV_UNIQUE_GAME_NAME);
                requestHasBeenSent = true;
            }
        }
    }

    void OnGUI() {
        if(Globals.isMobile) {

            if(!wifiOn) {
                GUILayout.Box("You need to turn on the Wifi on this device to connect to a server.", GUILayout.Width(Screen.width));
            } else if(!internetAccess) {
                GUILayout.Box("You don't have access to internet. Please fix it.", GUILayout.Width(Screen.width));
            } else {
                GUILayout.Label(log, GUILayout.Height(80));

                if(hostList != null) {
                    bool hasCorrectHost = false;

                    foreach(HostData element in hostList) {
                        // Only hosts with a free slot get a button; when none qualify,
                        // SearchServer rearms a new request.
                        if(element.connectedPlayers < element.playerLimit) {
                            hasCorrectHost = true;

                            if(GUILayout.Button(element.comment, GUILayout.Height(80))) {
                                //    Connect to this server !
                                ConnectHost(element);
                            }
                        }
                    }

                    if(!hasCorrectHost) {
                        SearchServer();
                    }
                }
            }

        }
    }

    void OnMasterServerEvent(MasterServerEvent serverEvent) {

        if(serverEvent == MasterServerEvent.HostListReceived) {

            isClient = false;

            // FilterAvailableServers returns null both for a missing reply and for an empty
            // result, so this one check covers both.
            hostList = FilterAvailableServers(MasterServer.PollHostList());

            if(hostList != null) {
                if(hostList.Length > 1) {
                    log = hostList.Length + " servers available. Please choose one.";
                } else if(hostList.Length == 1) {
                    // A single candidate is joined without asking, while two or more wait for a
                    // button press in OnGUI.
                    ConnectHost(hostList[0]);
                }
            } else {
                log = "No server available.";
                SearchServer();
            }
		
            // Clears the polled list so the next request does not return stale hosts.
            MasterServer.ClearHostList();
        } else if(serverEvent == MasterServerEvent.RegistrationSucceeded) {
        }
    }

    void OnConnectedToServer() {
        log = "Connected to " + serverData.comment;
        isClient = true;

        hostList = null;

        // The client creates the launcher and scoreboard synchroniser as network objects in group
        // 0 so the server gets them too.
        Network.Instantiate(Resources.Load("Launcher"), Vector3.zero, Quaternion.identity, 0);
        Network.Instantiate(Resources.Load("ScoreboardSynchronizer"), Vector3.zero, Quaternion.identity, 0);
    }
	
    void OnFailedToConnect(NetworkConnectionError error) {
        if(Globals.isMobile) {
            string message = "Connection to " + serverData.comment + " failed";

            // Errors not listed here keep the generic message.
            switch(error) {
            case NetworkConnectionError.InvalidPassword:
                message = "Connection to " + serverData.comment + " failed: wrong password.";
                break;

            case NetworkConnectionError.TooManyConnectedPlayers:
                message = "Connection to " + serverData.comment + " failed: the game room is full.";
                break;

            case NetworkConnectionError.ConnectionBanned:
                message = "Connection to " + serverData.comment + " failed: you are banned from this server.";
                break;

            case NetworkConnectionError.NATTargetConnectionLost:
                message = "Connection to " + serverData.comment + " failed: the server is no longer up.";
                break;
            }

            log = message;
            Debug.Log("Network.Connect() to " + serverData.comment + " error: " + error.ToString());
	
            isClient = false;

            SearchServer();
        }
    }
	
    void OnDisconnectedFromServer(NetworkDisconnection info) {
        DestroyLauncher();
        DestroyScoreboardSynchonizer();

        log = "Disconnected.";
        SearchServer();
    }
	
    void OnPlayerConnected() {
        // On the server, a joining player replaces any local launcher, and a HoopObserver is
        // spawned.
        GameObject launcher = GameObject.FindWithTag("Launcher");

        if(launcher) {
            Destroy(launcher);
        }

        Network.Instantiate(Resources.Load("HoopObserver"), Vector3.zero, Quaternion.identity, 0);
    }

    void OnPlayerDisconnected(NetworkPlayer player) {
        DestroyHoopObserver();

        // Removes the launcher through its NetworkView id; a running game then ends, and the
        // player's buffered RPCs and objects are cleared before the host registers again.
        Network.Destroy(GameObject.FindWithTag("Launcher").GetComponent<NetworkView>().viewID);

        if(Globals.phase == Phase.Playing) {
            PhaseManager.instance.EndGame(false);
        }

        Network.RemoveRPCs(player);
        Network.DestroyPlayerObjects(player);
		
        // If a player leave, register the server again
        RegisterHost();
    }

    void OnDestroy() {
        Network.Disconnect();
    }

    void DestroyLauncher() {
        GameObject launcher = GameObject.FindGameObjectWithTag("Launcher");
        if(launcher) {
            Network.Destroy(launcher);
        }
    }

    void DestroyScoreboardSynchonizer() {
        GameObject obj = GameObject.Find("ScoreboardSynchronizer");
        if(obj) {
            Network.Destroy(obj);
        }
    }

    void DestroyHoopObserver() {
        GameObject observer = GameObject.Find("HoopObserver");
        if(observer) {
            Network.Destroy(observer);
        }
    }

    /// <summary>
    /// Shared reset for every failure path: it rearms the host-list request and restarts the delay
    /// from now.
    /// </summary>
    void SearchServer() {
        isClient = false;
        requestHasBeenSent = false;

        lastServerResponse = Time.realtimeSinceStartup;
    }

    //	Pick one server
    void ConnectHost(HostData hostData) {
        //	Connect to one HostData from the list
        serverData = hostData;

        log = "Connecting to " + serverData.comment + "...";

        NetworkConnectionError err = Network.Connect(hostData);
    }

    HostData[] FilterAvailableServers(HostData[] hostData) {
        if(hostData == null) {
            return null;
        }

        List<HostData> availableServer = new List<HostData>();

        foreach(HostData element in hostData) {
            // Keeps hosts whose gameName equals host_roomName and that have a free slot; an empty
            // result comes back as null.
            if((element.gameName.Equals(host_roomName)) && ((element.connectedPlayers < element.playerLimit))) {
                availableServer.Add(element);
            }
        }

        if(availableServer.Count > 0) {
            return availableServer.ToArray();
        }

        return null;
    }

    void RegisterHost() {
        if(!Network.isServer) {
            // InitializeServer runs only when not already serving, so registering again after a
            // player leaves reuses the running server with at most one connection.
            Network.InitializeServer(1, DEV_PORT, false);   //    Dedicated server only 1 player
        }

        Network.maxConnections = 1;

        MasterServer.RegisterHost(DEV_UNIQUE_GAME_NAME, host_roomName, host_comment);
    }

    public void UnregisterHost() {
    }

    public IEnumerator SendScore() {
        // Needs a positive best score and a session id; the path carries the MD5 of the session id
        // rather than the id itself.
        if(Globals.bestScore > 0 && Session.instance.id != string.Empty) {
            Debug.Log("Sending score...");

            string url = "http://scores.example/baskhead/save-score/" + GetMD5(Session.instance.id) + "/" + Globals.bestScore.ToString();
            Debug.Log("URL=#" + url + "#");

            WWW www = new WWW(url);
            yield return www;

            Debug.Log("www.text=#" + www.text + "#");

            if(www.error == null) {
                Debug.Log("No www.error");

                // scoreSent turns true only when the body is exactly "ok"; any other reply leaves
                // it false.
                if(www.text == "ok") {
                    Debug.Log("Score sent!");
                    Session.instance.scoreSent = true;
                }
            } else {
                Debug.DebugBreak();
                Debug.Log("Yes www.error");
            }
        }
    }

    string GetMD5(string toHash) {
        // ASCII encoding turns each non-ASCII character into '?' before hashing, and the 16-byte
        // digest comes back as 32 lowercase hex characters.
        byte[] bytes = Encoding.ASCII.GetBytes(toHash);

        byte[] hashBytes = MD5.Create().ComputeHash(bytes);
        return BitConverter.ToString(hashBytes).Replace("-", string.Empty).ToLower();
    }
}
