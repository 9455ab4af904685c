/*
 * Declares a second family of protobuf-net contracts whose ReqBody and RspBody carry lists of
 * TryUpImg and TryUpPtt requests and replies, with group_code fields alongside the uin fields. It
 * resembles cmd0x352 but is numbered on its own: ReqBody puts net_type at 1 and subcmd at 2,
 * ImgInfo stops at field 5, and TryUpInfo4Busi orders its fields differently, so bytes from one
 * family will not parse correctly as the other. Properties map to the wire by ProtoMember number,
 * and default-valued fields are omitted unless marked IsRequired.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace im.cs.cmd0x388
{
	/// <summary>
	/// Some nested types are public and others internal, but because this outer class is internal
	/// none of them is reachable outside the assembly.
	/// </summary>
	internal class cmd0x388
	{
		[ProtoBuf.ProtoContract]
		public class IPv6Info
		{
			[ProtoMember(1)]
			public byte[] ip6 { get; set; }

			[ProtoMember(2)]
			public uint port { get; set; }
		}

		[ProtoBuf.ProtoContract]
		public class ImgInfo
		{
			[ProtoMember(1)]
			public byte[] file_md5 { get; set; }

			[ProtoMember(2)]
			public uint file_type { get; set; }

			[ProtoMember(3)]
			public long file_size { get; set; }

			[ProtoMember(4)]
			public uint file_width { get; set; }

			[ProtoMember(5)]
			public uint file_height { get; set; }
		}

		/// <summary>
		/// Number 4 is unused, so image requests sit at 3 and TryUpPtt requests at 5; an incoming
		/// field 4 is ignored.
		/// </summary>
		[ProtoBuf.ProtoContract]
		internal class ReqBody
		{
			[ProtoMember(1)]
			public uint net_type { get; set; }

			[ProtoMember(2)]
			public uint subcmd { get; set; }

			[ProtoMember(3)]
			public List<cmd0x388.TryUpImgReq> rpt_msg_tryup_img_req { get; set; }

			[ProtoMember(5)]
			public List<cmd0x388.TryUpPttReq> rpt_msg_tryup_ptt_req { get; set; }
		}

		/// <summary>
		/// client_ip sits once on the response body here, whereas cmd0x352 places it inside each
		/// reply.
		/// </summary>
		[ProtoBuf.ProtoContract]
		internal class RspBody
		{
			[ProtoMember(1)]
			public uint client_ip { get; set; }

			[ProtoMember(2)]
			public uint subcmd { get; set; }

			[ProtoMember(3)]
			public List<cmd0x388.TryUpImgRsp> rpt_msg_tryup_img_rsp { get; set; }

			[ProtoMember(5)]
			public List<cmd0x388.TryUpPttRsp> rpt_msg_tryup_ptt_rsp { get; set; }
		}

		/// <summary>
		/// Three fields are IsRequired and always written even at 0: file_id, inner_ip and
		/// original_pic, the last being a uint here where cmd0x352 uses a bool pic_original.
		/// </summary>
		[ProtoBuf.ProtoContract]
		internal class TryUpImgReq
		{
			[ProtoMember(1)]
			public long group_code { get; set; }

			[ProtoMember(2)]
			public long src_uin { get; set; }

			[ProtoMember(3, IsRequired = true)]
			public long file_id { get; set; }

			[ProtoMember(4)]
			public byte[] file_md5 { get; set; }

			[ProtoMember(5)]
			public long file_size { get; set; }

			[ProtoMember(6)]
			public byte[] file_name { get; set; }

			[ProtoMember(7)]
			public uint src_term { get; set; }

			[ProtoMember(8)]
			public uint platform_type { get; set; }

			[ProtoMember(9)]
			public uint bu_type { get; set; }

			[ProtoMember(10)]
			public uint pic_width { get; set; }

			[ProtoMember(11)]
			public uint pic_height { get; set; }

			[ProtoMember(12)]
			public uint pic_type { get; set; }

			[ProtoMember(13)]
			public byte[] build_ver { get; set; }

			[ProtoMember(14, IsRequired = true)]
			public uint inner_ip { get; set; }

			[ProtoMember(15)]
			public uint app_pic_type { get; set; }

			[ProtoMember(16, IsRequired = true)]
			public uint original_pic { get; set; }

			[ProtoMember(17)]
			public byte[] file_index { get; set; }

			/// <summary>
			/// dst_uin is number 18, far from src_uin at 2, so field order in the class does not
			/// follow the numbering.
			/// </summary>
			[ProtoMember(18)]
			public long dst_uin { get; set; }

			[ProtoMember(19)]
			public uint srv_upload { get; set; }

			[ProtoMember(20)]
			public byte[] transfer_url { get; set; }
		}

		/// <summary>
		/// file_id at 1 and fileid at 9 are separate long properties; nothing copies or compares
		/// one to the other.
		/// </summary>
		[ProtoBuf.ProtoContract]
		internal class TryUpImgRsp
		{
			[ProtoMember(1)]
			public long file_id { get; set; }

			[ProtoMember(2)]
			public uint result { get; set; }

			[ProtoMember(3)]
			public byte[] fail_msg { get; set; }

			[ProtoMember(4)]
			public bool file_exit { get; set; }

			[ProtoMember(5)]
			public cmd0x388.ImgInfo msg_img_info { get; set; }

			[ProtoMember(6)]
			public List<uint> rpt_up_ip { get; set; }

			[ProtoMember(7)]
			public List<uint> rpt_up_port { get; set; }

			[ProtoMember(8)]
			public byte[] up_ukey { get; set; }

			[ProtoMember(9)]
			public long fileid { get; set; }

			[ProtoMember(10)]
			public long up_offset { get; set; }

			[ProtoMember(11)]
			public long block_size { get; set; }

			/// <summary>
			/// Carried per reply here, while cmd0x352 carries its new_bigchan on RspBody.
			/// </summary>
			[ProtoMember(12)]
			public bool new_big_chan { get; set; }

			[ProtoMember(26)]
			public List<cmd0x388.IPv6Info> rpt_msg_up_ip6 { get; set; }

			[ProtoMember(27)]
			public byte[] client_ip6 { get; set; }

			/// <summary>
			/// Tag (1001 &lt;&lt; 3) | 2 = 8010 needs two varint bytes.
			/// </summary>
			[ProtoMember(1001)]
			public cmd0x388.TryUpInfo4Busi msg_info4busi { get; set; }
		}

		/// <summary>
		/// file_resid is last at number 5 here, unlike cmd0x352 where it is 1.
		/// </summary>
		[ProtoBuf.ProtoContract]
		public class TryUpInfo4Busi
		{
			[ProtoMember(1)]
			public byte[] down_domain { get; set; }

			[ProtoMember(2)]
			public byte[] thumb_down_url { get; set; }

			[ProtoMember(3)]
			public byte[] original_down_url { get; set; }

			[ProtoMember(4)]
			public byte[] big_down_url { get; set; }

			[ProtoMember(5)]
			public byte[] file_resid { get; set; }
		}

		/// <summary>
		/// Only file_id is IsRequired; inner_ip at 11 is optional here, unlike in TryUpImgReq, so
		/// an inner_ip of 0 is not sent.
		/// </summary>
		[ProtoBuf.ProtoContract]
		public class TryUpPttReq
		{
			[ProtoMember(1)]
			public long group_code { get; set; }

			[ProtoMember(2)]
			public long src_uin { get; set; }

			[ProtoMember(3, IsRequired = true)]
			public long file_id { get; set; }

			[ProtoMember(4)]
			public byte[] file_md5 { get; set; }

			[ProtoMember(5)]
			public long file_size { get; set; }

			[ProtoMember(6)]
			public byte[] file_name { get; set; }

			[ProtoMember(7)]
			public uint src_term { get; set; }

			[ProtoMember(8)]
			public uint platform_type { get; set; }

			[ProtoMember(9)]
			public uint bu_type { get; set; }

			[ProtoMember(10)]
			public byte[] build_ver { get; set; }

			[ProtoMember(11)]
			public uint inner_ip { get; set; }

			[ProtoMember(12)]
			public uint voice_length { get; set; }

			[ProtoMember(13)]
			public bool new_up_chan { get; set; }

			[ProtoMember(14)]
			public uint codec { get; set; }

			[ProtoMember(15)]
			public uint voice_type { get; set; }

			[ProtoMember(16)]
			public uint bu_id { get; set; }
		}

		/// <summary>
		/// Has no ImgInfo member, and the up ip and port lists are independent and stay null when
		/// the reply carries no entries.
		/// </summary>
		[ProtoBuf.ProtoContract]
		public class TryUpPttRsp
		{
			[ProtoMember(1)]
			public long file_id { get; set; }

			[ProtoMember(2)]
			public uint result { get; set; }

			[ProtoMember(3)]
			public byte[] fail_msg { get; set; }

			[ProtoMember(4)]
			public bool file_exit { get; set; }

			[ProtoMember(5)]
			public List<uint> rpt_up_ip { get; set; }

			[ProtoMember(6)]
			public List<uint> rpt_up_port { get; set; }

			[ProtoMember(7)]
			public byte[] up_ukey { get; set; }

			[ProtoMember(8)]
			public long fileid { get; set; }

			[ProtoMember(9)]
			public long up_offset { get; set; }

			[ProtoMember(10)]
			public long block_size { get; set; }

			[ProtoMember(11)]
			public byte[] file_key { get; set; }

			[ProtoMember(12)]
			public uint channel_type { get; set; }

			/// <summary>
			/// Numbers 13 to 25 are unused, so this list jumps to 26 and uses two-byte tags.
			/// </summary>
			[ProtoMember(26)]
			public List<cmd0x388.IPv6Info> rpt_msg_up_ip6 { get; set; }

			[ProtoMember(27)]
			public byte[] client_ip6 { get; set; }
		}
	}
}
