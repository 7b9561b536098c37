// Stand-in for Unity's WWW/WWWForm (real HTTP through .NET's HttpClient, which follows the
// http_proxy setting), the legacy in-process networking, GUILayout and Analytics.
// It draws nothing, plays no sound and simulates no physics.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<string> _fields = new List<string>();
        public void AddField(string fieldName, string value) { _fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        /// <summary>The fields, url-encoded.</summary>
        public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", _fields)); } }
    }

    /// <summary>GET, or POST of form data. A coroutine that yields it resumes once the request is over.</summary>
    public class WWW
    {
        readonly Task _task;
        byte[] _bytes;
        string _error;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, byte[] postData)
        {
            this.url = url;
            _task = Task.Run(() => Fetch(url, postData));
        }

        public string url { get; private set; }
        public bool isDone { get { return _task.IsCompleted; } }
        public string error { get { Wait(); return _error; } }
        /// <summary>
        /// Waits for the request to end before returning. Unity's WWW does not block; its data
        /// stays empty while the download is still running.
        /// </summary>
        public byte[] bytes { get { Wait(); return _bytes ?? new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture
        {
            get
            {
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(bytes);
                return tex;
            }
        }

        internal void Wait() { _task.Wait(); }

        async Task Fetch(string url, byte[] postData)
        {
            try
            {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                {
                    HttpResponseMessage response;
                    if (postData == null) response = await client.GetAsync(url);
                    else
                    {
                        ByteArrayContent content = new ByteArrayContent(postData);
                        content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                        response = await client.PostAsync(url, content);
                    }
                    _bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                _error = (e.InnerException ?? e).Message;
            }
        }
    }

    public enum RPCMode { Server, Others, OthersBuffered, All, AllBuffered }
    public enum NetworkConnectionError { NoError, RSAPublicKeyMismatch, InvalidPassword, ConnectionFailed, TooManyConnectedPlayers, ConnectionBanned, AlreadyConnectedToServer, NATTargetConnectionLost }
    public enum NetworkDisconnection { LostConnection, Disconnected }
    public enum MasterServerEvent { RegistrationFailedGameName, RegistrationFailedGameType, RegistrationFailedNoServer, RegistrationSucceeded, HostListReceived }

    public struct NetworkPlayer { }

    public struct NetworkViewID
    {
        internal int _id;
    }

    public class NetworkView : Behaviour
    {
        static int _next;
        readonly NetworkViewID _viewID = new NetworkViewID { _id = ++_next };
        public NetworkViewID viewID { get { return _viewID; } }

        /// <summary>Calls the named [RPC] method on this object's scripts; RPCMode.All includes this peer.</summary>
        public void RPC(string name, RPCMode mode, params object[] args)
        {
            // Only calls methods on this peer. Others and OthersBuffered calls are dropped, and
            // Server calls are dropped unless this peer is the server. Unity would send these to
            // remote peers.
            if (mode != RPCMode.All && mode != RPCMode.AllBuffered && !(mode == RPCMode.Server && Network.isServer)) return;
            foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = mb.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m == null || m.GetCustomAttribute<RPC>() == null) continue;
                ParameterInfo[] ps = m.GetParameters();
                object[] call = ps.Select((p, i) => i < args.Length ? Convert.ChangeType(args[i], p.ParameterType) : null).ToArray();
                m.Invoke(mb, call);
            }
        }
    }

    public class HostData
    {
        public string gameType, gameName, comment;
        public int connectedPlayers, playerLimit;
    }

    /// <summary>The legacy networking, in-process: one peer that can be a server.</summary>
    public static class Network
    {
        public static bool isServer { get; private set; }
        public static int maxConnections { get; set; }

        /// <summary>
        /// Opens no socket and ignores the port and the NAT flag, unlike Unity, which starts
        /// listening. It always reports NoError.
        /// </summary>
        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            isServer = true;
            maxConnections = connections;
            return NetworkConnectionError.NoError;
        }

        public static NetworkConnectionError Connect(HostData host)
        {
            // Ignores the host, opens no connection and raises OnConnectedToServer straight away.
            // Unity connects asynchronously and can fail.
            Engine.SendToAll("OnConnectedToServer");
            return NetworkConnectionError.NoError;
        }

        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
        {
            GameObject go = (GameObject)Object.Instantiate(prefab, position, rotation);
            if (go.GetComponent<NetworkView>() == null) go.AddComponent<NetworkView>();
            return go;
        }

        public static void Destroy(GameObject go) { Object.Destroy(go); }
        public static void Destroy(NetworkViewID id)
        {
            foreach (NetworkView v in Engine.All<NetworkView>())
                if (v.viewID._id == id._id) Object.Destroy(v.gameObject);
        }
        public static void Disconnect() { isServer = false; }
        /// <summary>
        /// Both do nothing here, while Unity removes the player's buffered RPCs and networked
        /// objects.
        /// </summary>
        public static void RemoveRPCs(NetworkPlayer player) { }
        public static void DestroyPlayerObjects(NetworkPlayer player) { }
    }

    public static class MasterServer
    {
        static readonly List<HostData> _registered = new List<HostData>();
        static List<HostData> _received = new List<HostData>();

        public static bool dedicatedServer { get; set; }

        /// <summary>
        /// Hosts are kept in a list inside this process rather than sent to a master server. Only
        /// hosts registered in the same process show up in RequestHostList.
        /// </summary>
        public static void RegisterHost(string gameTypeName, string gameName, string comment)
        {
            _registered.RemoveAll(h => h.gameType == gameTypeName && h.gameName == gameName && h.comment == comment);
            _registered.Add(new HostData
            {
                gameType = gameTypeName, gameName = gameName, comment = comment,
                connectedPlayers = dedicatedServer ? 0 : 1,
                playerLimit = Network.maxConnections + (dedicatedServer ? 0 : 1)
            });
            Engine.SendToAll("OnMasterServerEvent", MasterServerEvent.RegistrationSucceeded);
        }

        /// <summary>The list is received at once; OnMasterServerEvent tells the scripts in the next frame.</summary>
        public static void RequestHostList(string gameTypeName)
        {
            _received = _registered.Where(h => h.gameType == gameTypeName).ToList();
            Engine.Schedule(null, 0f, () => Engine.SendToAll("OnMasterServerEvent", MasterServerEvent.HostListReceived));
        }

        public static HostData[] PollHostList() { return _received.ToArray(); }
        public static void ClearHostList() { _received.Clear(); }
    }

    public class GUILayoutOption { }

    /// <summary>Draws nothing; no button is ever pressed.</summary>
    public static class GUILayout
    {
        public static void Box(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    /// <summary>Prints each event and its values.</summary>
    public static class Analytics
    {
        /// <summary>
        /// Sends nothing to any analytics service and always returns Ok.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string values = eventData == null ? string.Empty : string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value));
            Engine.Output("Analytics: " + customEventName + " {" + values + "}");
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult SetUserId(string userId)
        {
            Engine.Output("Analytics: user " + userId);
            return AnalyticsResult.Ok;
        }
    }
}
