/*
 * Maps a command to the matching InPacket05 subclass, whose constructor decrypts and parses the
 * frame. Unrecognised commands and constructor failures give null.
 */
using System;
using System.IO.Compression;
using Robot.Framework.Utils;

namespace Robot.Framework.Packets
{
	class Packet05Parse
	{
		private QQClient client;

		public Packet05Parse(QQClient client)
		{
			this.client = client;
		}

		/// <summary>
		/// 根据不同命令，创建不同对象
		/// </summary>
		/// <param name="buffer"></param>
		/// <returns></returns>
		public InPacket Parse(QQCommand command, byte[] data)
		{
			InPacket05 packet = null;
			try
			{
				switch (command)
				{
					case QQCommand.Command0030:
						packet = new x0030InPacket(client, data);
						break;
					case QQCommand.Command0031:
						packet = new x0031InPacket(client, data);
						break;
					case QQCommand.Command0032:
						packet = new x0032InPacket(client, data);
						break;
					case QQCommand.Command0033:
						packet = new x0033InPacket(client, data);
						break;
					case QQCommand.Command0021:
						packet = new x0021InPacket(client, data);
						break;
					case QQCommand.Command0023:
						packet = new x0023InPacket(client, data);
						break;
					// Command0026 is accepted but yields null, without the log line that the
					// default case writes.
					case QQCommand.Command0026:
						break;
					default:
						QQLog.Write("无法识别的数据包\r\n{0}", data.ToHex());
						break;
				}
			}
			catch (Exception e)
			{
				// Only exceptions that escape a constructor reach here. Decryption and ParseBody
				// errors are logged inside InPacket05, which still returns a packet.
				QQLog.Error("数据包解析失败", e);
			}
			return packet;
		}
	}
}
