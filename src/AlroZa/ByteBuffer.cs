using System;

namespace AlroZa
{
    /// <summary>
    /// A fixed-capacity byte buffer with Java NIO semantics: position, limit, Flip, Compact; multi-byte values are big-endian.
    /// </summary>
    public class ByteBuffer
    {
        private readonly byte[] buffer;
        private int position;
        private int limit;

        public ByteBuffer(int capacity)
        {
            buffer = new byte[capacity];
            limit = capacity;
        }

        public void PutShort(short value)
        {
            Put(new byte[] { (byte)(value >> 8), (byte)value });
        }

        public void Put(byte[] src)
        {
            Put(src, src.Length);
        }

        public void Put(byte[] src, int length)
        {
            if (length > limit - position)
            {
                throw new InvalidOperationException("Buffer overflow");
            }
            Array.Copy(src, 0, buffer, position, length);
            position += length;
        }

        public void Get(byte[] dst)
        {
            if (dst.Length > limit - position)
            {
                throw new InvalidOperationException("Buffer underflow");
            }
            Array.Copy(buffer, position, dst, 0, dst.Length);
            position += dst.Length;
        }

        public long Position()
        {
            return position;
        }

        public void SetPosition(long newPosition)
        {
            if (newPosition < 0 || newPosition > limit)
            {
                throw new ArgumentOutOfRangeException("newPosition");
            }
            position = (int)newPosition;
        }

        /// <summary>
        /// The limit: the end of the readable data after Flip, the capacity while writing.
        /// </summary>
        public long Length()
        {
            return limit;
        }

        public int Remaining()
        {
            return limit - position;
        }

        public bool HasRemaining()
        {
            return position < limit;
        }

        public void Clear()
        {
            position = 0;
            limit = buffer.Length;
        }

        public void Flip()
        {
            limit = position;
            position = 0;
        }

        /// <summary>
        /// Moves the unread bytes to the start and makes the buffer ready for writing after them.
        /// </summary>
        public void Compact()
        {
            int remaining = limit - position;
            Array.Copy(buffer, position, buffer, 0, remaining);
            position = remaining;
            limit = buffer.Length;
        }
    }
}
