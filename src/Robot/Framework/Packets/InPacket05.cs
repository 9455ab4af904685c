/*
 * Base for 05-format replies. The constructor reads a 21-byte header, decrypts the rest with
 * x00d1key1, then calls ParseBody at once, so a subclass is fully parsed when construction ends.
 */
using System;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	internal abstract class InPacket05 : InPacket
	{
		public ushort Len
		{
			get;
			set;
		}

		public InPacket05(QQClient client, byte[] buffer)
		{
			this.client = client;
			this.user = client.User;
			ByteBuffer buf = new ByteBuffer(buffer);
			try
			{
				this.Header = buf.ReadByte();
				this.Source = buf.ReadUInt16();
				this.Len = buf.ReadUInt16();
				this.Command = (QQCommand)buf.ReadUInt16();
				this.Sequence = buf.ReadUInt16();
				uint responseQQ = buf.ReadUInt32();
				buf.ReadBytes(8);

				// 解析数据包内容
				Data = buf.ReadBytes(buf.Length - buf.Position - 1);
				Data = DecryptBody(Data);

				if (Data == null)
				{
					QQLog.Write("数据解密失败");
					return;
				}

				try
				{
					// This runs before any derived constructor body, so ParseBody cannot rely on
					// fields that constructor sets.
					ParseBody();
				}
				catch (Exception e)
				{
					// A parse failure is logged with the decrypted bytes in hex, and Tail is still
					// set below.
					QQLog.Error(string.Format("数据解析失败：\r\n{0}\r\n", Data.ToHex("\r\n")), e);
				}
				this.Tail = buffer[buffer.Length - 1];
			}
			catch (Exception e)
			{
				QQLog.Error(e, "InPacket05\r\n{0}", buf);
			}
		}

		public override byte[] DecryptBody(byte[] data)
		{
			return crypter.Decrypt(data, user.x00d1key1);
		}
	}
}
