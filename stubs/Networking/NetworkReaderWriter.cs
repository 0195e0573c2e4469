// Stand-in for UNet's NetworkWriter and NetworkReader (UnityEngine.Networking): little-endian binary, 7-bit packed uints, objects by netId.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        private readonly MemoryStream m_Stream;
        private readonly BinaryWriter m_Writer;

        public NetworkWriter()
        {
            m_Stream = new MemoryStream();
            m_Writer = new BinaryWriter(m_Stream, Encoding.UTF8);
        }

        public int Position { get { return (int)m_Stream.Position; } }

        public byte[] ToArray() { m_Writer.Flush(); return m_Stream.ToArray(); }

        public void SeekZero() { m_Stream.Position = 0; }

        // Writes the payload size (everything after the 4-byte header) into the first two bytes.
        public void FinishMessage()
        {
            m_Writer.Flush();
            long end = m_Stream.Position;
            m_Stream.Position = 0;
            m_Writer.Write((ushort)(end - 4));
            m_Writer.Flush();
            m_Stream.Position = end;
        }

        /// <summary>
        /// Uses plain 7-bit groups, low bits first, with the top bit marking that more bytes
        /// follow; UNet's packed encoding instead keeps values up to 240 in one byte and uses
        /// range-based prefix bytes, so these bytes do not match UNet's.
        /// </summary>
        public void WritePackedUInt32(uint value)
        {
            while (value >= 0x80)
            {
                m_Writer.Write((byte)(value | 0x80));
                value >>= 7;
            }
            m_Writer.Write((byte)value);
        }

        public void Write(byte value) { m_Writer.Write(value); }
        public void Write(sbyte value) { m_Writer.Write(value); }
        public void Write(char value) { m_Writer.Write((ushort)value); }
        public void Write(bool value) { m_Writer.Write(value); }
        public void Write(short value) { m_Writer.Write(value); }
        public void Write(ushort value) { m_Writer.Write(value); }
        public void Write(int value) { m_Writer.Write(value); }
        public void Write(uint value) { m_Writer.Write(value); }
        public void Write(long value) { m_Writer.Write(value); }
        public void Write(ulong value) { m_Writer.Write(value); }
        public void Write(float value) { m_Writer.Write(value); }
        public void Write(double value) { m_Writer.Write(value); }
        /// <summary>
        /// Writes a presence bool and then the BinaryWriter's own length-prefixed UTF-8 string;
        /// UNet writes a two-byte byte count, sends null as a zero length, and throws when the
        /// string is too long.
        /// </summary>
        public void Write(string value) { m_Writer.Write(value != null); if (value != null) m_Writer.Write(value); }
        public void Write(Vector2 value) { Write(value.x); Write(value.y); }
        public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
        public void Write(Vector4 value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
        public void Write(Quaternion value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
        public void Write(Color value) { Write(value.r); Write(value.g); Write(value.b); Write(value.a); }
        public void Write(NetworkInstanceId value) { WritePackedUInt32(value.Value); }
        public void Write(NetworkIdentity value) { Write(value == null ? NetworkInstanceId.Zero : value.netId); }
        public void Write(GameObject value) { Write(value == null ? null : value.GetComponent<NetworkIdentity>()); }
        public void Write(Transform value) { Write(value == null ? null : value.gameObject); }

        public void Write(byte[] buffer, int count) { m_Writer.Write(buffer, 0, count); }
    }

    public class NetworkReader
    {
        private readonly MemoryStream m_Stream;
        private readonly BinaryReader m_Reader;

        public NetworkReader(byte[] buffer)
        {
            m_Stream = new MemoryStream(buffer ?? new byte[0], false);
            m_Reader = new BinaryReader(m_Stream, Encoding.UTF8);
        }

        public NetworkReader(NetworkWriter writer) : this(writer.ToArray()) { }

        public int Position { get { return (int)m_Stream.Position; } }

        public int Length { get { return (int)m_Stream.Length; } }

        public void SeekZero() { m_Stream.Position = 0; }

        public uint ReadPackedUInt32()
        {
            return (uint)ReadPackedUInt64();
        }

        public ulong ReadPackedUInt64()
        {
            ulong value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = m_Reader.ReadByte();
                value |= (ulong)(b & 0x7F) << shift;
                if ((b & 0x80) == 0) return value;
            }
        }

        public byte ReadByte() { return m_Reader.ReadByte(); }
        public bool ReadBoolean() { return m_Reader.ReadBoolean(); }
        public short ReadInt16() { return m_Reader.ReadInt16(); }
        public ushort ReadUInt16() { return m_Reader.ReadUInt16(); }
        public float ReadSingle() { return m_Reader.ReadSingle(); }
        public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
        public Quaternion ReadQuaternion() { return new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
        public NetworkInstanceId ReadNetworkId() { return new NetworkInstanceId(ReadPackedUInt32()); }

        public byte[] ReadBytes(int count)
        {
            byte[] bytes = m_Reader.ReadBytes(count);
            if (bytes.Length != count) throw new EndOfStreamException("ReadBytes out of range");
            return bytes;
        }
    }
}
