/*
 * Parses a 0030 reply. After the reply code, a token is reread as its own buffer and scanned for
 * upload server addresses.
 */
using System.Net;
using System.Collections.Generic;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 群文件上传准备结果
	/// </summary>
	internal class x0030InPacket : InPacket05
	{
		/// <summary>
		/// 返回值
		/// </summary>
		public ushort ReplyCode
		{
			get;
			set;
		}
		/// <summary>
		/// 群文件上传服务器列表
		/// </summary>
		public List<IPAddress> IPs
		{
			get;
			set;
		}
		public x0030InPacket(QQClient client, byte[] buffer)
			: base(client, buffer)
		{
		}
		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			ReplyCode = buf.ReadUInt16();
			buf = new ByteBuffer(buf.ReadToken());
			IPs = new List<IPAddress>();
			if (ReplyCode == 0)
			{
				// Code 0 gives an explicit count followed by that many 4-byte addresses.
				ushort len = buf.ReadUInt16();
				for (int i = 0; i < len; i++)
				{
					IPs.Add(new IPAddress(buf.ReadUInt32()));
				}
			}
			else if (ReplyCode == 3)
			{
				// Code 3 reads until fewer than 4 bytes remain, so 10 bytes give two addresses.
				// Any other code leaves IPs empty.
				while (buf.Remaining >= 4)
					IPs.Add(new IPAddress(buf.ReadUInt32()));
			}
		}
	}
}
