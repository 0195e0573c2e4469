// Stand-in for Photon PUN 1.x: PhotonView, [PunRPC], PhotonTargets, PhotonStream, PhotonMessageInfo and IPunObservable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum ViewSynchronization { Off, ReliableDeltaCompressed, Unreliable, UnreliableOnChange }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public struct PhotonMessageInfo
{
    public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
    {
        sender = player;
        this.timestamp = timestamp;
        photonView = view;
    }

    public readonly PhotonPlayer sender;
    public readonly double timestamp;
    public readonly PhotonView photonView;
}

public class PhotonStream
{
    private readonly List<object> data;
    private int readIndex;

    public PhotonStream(bool write, object[] incomingData)
    {
        isWriting = write;
        data = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    public bool isWriting { get; private set; }

    public bool isReading
    {
        get { return !isWriting; }
    }

    public int Count
    {
        get { return data.Count; }
    }

    public void SendNext(object obj)
    {
        if (!isWriting)
        {
            Debug.LogError("Error: you cannot write/send to a stream that is being read!");
            return;
        }
        data.Add(obj);
    }

    public object ReceiveNext()
    {
        if (isWriting)
        {
            Debug.LogError("Error: you cannot read this stream that you are writing!");
            return null;
        }
        return data[readIndex++];
    }

    public object[] ToArray()
    {
        return data.ToArray();
    }
}

public class PhotonView : MonoBehaviour
{
    internal const int MaxViewIds = 1000;
    internal static readonly List<PhotonView> views = new List<PhotonView>();

    internal sealed class BufferedRpc
    {
        public int viewId;
        public string methodName;
        public object[] parameters;
        public PhotonPlayer sender;
    }

    public ViewSynchronization synchronization;
    public List<Component> ObservedComponents = new List<Component>();
    [SerializeField] private int m_ViewId;

    public int viewID
    {
        get { return m_ViewId; }
        set { m_ViewId = value; }
    }

    public int ownerId
    {
        get { return m_ViewId / MaxViewIds; }
    }

    public PhotonPlayer owner
    {
        get
        {
            Room room = PhotonNetwork.room;
            if (room == null) return null;
            int id = ownerId == 0 ? room.masterClientId : ownerId;
            return room.players.FirstOrDefault(p => p.ID == id);
        }
    }

    public bool isMine
    {
        // Unlike PUN, the master client does not take over views whose owner has left the room, so
        // here isMine stays false for such views on every remaining client.
        get { return ownerId == 0 ? PhotonNetwork.isMasterClient : PhotonNetwork.inRoom && ownerId == PhotonNetwork.player.ID; }
    }

    public static PhotonView Find(int viewID)
    {
        return views.FirstOrDefault(v => v != null && v.m_ViewId == viewID);
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!PhotonNetwork.inRoom)
        {
            Debug.LogWarning("RPC method " + methodName + " not sent: the client is not in a room.");
            return;
        }
        PhotonPlayer me = PhotonNetwork.player;
        PhotonNetwork.LogSent(m_ViewId + " " + methodName + "(" + string.Join(", ", parameters ?? new object[0]) + ")");
        if (target == PhotonTargets.AllBuffered || target == PhotonTargets.OthersBuffered || target == PhotonTargets.AllBufferedViaServer)
        {
            PhotonNetwork.room.buffer.Add(new BufferedRpc { viewId = m_ViewId, methodName = methodName, parameters = parameters, sender = me });
        }
        // Nothing goes over a network here, unlike PUN: Others and OthersBuffered only log and
        // buffer, and MasterClient runs nothing on a client that is not the master.
        switch (target)
        {
            case PhotonTargets.All:
            case PhotonTargets.AllBuffered:
                ExecuteRpc(methodName, parameters, me);
                break;
            case PhotonTargets.AllViaServer:
            case PhotonTargets.AllBufferedViaServer:
                PhotonNetwork.Enqueue(() => ExecuteRpc(methodName, parameters, me));
                break;
            case PhotonTargets.MasterClient:
                if (PhotonNetwork.isMasterClient) ExecuteRpc(methodName, parameters, me);
                break;
        }
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (!PhotonNetwork.inRoom)
        {
            Debug.LogWarning("RPC method " + methodName + " not sent: the client is not in a room.");
            return;
        }
        // A player other than the local one gets nothing in this stub, only a log line, unlike
        // PUN, which sends the call to that player.
        if (targetPlayer != null && targetPlayer.IsLocal) ExecuteRpc(methodName, parameters, PhotonNetwork.player);
        else PhotonNetwork.LogSent(m_ViewId + " " + methodName + "(" + string.Join(", ", parameters ?? new object[0]) + ") to " + targetPlayer);
    }

