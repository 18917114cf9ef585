using System;

namespace AlroZa
{
    /// <summary>
    /// A fixed-capacity byte buffer with a position and a limit as in Java NIO (Flip, Compact, Remaining), where the
    /// limit is the end of the data: writing moves it along and Clear empties the buffer. Values are big-endian.
    /// </summary>
    public class ByteBuffer
    {
        private readonly byte[] buffer;
        private int position;
        private int limit;

        public ByteBuffer(int capacity)
        {
            buffer = new byte[capacity];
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
            if (length > buffer.Length - position)
            {
                throw new InvalidOperationException("Buffer overflow");
            }
            Array.Copy(src, 0, buffer, position, length);
            position += length;
            limit = Math.Max(limit, position);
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
            limit = 0;
        }

        public void Flip()
        {
            limit = position;
            position = 0;
        }

        /// <summary>
        /// Moves the unread bytes to the start, ready for writing after them.
        /// </summary>
        public void Compact()
        {
            int remaining = limit - position;
            Array.Copy(buffer, position, buffer, 0, remaining);
            position = remaining;
            limit = remaining;
        }
    }
}
