/*
 * Parses a 05-format 0021 reply. Reply code 0 gives one server address, port and file index, and
 * code 1 gives up to two endpoints. Other codes leave IPs empty and the other fields at zero.
 */
using System.Net;
using System.Collections.Generic;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 取群文件结果
	/// </summary>
	internal class x0021InPacket : InPacket05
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
		/// 群文件服务器列表
		/// </summary>
		public List<IPEndPoint> IPs
		{
			get;
			set;
		}
		/// <summary>
		/// 文件ID
		/// </summary>
		public uint FileIndex { get; set; }

		public byte[] server {get;set;}
		public ushort ServerPort { get; set; }

		public x0021InPacket(QQClient client, byte[] buffer)
			: base(client, buffer)
		{
		}
		public override void ParseBody()
		{
			ByteBuffer buf = new ByteBuffer(Data);
			ReplyCode = buf.ReadUInt16();
			IPs = new List<IPEndPoint>();
			if (ReplyCode == 0)
			{
				// Kept as four raw bytes rather than an IPAddress, unlike the code 1 branch.
				server = buf.ReadBytes(4);
				ServerPort = buf.ReadUInt16();
				FileIndex = buf.ReadUInt32();
			}
			else if (ReplyCode == 1)
			{
				// Each entry takes 10 bytes: address 4, port 2, then 4 skipped. With 14 bytes
				// remaining, the first entry is read and the second check fails on the last 4.
				if (buf.Remaining >= 10)
				{
					IPAddress ip = new IPAddress(buf.ReadUInt32());
					ushort port = buf.ReadUInt16();
					IPs.Add(new IPEndPoint(ip, port));
					buf.ReadUInt32();
				}
				if (buf.Remaining >= 10)
				{
					IPAddress ip = new IPAddress(buf.ReadUInt32());
					ushort port = buf.ReadUInt16();
					IPs.Add(new IPEndPoint(ip, port));
					buf.ReadUInt32();
				}
			}
		}
	}
}
