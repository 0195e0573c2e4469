// Stand-in for UNet's small types (UnityEngine.Networking): NetworkInstanceId, the weaver attributes, NetworkCRC, NetworkConnection.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    [Serializable]
    public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
    {
        private readonly uint m_Value;

        public NetworkInstanceId(uint value) { m_Value = value; }

        public uint Value { get { return m_Value; } }

        public bool IsEmpty() { return m_Value == 0; }

        public static readonly NetworkInstanceId Invalid = new NetworkInstanceId(uint.MaxValue);
        public static readonly NetworkInstanceId Zero = new NetworkInstanceId(0);

        public bool Equals(NetworkInstanceId other) { return m_Value == other.m_Value; }
        public override bool Equals(object obj) { return obj is NetworkInstanceId && Equals((NetworkInstanceId)obj); }
        public override int GetHashCode() { return (int)m_Value; }
        public override string ToString() { return m_Value.ToString(); }
        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) { return a.m_Value == b.m_Value; }
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) { return a.m_Value != b.m_Value; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
        public string hook;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
        public int channel = 0;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
        public int channel = 0;
    }

    [AttributeUsage(AttributeTargets.Event)]
    public class SyncEventAttribute : Attribute
    {
        public int channel = 0;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServerCallbackAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkSettingsAttribute : Attribute
    {
        public int channel = 0;
        public float sendInterval = 0.1f;
    }

    public class NetworkCRC
    {
        private static readonly Dictionary<string, int> s_Scripts = new Dictionary<string, int>();

        public static Dictionary<string, int> scripts { get { return s_Scripts; } }

        public static void RegisterBehaviour(string name, int channel)
        {
            s_Scripts[name] = channel;
        }
    }

    public class NetworkConnection
    {
        public int hostId = -1;
        public int connectionId = -1;
        public string address;
        public bool isReady;
        public bool isConnected;
        internal readonly Dictionary<short, NetworkIdentity> players = new Dictionary<short, NetworkIdentity>();
        // a client's connection to another device's server (stand-in only)
        internal RemoteLobbyServer server;

        public NetworkConnection(int connectionId, string address)
        {
            this.connectionId = connectionId;
            this.address = address;
        }

        /// <summary>
        /// Only clears the two flags here, whereas UNet's Disconnect also closes the transport link
        /// through NetworkTransport.Disconnect.
        /// </summary>
        public void Disconnect()
        {
            isReady = false;
            isConnected = false;
        }

        public override string ToString()
        {
            return "connectionId: " + connectionId + " address: " + address + " isReady: " + isReady;
        }
    }
}
