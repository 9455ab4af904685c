/*
 * Base for received packets. The three-argument constructor splits a raw frame into header fields
 * and a body decrypted with the session key. The copy constructor lets a cluster subclass take
 * over a packet that has already been decrypted.
 */
using System;
using Robot.Framework.Utils;
using Robot.Framework.Entities;

namespace Robot.Framework.Packets
{
	internal abstract class InPacket : Packet
	{
		public OutPacket OutPacket
		{
			get;
			set;
		}
		/// <summary>
		/// 数据包内容
		/// </summary>
		public byte[] Data
		{
			get;
			set;
		}
		public InPacket()
		{
		}
		/// <summary>
		/// Copies user, the header fields and the same Data array reference. The client and
		/// OutPacket properties are not copied.
		/// </summary>
		public InPacket(InPacket inPacket)
		{
			this.user = inPacket.user;

			this.Command = inPacket.Command;
			this.DateTime = inPacket.DateTime;
			this.Header = inPacket.Header;
			this.Data = inPacket.Data;
			this.Sequence = inPacket.Sequence;
			this.Source = inPacket.Source;
			this.Tail = inPacket.Tail;
		}
		public InPacket(QQClient client, OutPacket outPacket, byte[] buffer)
		{
			try
			{
				this.client = client;
				this.user = client.User;
				this.OutPacket = outPacket;
				ByteBuffer buf = new ByteBuffer(buffer);

				// 解析包头
				this.Header = buf.ReadByte();
				this.Source = buf.ReadUInt16();
				this.Command = (QQCommand)buf.ReadUInt16();
				this.Sequence = buf.ReadUInt16();
				uint responseQQ = buf.ReadUInt32();
				// Fourteen bytes precede the body: header 1, source 2, command 2, sequence 2, QQ
				// 4, and 3 skipped.
				buf.ReadBytes(3);

				// 解析数据包内容
				Data = buf.ReadBytes(buf.Length - buf.Position - 1);
				Data = DecryptBody(Data);

				// On a decryption failure Data stays null and the error is only logged, so callers
				// must check Data.
				if (Data == null)
				{
					QQLog.Write("数据解密失败");
					return;
				}
			}
			catch (Exception e)
			{
				QQLog.Error(this, e);
			}
		}

		public virtual void ParseBody()
		{
		}
		public virtual byte[] DecryptBody(byte[] data)
		{
			return crypter.Decrypt(data, user.SessionKey);
		}
	}
}