    // Stand-in only: runs an RPC on this view as if it came from another client's player (for tests and the host).
    public void ReceiveRPC(PhotonPlayer sender, string methodName, params object[] parameters)
    {
        ExecuteRpc(methodName, parameters, sender);
    }

    // Stand-in only: one serialized update of this view's observed components, as its owner's client writes it.
    public void ReceiveStream(PhotonPlayer sender, params object[] data)
    {
        var info = new PhotonMessageInfo(sender, PhotonNetwork.ServerTime, this);
        foreach (IPunObservable o in Observed()) Call(o, new PhotonStream(false, data), info);
    }

    internal void ExecuteRpc(string methodName, object[] parameters, PhotonPlayer sender)
    {
        if (this == null) return;
        parameters = parameters ?? new object[0];
        var info = new PhotonMessageInfo(sender, PhotonNetwork.ServerTime, this);
        bool found = false;
        foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
        {
            MethodInfo method = FindRpc(behaviour.GetType(), methodName, parameters, out bool appendInfo);
            if (method == null) continue;
            found = true;
            object[] args = appendInfo ? parameters.Concat(new object[] { info }).ToArray() : parameters;
            try
            {
                method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e, behaviour);
            }
        }
        if (!found)
        {
            Debug.LogError("PhotonView with ID " + m_ViewId + " has no method \"" + methodName + "\" marked with the [PunRPC] attribute that takes " + parameters.Length + " argument(s).");
        }
    }

    private static MethodInfo FindRpc(Type type, string methodName, object[] parameters, out bool appendInfo)
    {
        appendInfo = false;
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name != methodName || !m.IsDefined(typeof(PunRPC), true)) continue;
                ParameterInfo[] ps = m.GetParameters();
                bool withInfo = ps.Length == parameters.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo);
                if (ps.Length != parameters.Length && !withInfo) continue;
                bool fits = true;
                for (int i = 0; i < parameters.Length && fits; i++)
                {
                    Type p = ps[i].ParameterType;
                    fits = parameters[i] == null ? !p.IsValueType : p.IsInstanceOfType(parameters[i]);
                }
                if (!fits) continue;
                appendInfo = withInfo;
                return m;
            }
        }
        return null;
    }

    internal void Serialize()
    {
        // Every mode other than Off is handled alike here; unlike PUN, UnreliableOnChange does not
        // skip an update that equals the last one.
        if (synchronization == ViewSynchronization.Off || !isActiveAndEnabled || !isMine) return;
        IPunObservable[] observed = Observed();
        if (observed.Length == 0) return;
        var info = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.ServerTime, this);
        var writer = new PhotonStream(true, null);
        foreach (IPunObservable o in observed) Call(o, writer, info);
        if (writer.Count == 0) return;
        PhotonNetwork.sentStreams[m_ViewId] = string.Join(", ", writer.ToArray());
        // Unlike PUN, the update is not sent; it is read straight into the other live views in
        // this process that have the same view ID and are not owned locally.
        foreach (PhotonView copy in views.ToArray())
        {
            if (copy == this || copy == null || copy.m_ViewId != m_ViewId || copy.isMine) continue;
            var reader = new PhotonStream(false, writer.ToArray());
            foreach (IPunObservable o in copy.Observed()) Call(o, reader, info);
        }
    }

    private IPunObservable[] Observed()
    {
        return ObservedComponents.Where(c => c != null).OfType<IPunObservable>().ToArray();
    }

    private static void Call(IPunObservable observed, PhotonStream stream, PhotonMessageInfo info)
    {
        try
        {
            observed.OnPhotonSerializeView(stream, info);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    private void Awake()
    {
        views.Add(this);
        PhotonNetwork.EnsureHandler();
    }

    private void OnDestroy()
    {
        views.Remove(this);
    }
}
