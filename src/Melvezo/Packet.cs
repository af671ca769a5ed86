using System;
using System.IO;

namespace Melvezo
{
    public class Packet
    {
        public MemoryStream Memory { get; private set; }            // hold entire packet data

        public BinaryReader Reader { get; private set; }            // used when reading packet
        public BinaryWriter Writer { get; private set; }            // used when writing packet

        /// <summary>
        /// Holds Capacity bytes, so only the first Length of them are valid.
        /// </summary>
        public byte[] Buffer { get { return Memory.GetBuffer(); } }	// return internal buffer without copy. writer does not sync when you write to the buffer directly
        public byte[] HeaderData { get { return headerBuffer; } }
        public byte[] Data { get { return Memory.ToArray();} }      // copy entire data to byte array. you can write to the packet without sync the packet.

        public long Length { get { return Memory.Length; } }		// length of packet
        public long Capacity { get { return Memory.Capacity; } }

        /// <summary>
        /// An empty packet whose memory starts with room for capacity bytes.
        /// </summary>
        public Packet(int capacity)
        {
            Memory = new MemoryStream(capacity);
            Writer = new BinaryWriter(Memory);
            Reader = new BinaryReader(Memory);
            headerBuffer = new byte[4];
            headerIntBuffer = new int[1];
        }

        public void Reset()
        {
            // reset for reuse

            this.Flush();
            
            // The writer shares Memory, so both are rewound before SetLength(0) empties it.
            this.Writer.Seek(0, SeekOrigin.Begin);
            this.Memory.Seek(0, SeekOrigin.Begin);
            this.Memory.SetLength(0);
        }

        public void Realloc(byte[] buffer)
        {
            // Flushes pending writer data before the old streams are released.
            this.Flush();
            this.Close();
            this.Dispose();

            // re-construct class fields
            this.Memory = new MemoryStream(buffer);
            this.Writer = new BinaryWriter(this.Memory);
            this.Reader = new BinaryReader(this.Memory);
        }

        public void Flush()
        {
            Writer.Flush();
            Memory.Flush();

            // NOTE: Reader API does not have flush function.
        }

        public void Close()
        {
            // NOTE: Reader and Writer must be closed first before stream is closed. otherwise bad things happens.
            Reader.Close();
            Writer.Close();
            Memory.Close();
        }

        /// <summary>
        /// Copies the four bytes of value in platform byte order. The header arrays are never
        /// allocated here, so calling this needs them set elsewhere.
        /// </summary>
        public void SetHeader(int value)	// assume int(4 bytes) value
        {
            headerIntBuffer[0] = value;
            System.Buffer.BlockCopy(headerIntBuffer, 0, headerBuffer, 0, 4);
        }

        public void SetLength(int length)
        {
            // Shrinking drops trailing data, and growing pads it with zeros.
            Memory.SetLength(length);
        }
        
        private void Dispose()
        {
            ((IDisposable)Reader).Dispose();
            ((IDisposable)Writer).Dispose();
            Memory.Dispose();
        }

        private byte[] headerBuffer;
        private int[] headerIntBuffer; 
    }
}
