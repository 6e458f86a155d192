// Stand-in for Photon PUN 2 (Photon.Pun and Photon.Realtime networking), written for this project; only the members that the project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Photon.Realtime
{
    public class Player
    {
        public int ActorNumber { get; internal set; }
        public string NickName { get; set; } = "";
        public bool IsMasterClient => Photon.Pun.PhotonNetwork.MasterClient == this;
        internal Player(int actorNumber) { ActorNumber = actorNumber; }
        public override string ToString() => $"#{ActorNumber:00} '{NickName}'";
    }

    public class Room
    {
        internal readonly List<Player> Players = new List<Player>();
        internal Player MasterClient;
        public int PlayerCount => Players.Count;
    }
}

namespace Photon.Pun
{
    using Photon.Realtime;

    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPCAttribute : Attribute { }

    public enum RpcTarget { All, Others, MasterClient, AllBuffered, AllViaServer, OthersBuffered }

    public interface IPunObservable { void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info); }

    public struct PhotonMessageInfo
    {
        public readonly Player Sender;
        public readonly PhotonView photonView;
        public PhotonMessageInfo(Player sender, PhotonView view) { Sender = sender; photonView = view; }
    }

    public class PhotonStream
    {
        private readonly List<object> data;
        private int readIndex;
        public bool IsWriting { get; }
        public PhotonStream(bool write, object[] incomingData) { IsWriting = write; data = incomingData == null ? new List<object>() : new List<object>(incomingData); }
        public void SendNext(object obj) { if (!IsWriting) throw new InvalidOperationException("Error: you cannot write/send to a stream that's not in writing mode."); data.Add(obj); }
        public object ReceiveNext() { if (IsWriting) throw new InvalidOperationException("Error: you cannot read this stream that you are writing!"); return data[readIndex++]; }
        public object[] ToArray() => data.ToArray();
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRandomFailed(short returnCode, string message) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
    }

    public class PhotonView : MonoBehaviour
    {
        public int ViewID;
        public Player Owner;
        public List<Component> ObservedComponents = new List<Component>();

        public bool IsMine => Owner == null ? PhotonNetwork.IsMasterClient : Owner == PhotonNetwork.LocalPlayer;

        public static PhotonView Find(int viewID)
        {
            if (viewID == 0) return null;
            foreach (var v in Engine.Objects<PhotonView>(true)) if (v.ViewID == viewID) return v;
            return null;
        }

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            parameters ??= new object[0];
            switch (target)
            {
                // Others and OthersBuffered calls return without running anything, and a
                // MasterClient call on a client that is not master is dropped; PUN sends these to
                // the other clients instead. Buffered targets are also not kept for players who
                // join later.
                case RpcTarget.Others: case RpcTarget.OthersBuffered: return;
                case RpcTarget.MasterClient: if (!PhotonNetwork.IsMasterClient) return; break;
            }
            var info = new PhotonMessageInfo(PhotonNetwork.LocalPlayer, this);
            var calls = new List<(MonoBehaviour, MethodInfo, object[])>();
            foreach (var mb in GetComponents<MonoBehaviour>())
            {
                foreach (var m in RpcMethods(mb.GetType(), methodName))
                {
                    var ps = m.GetParameters();
                    object[] args = null;
                    if (Fits(ps, parameters, ps.Length)) args = parameters;
                    else if (ps.Length == parameters.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo) && Fits(ps, parameters, ps.Length - 1))
                        args = parameters.Append(info).ToArray();
                    if (args != null) calls.Add((mb, m, args));
                }
            }
            if (calls.Count == 0)
            {
                Debug.Log($"PhotonView with ID {ViewID} has no (non-static) method \"{methodName}\" marked with [PunRPC] that takes {parameters.Length} argument(s): "
                    + string.Join(",", parameters.Select(p => p == null ? "null" : p.GetType().Name)));
                return;
            }
            foreach (var (mb, m, args) in calls)
            {
                try { m.Invoke(mb, args); }
                catch (TargetInvocationException e) { Engine.LogException(e.InnerException ?? e); }
                catch (Exception e) { Engine.LogException(e); }
            }
        }

        private static bool Fits(ParameterInfo[] ps, object[] args, int count)
        {
            if (count != args.Length) return false;
            for (int i = 0; i < count; i++)
            {
                var t = ps[i].ParameterType;
                if (args[i] == null ? t.IsValueType && Nullable.GetUnderlyingType(t) == null : !t.IsInstanceOfType(args[i])) return false;
            }
            return true;
        }

        private static IEnumerable<MethodInfo> RpcMethods(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var seen = new HashSet<string>();  // a derived type's method hides (or overrides) a base one of the same parameters
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(flags))
                    if (m.Name == name && m.IsDefined(typeof(PunRPCAttribute), false) && seen.Add(string.Join(",", m.GetParameters().Select(p => p.ParameterType.FullName))))
                        yield return m;
        }
    }

    public static class PhotonNetwork
    {
        private const double FrameTime = 0.02;
        private static Room room;
        private static int nextActor;
        private static readonly Dictionary<int, int> lastViewSubId = new Dictionary<int, int>();
        private static double serializeTimer;

        public static Player LocalPlayer { get; private set; } = new Player(-1);
        public static bool IsConnected { get; private set; }
        public static bool IsConnectedAndReady => IsConnected;
        public static Room CurrentRoom => room;
        public static Player MasterClient => room?.MasterClient;
        public static bool IsMasterClient => room != null && room.MasterClient == LocalPlayer;
        /// <summary>
        /// SendRate is stored but has no effect in this stub.
        /// </summary>
        public static int SendRate { get; set; } = 30;
        public static int SerializationRate { get; set; } = 10;
        public static bool AutomaticallySyncScene { get; set; }

        public static bool ConnectUsingSettings()
        {
            if (IsConnected) { Debug.Log("ConnectUsingSettings() failed. Can only connect while disconnected. Already connected."); return false; }
            // The connection is made at once, with no server and no callback, whereas PUN connects
            // asynchronously.
            IsConnected = true;
            return true;
        }

        public static bool JoinRandomRoom()
        {
            if (!IsConnected || room != null) { Debug.Log("JoinRandomRoom failed. Client is " + (room != null ? "already in a room." : "not connected.")); return false; }
            // This always fails at once and calls OnJoinRandomFailed inside this call; PUN asks
            // the server, may join an existing room, and reports the result later.
            Callbacks(cb => cb.OnJoinRandomFailed(32760, "No match found"));
            return true;
        }

        public static bool CreateRoom(string roomName)
        {
            if (!IsConnected || room != null) { Debug.Log("CreateRoom failed. Client is " + (room != null ? "already in a room." : "not connected.")); return false; }
            // The room name is ignored, and OnJoinedRoom runs inside this call; PUN creates the
            // room on the server and calls back later.
            room = new Room();
            LocalPlayer.ActorNumber = 1;
            nextActor = 2;
            room.Players.Add(LocalPlayer);
            room.MasterClient = LocalPlayer;
            Callbacks(cb => cb.OnJoinedRoom());
            return true;
        }

        public static void LoadLevel(int levelNumber) => UnityEngine.SceneManagement.SceneManager.LoadScene(levelNumber);

        public static bool SetMasterClient(Player masterClientPlayer)
        {
            if (room == null || masterClientPlayer == null || !room.Players.Contains(masterClientPlayer)) return false;
            // The switch takes effect at once and raises no callback; PUN sends a request and
            // switches only when the server answers.
            room.MasterClient = masterClientPlayer;
            return true;
        }

        /// <summary>
        /// The group argument is ignored.
        /// </summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0) => Spawn(LocalPlayer, prefabName, position, rotation);

        public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group = 0)
        {
            if (room != null && !IsMasterClient) { Debug.Log("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room."); return null; }
            return Spawn(null, prefabName, position, rotation);
        }

        // Host only: the room's other players, whose clients run no scripts here.
        public static Player AddRemotePlayer()
        {
            if (room == null) throw new InvalidOperationException("AddRemotePlayer: the local client is in no room.");
            var p = new Player(nextActor++);
            room.Players.Add(p);
            return p;
        }

        public static GameObject InstantiateFor(Player owner, string prefabName, Vector3 position, Quaternion rotation) => Spawn(owner, prefabName, position, rotation);

        public static void RemoveRemotePlayer(Player player)
        {
            if (room == null || player == null || player == LocalPlayer || !room.Players.Remove(player)) return;
            if (room.MasterClient == player) room.MasterClient = LocalPlayer;
            Callbacks(cb => cb.OnPlayerLeftRoom(player));
            foreach (var v in Engine.Objects<PhotonView>(true))
                if (v.Owner == player) Object.Destroy(v.gameObject);
        }

        private static GameObject Spawn(Player owner, string prefabName, Vector3 position, Quaternion rotation)
        {
            if (room == null) { Debug.Log("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room."); return null; }
            if (owner != null && !room.Players.Contains(owner)) { Debug.Log("Failed to Instantiate prefab: " + prefabName + ". Its owner " + owner + " is not in the room."); return null; }
            var prefab = Resources.Load<GameObject>(prefabName);
            if (prefab == null) { Debug.Log("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder."); return null; }
            // As PUN does, the views get their IDs and owner before the copy wakes (Awake, OnEnable).
            bool wasActive = prefab.activeField;
            prefab.activeField = false;
            GameObject go;
            try { go = Object.Instantiate(prefab, position, rotation); } finally { prefab.activeField = wasActive; }
            var views = new List<PhotonView>();
            CollectViews(go.transform, views);
            foreach (var v in views) { v.Owner = owner; v.ViewID = AllocateViewId(owner); }
            go.SetActive(true);
            return go;
        }

        private static void CollectViews(Transform t, List<PhotonView> into)
        {
            into.AddRange(t.GetComponents<PhotonView>());
            for (int i = 0; i < t.childCount; i++) CollectViews(t.GetChild(i), into);
        }

        // As Photon gives them: actor * 1000 + n for a player's objects, and scene objects below 1000.
        private static int AllocateViewId(Player owner)
        {
            if (owner == null) return Engine.Objects<PhotonView>(true).Select(v => v.ViewID).Where(id => id < 1000).DefaultIfEmpty(0).Max() + 1;
            lastViewSubId.TryGetValue(owner.ActorNumber, out int n);
            lastViewSubId[owner.ActorNumber] = ++n;
            return owner.ActorNumber * 1000 + n;
        }

        private static void Callbacks(Action<MonoBehaviourPunCallbacks> call)
        {
            foreach (var cb in Engine.Objects<MonoBehaviourPunCallbacks>(false))
            {
                if (!cb.enabled) continue;
                try { call(cb); }
                catch (Exception e) { Engine.LogException(e); }
            }
        }

        // The engine calls this once per frame, after LateUpdate.
        internal static void Tick()
        {
            // Time advances by a fixed 0.02 seconds per frame, not by real time. At the default
            // rate of 10, 0.1 is reached on the fifth frame, so views are written every fifth
            // frame.
            serializeTimer += FrameTime;
            if (room == null || SerializationRate <= 0 || serializeTimer + 1e-9 < 1.0 / SerializationRate) return;
            serializeTimer -= 1.0 / SerializationRate;
            foreach (var view in Engine.Objects<PhotonView>(false))
            {
                if (!view.IsMine) continue;
                var info = new PhotonMessageInfo(LocalPlayer, view);
                // The written stream is discarded, whereas PUN sends it to the other clients.
                var stream = new PhotonStream(true, null);
                foreach (var obs in view.ObservedComponents.OfType<IPunObservable>().ToArray())
                {
                    try { obs.OnPhotonSerializeView(stream, info); }
                    catch (Exception e) { Engine.LogException(e); }
                }
            }
        }

        // The engine calls this on Engine.Reset.
        internal static void Reset()
        {
            room = null;
            IsConnected = false;
            LocalPlayer = new Player(-1);
            nextActor = 0;
            lastViewSubId.Clear();
            serializeTimer = 0;
            SendRate = 30;
            SerializationRate = 10;
            AutomaticallySyncScene = false;
        }
    }
}
