/*
 * Splits received bytes into framed messages and queues them for later reading. Each frame is a
 * two-byte length, high byte first, that counts the whole frame, then a two-byte type, then the
 * payload. DecodeMsg appends new bytes to a ByteBuffer, cuts every complete frame into a Message
 * and keeps an incomplete tail for the next call. Readers check HasBufferedMessage and then take
 * messages with GetBufferedMessage.
 */
using System;
using System.Text;
using System.Collections;
using UnityEngine;


namespace AlroZa
{
	public class Message
	{
		public const int MsgTypeLen   = 2;  // 消息类型字段长度
		public const int MsgSizeLen   = 2;  // 消息体字段长度
		public const int MinMsgLen    = MsgTypeLen + MsgSizeLen;  // 消息体最小长度
		/// <summary>
		/// Also the ByteBuffer capacity in MessageBuffer; lengths are read as short, so one frame
		/// can use at most 32767 bytes of it.
		/// </summary>
		public const int MaxMsgLen    = 32768;  // 消息体最大长度

		private static readonly Encoding DefaultEncoding = Encoding.UTF8;  // 消息体编码方式

		public Message (int type, int length, byte[] mPayload)  // 构造函数
		{
			mType = type;
			// DecodeMsg passes the full frame length here, including the four header bytes, so
			// Payload is Length minus 4 bytes long.
			mLength = length;
			this.mPayload = mPayload;
		}

		public int Type  // 返回消息类型
		{
			get { return mType; }
		}

		public int Length  // 返回消息体长度
		{
			get { return mLength; }
		}

		public byte[] Payload  // 返回消息体
		{
			get { return mPayload; }
		}

		private int mType;  // 消息类型

		private int mLength;  // 消息体长度

		private byte[] mPayload;  // 消息体
	}

	public class MessageBuffer
    {
		private const int MSG_LEN_HIGH = 0;
		private const int MSG_LEN_LOW = 1;
		private const int MSG_TYPE_HIGH = 2;
		private const int MSG_TYPE_LOW = 3;

		private Queue messageQueue = new Queue();
		private readonly ByteBuffer recMsgBuf = new ByteBuffer (Message.MaxMsgLen);

		public MessageBuffer ()
		{
		}

		public bool HasBufferedMessage()
		{
			return messageQueue.Count > 0;
		}

		/// <summary>
		/// Dequeue on an empty Queue throws InvalidOperationException, so callers check
		/// HasBufferedMessage first.
		/// </summary>
		public Message GetBufferedMessage()
		{

			Message msg = null;
			lock (messageQueue.SyncRoot)
			{
				msg = messageQueue.Dequeue () as Message;
			}
			return msg;
		}

		/// <summary>
		/// Reads bytes 0 and 1 with the high byte first, e.g. 0x01 0x02 gives 258; arrays shorter
		/// than MinMsgLen give -1.
		/// </summary>
		public short RecognizeMsgLen(byte[] bytes)
		{
			if (bytes.Length < Message.MinMsgLen)
			{
				return -1;
			}

			byte msgLenHigh = bytes[MSG_LEN_HIGH];
			byte msgLenLow = bytes[MSG_LEN_LOW];

			return (short)((msgLenHigh << 8) | msgLenLow);
		}

		/// <summary>
		/// Reads bytes 2 and 3 the same way, which is why DecodeMsg passes the whole frame, header
		/// included, rather than just the payload.
		/// </summary>
		public short RecognizeMsgType(byte[] bytes)
		{
			if (bytes.Length < Message.MinMsgLen)
			{
				return -1;
			}

			byte msgTypeHigh = bytes[MSG_TYPE_HIGH];
			byte msgTypeLow = bytes[MSG_TYPE_LOW];

			return (short)((msgTypeHigh << 8) | msgTypeLow);
		}

		public void DecodeMsg(byte[] receiveBytes)
		{
			DecodeMsg (receiveBytes, receiveBytes.Length, messageQueue, recMsgBuf);
		}

        /// <summary>
        /// 解码数据消息
        /// </summary>
        /// <param name="receiveBytes">数据</param>
        /// <param name="size">要解码的长度</param>
        /// <param name="msgQueue">存储解码信息的队列</param>
        /// <param name="msgBuf">解码内存块</param>
		public void DecodeMsg(byte[] receiveBytes, int size, Queue msgQueue, ByteBuffer msgBuf)
		{
            Debug.Log("receiveBytes.Length == " + receiveBytes.Length);

            if (size <= 0)
			{
				return;
			}

			msgBuf.Put (receiveBytes, size);  // 把接受到的字节码装入本次解码的缓冲值中
			msgBuf.Flip ();  // 将limit设置为position所指向位置的值，position设置为0
			while (msgBuf.Remaining () >= Message.MinMsgLen)  // 是否还有可读数据
			{
				// The frame start is saved because the length is only peeked at: the position
				// returns here and the frame is then copied whole, header included.
				long mark = msgBuf.Position ();  // 包数据开头标记
				byte[] msgLenBytes = new byte[2];
				msgBuf.Get (msgLenBytes);
				// BitConverter uses the host byte order, so reversing puts the high byte first on
				// a little-endian host, e.g. 00 06 gives 6.
				Array.Reverse (msgLenBytes);
				short msgLength = BitConverter.ToInt16 (msgLenBytes, 0);
				if (msgLength <= 0)
					continue;
				msgBuf.SetPosition (mark);

				// A partial frame stays in the buffer from mark until later calls bring the rest
				// of its bytes.
				if (msgLength > msgBuf.Remaining ())  // 可读数据大小小于包数据大小
				{
					break;  // 跳出while循环
				}

				byte[] content = new byte[msgLength];  // 保存消息体
				msgBuf.Get (content);
				try
				{
					// Example: frame 00 06 00 01 AA BB gives type 1 and payload AA BB, 6 - 4 = 2
					// bytes.
					short type = RecognizeMsgType(content);

					// A length of 1 to 3 makes this size negative and throws; the catch logs it
					// and the frame is dropped, its bytes already consumed.
					byte [] payload = new byte[msgLength - Message.MinMsgLen];
					Array.Copy(content, Message.MinMsgLen, payload, 0, payload.Length);

					Message msg = new Message (type, msgLength, payload);

					if (msgQueue != null)
					{
						lock (msgQueue.SyncRoot)
						{
							msgQueue.Enqueue(msg);
						}
					}
				}
				catch (Exception ex)
				{
					GameLog.Log("devuser", "MessageBuffer", ex.ToString());
				}

				if (!msgBuf.HasRemaining ())
				{
					msgBuf.Clear ();
				}
			}

			// When frames were consumed, Compact is relied on to keep only the unread bytes;
			// otherwise the position moves to Length() so the next Put lands after the kept bytes.
			if (msgBuf.Position () != 0)
			{
				msgBuf.Compact();
			}
			else
			{
				msgBuf.SetPosition (msgBuf.Length ()); 
			}
		}
	}
}
