/*
 * Holds the fields shared by sent and received packets, and each packet gets its own Crypter.
 * Equality compares Header, Command and Sequence, while the hash combines only Sequence and
 * Command. Equal packets therefore always hash equally.
 */
using System;
using Robot.Framework.Utils;
using Robot.Framework.Entities;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 数据包，帧，包括接收包和发送包
	/// </summary>
	internal abstract class Packet
	{
		internal Crypter crypter = new Crypter();
		/// <summary>
		/// 协议命令
		/// </summary>
		public QQCommand Command
		{
			get;
			set;
		}
		/// <summary>
		/// 包来源
		/// </summary>
		public ushort Source
		{
			get;
			set;
		}
		/// <summary>
		/// 序号
		/// </summary>
		public ushort Sequence
		{
			get;
			set;
		}
		/// <summary>
		/// 包头
		/// </summary>
		public byte Header
		{
			get;
			set;
		}
		/// <summary>
		/// 包尾
		/// </summary>
		public byte Tail
		{
			get;
			set;
		}
		/// <summary>
		/// 处理时间
		/// </summary>
		public DateTime DateTime
		{
			get;
			set;
		}

		public QQClient client { get; set; }
		public QQUser user { get; set; }

		public override bool Equals(object obj)
		{
			Packet packet = obj as Packet;
			if (packet != null)
				return this.Header == packet.Header && this.Command == packet.Command && this.Sequence == packet.Sequence;
			// Objects that are not a Packet fall back to reference equality.
			return base.Equals(obj);
		}
		public override int GetHashCode()
		{
			// For example, Sequence 0x0012 with Command 0x00CD hashes to 0x001200CD.
			return (this.Sequence << 16) | ((ushort)this.Command);
		}
	}
}
