// Stand-in for UNet's NetworkWriter and NetworkReader (UnityEngine.Networking): a growing byte buffer written
// and read with UNet's encodings (little-endian fixed sizes, packed unsigned ints, UTF-8 strings with a length).
// The stand-in never deserializes (a host's clients share its objects), so no reader is given bytes; its reads
// are there for the scripts' OnDeserialize.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        const int MaxStringLength = 1024 * 32;
        static readonly UTF8Encoding Encoding = new UTF8Encoding();
        byte[] m_Buffer = new byte[64];
        int m_Pos;

        void Put(byte value)
        {
            if (m_Pos == m_Buffer.Length) Array.Resize(ref m_Buffer, m_Buffer.Length * 2);
            m_Buffer[m_Pos++] = value;
        }

        void PutLittleEndian(ulong value, int bytes)
        {
            for (int i = 0; i < bytes; i++) Put((byte)(value >> (8 * i)));
        }

        public void WritePackedUInt32(uint value)
        {
            if (value <= 240) { Put((byte)value); return; }
            if (value <= 2287) { Put((byte)((value - 240) / 256 + 241)); Put((byte)((value - 240) % 256)); return; }
            if (value <= 67823) { Put(249); Put((byte)((value - 2288) / 256)); Put((byte)((value - 2288) % 256)); return; }
            if (value <= 16777215) { Put(250); PutLittleEndian(value, 3); return; }
            Put(251);
            PutLittleEndian(value, 4);
        }

        public void Write(NetworkInstanceId value) { WritePackedUInt32(value.Value); }
        public void Write(ushort value) { PutLittleEndian(value, 2); }

        public void Write(string value)
        {
            if (value == null) { Write((ushort)0); return; }
            byte[] bytes = Encoding.GetBytes(value);
            if (bytes.Length >= MaxStringLength) throw new IndexOutOfRangeException("Serialize(string) too long: " + value.Length);
            Write((ushort)bytes.Length);
            foreach (byte b in bytes) Put(b);
        }
    }

    public class NetworkReader
    {
        const int MaxStringLength = 1024 * 32;
        static readonly UTF8Encoding Encoding = new UTF8Encoding();
        /// <summary>
        /// Unlike UNet's NetworkReader, which takes its bytes through constructors (a byte array or
        /// a writer), this stub declares no constructor, so m_Buffer is never assigned.
        /// </summary>
        readonly byte[] m_Buffer;
        int m_Pos;

        public byte ReadByte()
        {
            if (m_Pos >= m_Buffer.Length) throw new IndexOutOfRangeException("NetworkReader:ReadByte out of range:" + ToString());
            return m_Buffer[m_Pos++];
        }

        ulong ReadLittleEndian(int bytes)
        {
            ulong value = 0;
            for (int i = 0; i < bytes; i++) value |= (ulong)ReadByte() << (8 * i);
            return value;
        }

        public uint ReadPackedUInt32()
        {
            byte a0 = ReadByte();
            if (a0 < 241) return a0;
            byte a1 = ReadByte();
            if (a0 <= 248) return (uint)(240 + 256 * (a0 - 241) + a1);
            byte a2 = ReadByte();
            if (a0 == 249) return (uint)(2288 + 256 * a1 + a2);
            byte a3 = ReadByte();
            if (a0 == 250) return a1 + ((uint)a2 << 8) + ((uint)a3 << 16);
            byte a4 = ReadByte();
            // Lead bytes 252 to 255 are read here as a four-byte value, where UNet's reader
            // accepts only 251 and throws for any higher lead byte.
            if (a0 >= 251) return a1 + ((uint)a2 << 8) + ((uint)a3 << 16) + ((uint)a4 << 24);
            throw new IndexOutOfRangeException("ReadPackedUInt32() failure: " + a0);
        }

        public NetworkInstanceId ReadNetworkId() { return new NetworkInstanceId(ReadPackedUInt32()); }
        public ushort ReadUInt16() { return (ushort)ReadLittleEndian(2); }

        public string ReadString()
        {
            ushort numBytes = ReadUInt16();
            if (numBytes == 0) return "";
            if (numBytes >= MaxStringLength) throw new IndexOutOfRangeException("ReadString() too long: " + numBytes);
            if (m_Pos + numBytes > m_Buffer.Length) throw new IndexOutOfRangeException("NetworkReader:ReadString out of range:" + ToString());
            string value = Encoding.GetString(m_Buffer, m_Pos, numBytes);
            m_Pos += numBytes;
            return value;
        }

        public override string ToString() { return "NetBuf sz:" + m_Buffer.Length + " pos:" + m_Pos; }
    }
}
