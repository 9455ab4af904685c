/*
 * Base for sent packets. The constructor takes the next shared sequence number and default header
 * and tail bytes. ToBytes lays out the header, BuildHead output, the PutBody result passed through
 * EncryptBody, and the tail, then caches the frame so resends reuse identical bytes. Subclasses
 * usually override PutBody and, where needed, BuildHead or EncryptBody.
 */
using System;
using System.Linq;
using Robot.Framework.Utils;
using System.Threading;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 发出的Packet对象
	/// </summary>
	internal abstract class OutPacket : Packet
	{
		/// <summary>
		/// Set when ToBytes cannot build a body, so a thread waiting on this event is released.
		/// </summary>
		public AutoResetEvent reset { get; set; }
		/// <summary>
		/// 登录包
		/// </summary>
		public InPacket InPacket
		{
			get;
			set;
		}
		/// <summary>
		/// 重发次数
		/// </summary>
		public int ResendCount
		{
			get;
			set;
		}
		/// <summary>
		/// 登录超时
		/// </summary>
		public DateTime TimeOut
		{
			get;
			set;
		}
		/// <summary>
		/// 初始化发出的包
		/// </summary>
		/// <param name="client">QQ用户</param>
		/// <param name="command">协议号</param>
		public OutPacket(QQClient client, QQCommand command)
		{
			this.client = client;
			this.user = client.User;
			this.Command = command;
			this.reset = new AutoResetEvent(false);

			this.ResendCount = QQGlobal.QQ_MAX_RESEND;

			this.Sequence = GetNextSeq();

			this.Header = 0x02;
			this.Source = QQGlobal.QQ_CLIENT_VERSION;
			this.Tail = 0x03;
		}

		public byte[] outData { get; set; }
		/// <summary>
		/// 获取发出包
		/// </summary>
		/// <returns></returns>
		public virtual byte[] ToBytes()
		{
			// Once a frame is cached, later property changes do not alter what is sent.
			if (outData != null)
				return outData;
			ByteBuffer buf = new ByteBuffer();
			// Over TCP the frame starts with a two-byte length placeholder, which is rewritten at
			// the end.
			if (!user.IsUdp)
				buf.Write((ushort)0);
			buf.Write(Header);
			buf.Write(Source);
			buf.Write((ushort)Command);
			buf.Write(Sequence);
			buf.Write(user.QQ);

			buf.Write(BuildHead());
			byte[] body = null;
			try
			{
				body = PutBody();
			}
			catch (Exception e)
			{
				QQLog.Write("cmd{0:x4}:{1}", (ushort)Command, e.Message);
			}
			// A null body, whether returned by PutBody or caused by an exception in it, makes
			// ToBytes return null without caching.
			if (body == null)
			{
				reset.Set();
				return null;
			}
			byte[] enc = EncryptBody(body);
			buf.Write(enc);
			buf.Write(Tail);
			if (!user.IsUdp)
			{
				buf.Position = 0;
				// The written length includes the two prefix bytes themselves.
				buf.Write((ushort)buf.Length);
			}
			outData = buf.ToArray();
			return outData;
		}

		public virtual byte[] BuildHead()
		{
			return new ByteBuffer().Write(new byte[] { 2, 0, 0 }).Write(QQGlobal.dwClientType).Write(QQGlobal.dwPubNo).ToArray();
		}
		public virtual byte[] PutBody()
		{
			return new byte[0];
		}
		/// <summary>
		/// 对数据部分进行加密
		/// </summary>
		/// <param name="body">原始数据</param>
		/// <returns>加密后的数据</returns>
		public virtual byte[] EncryptBody(byte[] body)
		{
			switch (Command)
			{
				// The commands listed here send their body unencrypted. All others are encrypted
				// with the session key.
				case QQCommand.Command00BA:
				case QQCommand.Command00DE:
				case QQCommand.Command0104:
				case QQCommand.Command0817:
				case QQCommand.Command0818:
				case QQCommand.Command0819:
				case QQCommand.Command0825:
				case QQCommand.Command0828:
				case QQCommand.Command0836:
					return body;
			}
			return crypter.Encrypt(body, user.SessionKey);
		}
		/// <summary>
		/// 包顺序
		/// </summary>
		protected static ushort seq = (ushort)Util.Random.Next();
		/// <summary>
		/// 获取顺序
		/// </summary>
		/// <returns></returns>
		protected static ushort GetNextSeq()
		{
			// seq is static, so every OutPacket subclass draws from one counter that starts at a
			// random value. The mask and the zero check keep numbers in 1..0x7FFF: for example,
			// 0x7FFF becomes 0x8000, masks to 0, and is bumped to 1.
			seq++;
			seq &= 0x7FFF;
			if (seq == 0)
			{
				seq++;
			}

			return seq;
		}

		public override string ToString()
		{
			return ToBytes().ToHex("\r\n");
		}
	}
}
