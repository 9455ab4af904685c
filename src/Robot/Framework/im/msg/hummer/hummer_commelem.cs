/*
 * Declares protobuf-net contracts for two message-element payloads, nested in a plain holder
 * class. Each property maps to the field number in its ProtoMember.
 */
using ProtoBuf;
namespace Robot.Framework.im.msg.hummer
{
    class hummer_commelem
    {
		/// <summary>
		/// Text-like fields are raw byte arrays with no encoding applied, and createTime and author
		/// are 64-bit integers.
		/// </summary>
		[ProtoContract]
		internal class MsgElemInfo_servtype5
		{
			[ProtoMember(1)]
			public byte[] vid
			{
				get;
				set;
			}
			[ProtoMember(2)]
			public byte[] cover
			{
				get;
				set;
			}
			[ProtoMember(3)]
			public byte[] title
			{
				get;
				set;
			}
			[ProtoMember(4)]
			public byte[] summary
			{
				get;
				set;
			}
			[ProtoMember(5)]
			public long createTime
			{
				get;
				set;
			}
			[ProtoMember(6)]
			public byte[] comment_content
			{
				get;
				set;
			}
			[ProtoMember(7)]
			public long author
			{
				get;
				set;
			}
			public MsgElemInfo_servtype5()
			{
			}
		}

		/// <summary>
		/// Fields 1 to 4: an unsigned index followed by three raw byte arrays.
		/// </summary>
		[ProtoContract]
		internal class MsgElemInfo_servtype33
		{
			[ProtoMember(1)]
			public uint index
			{
				get;
				set;
			}
			[ProtoMember(2)]
			public byte[] text
			{
				get;
				set;
			}
			[ProtoMember(3)]
			public byte[] compat
			{
				get;
				set;
			}
			[ProtoMember(4)]
			public byte[] buf
			{
				get;
				set;
			}
			public MsgElemInfo_servtype33()
			{
			}
		}
	}
}
