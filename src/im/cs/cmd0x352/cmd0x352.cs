/*
 * Declares protobuf-net message contracts in which a ReqBody carries a subcmd plus lists of
 * TryUpImgReq and GetImgUrlReq entries, and a RspBody returns lists of the matching reply types.
 * Every class is a plain property bag nested inside cmd0x352, and the serializer matches each
 * property by its ProtoMember number, not its name, so renaming a property leaves the wire format
 * alone but renumbering breaks it. ImgInfo, IPv6Info and TryUpInfo4Busi travel as length-delimited
 * submessages inside the replies. Nothing here validates fields or ties a subcmd value to which
 * list is filled.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace im.cs.cmd0x352
{
	/// <summary>
	/// Holds no state of its own and only scopes the nested contracts, which name each other with
	/// the cmd0x352 prefix so they bind to these types and not to the same-named classes in other
	/// namespaces.
	/// </summary>
	internal class cmd0x352
	{
		/// <summary>
		/// Number 5 is not declared, so an incoming field 5 is skipped during deserialization
		/// instead of landing in any property.
		/// </summary>
		[ProtoBuf.ProtoContract]
		internal class GetImgUrlReq
		{
			[ProtoMember(1)]
			public long src_uin { get; set; }

			[ProtoMember(2)]
			public long dst_uin { get; set; }

			[ProtoMember(3)]
			public byte[] file_resid { get; set; }

			[ProtoMember(4)]
			public uint url_flag { get; set; }

			[ProtoMember(6)]
			public uint url_type { get; set; }

			[ProtoMember(7)]
			public uint req_term { get; set; }

			[ProtoMember(8)]
			public uint req_platform_type { get; set; }

			[ProtoMember(9)]
			public uint src_file_type { get; set; }

			/// <summary>
			/// IsRequired makes protobuf-net write this field even when it is 0; the other uint
			/// fields are dropped when they hold 0, so a receiver cannot tell 0 from absent for
			/// them.
			/// </summary>
			[ProtoMember(10, IsRequired = true)]
			public uint inner_ip { get; set; }

			[ProtoMember(11)]
			public bool address_book { get; set; }

			[ProtoMember(12)]
			public uint bu_type { get; set; }

			/// <summary>
			/// A null array is not written at all, while an empty array is written as a zero-length
			/// field.
			/// </summary>
			[ProtoMember(13)]
			public byte[] build_ver { get; set; }

			[ProtoMember(14)]
			public uint pic_up_timestamp { get; set; }

			[ProtoMember(15)]
			public uint req_transfer_type { get; set; }
		}

		[ProtoBuf.ProtoContract]
		internal class GetImgUrlRsp
		{
			[ProtoMember(1)]
			public byte[] file_resid { get; set; }

			[ProtoMember(2)]
			public uint client_ip { get; set; }

			[ProtoMember(3)]
			public uint result { get; set; }

			[ProtoMember(4)]
			public byte[] fail_msg { get; set; }

			/// <summary>
			/// Each entry is sent as its own repeated field 5; with no initializer, the list stays
			/// null after deserialization when the reply carries no entries.
			/// </summary>
			[ProtoMember(5)]
			public List<byte[]> rpt_thumb_down_url { get; set; }

			[ProtoMember(6)]
			public List<byte[]> rpt_original_down_url { get; set; }

			[ProtoMember(7)]
			public cmd0x352.ImgInfo msg_img_info { get; set; }

			/// <summary>
			/// rpt_down_ip and rpt_down_port are separate lists and nothing here keeps their counts
			/// equal, so code pairing them by index must check both lengths.
			/// </summary>
			[ProtoMember(8)]
			public List<uint> rpt_down_ip { get; set; }

			[ProtoMember(9)]
			public List<uint> rpt_down_port { get; set; }

			[ProtoMember(10)]
			public byte[] thumb_down_para { get; set; }

			[ProtoMember(11)]
			public byte[] original_down_para { get; set; }

			[ProtoMember(12)]
			public byte[] down_domain { get; set; }

			[ProtoMember(13)]
			public List<byte[]> rpt_big_down_url { get; set; }

			[ProtoMember(14)]
			public byte[] big_down_para { get; set; }

			[ProtoMember(15)]
			public byte[] big_thumb_down_para { get; set; }

			/// <summary>
			/// Bound only by number 16; the leading underscore has no effect on the wire, and
			/// TryUpImgRsp carries its https_url_flag under number 66 instead.
			/// </summary>
			[ProtoMember(16)]
			public uint _https_url_flag { get; set; }

			/// <summary>
			/// Numbers jump from 16 to 26; tags from 16 upward need two bytes, e.g. field 26 with
			/// wire type 2 gives (26 &lt;&lt; 3) | 2 = 210, which exceeds 127 and so takes a
			/// two-byte varint.
			/// </summary>
			[ProtoMember(26)]
			public List<cmd0x352.IPv6Info> rpt_msg_down_ip6 { get; set; }

			[ProtoMember(27)]
			public byte[] client_ip6 { get; set; }
		}

		/// <summary>
		/// Element type of the IPv6 lists in both GetImgUrlRsp and TryUpImgRsp; each entry carries
		/// its own port next to the address bytes.
		/// </summary>
		[ProtoBuf.ProtoContract]
		internal class IPv6Info
		{
			[ProtoMember(1)]
			public byte[] ip6 { get; set; }

			[ProtoMember(2)]
			public uint port { get; set; }
		}

		/// <summary>
		/// Shared by both reply types; file_size and file_flag are long, so values above
		/// uint.MaxValue survive a round trip.
		/// </summary>
		[ProtoBuf.ProtoContract]
		internal class ImgInfo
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

			[ProtoMember(6)]
			public long file_flag { get; set; }

			[ProtoMember(7)]
			public uint file_cut_pos { get; set; }
		}

		/// <summary>
		/// Fields 2 and 3 are independent, so either list, both or neither may be filled.
		/// </summary>
		[ProtoBuf.ProtoContract]
		internal class ReqBody
		{
			[ProtoMember(1)]
			public uint subcmd { get; set; }

			[ProtoMember(2)]
			public List<cmd0x352.TryUpImgReq> rpt_msg_tryup_img_req { get; set; }

			[ProtoMember(3)]
			public List<cmd0x352.GetImgUrlReq> rpt_msg_getimg_url_req { get; set; }
		}

		/// <summary>
		/// new_bigchan is a single flag for the whole response; false is the default and is not
		/// written.
		/// </summary>
		[ProtoBuf.ProtoContract]
		internal class RspBody
		{
			[ProtoMember(1)]
			public uint subcmd { get; set; }

			[ProtoMember(2)]
			public List<cmd0x352.TryUpImgRsp> rpt_msg_tryup_img_rsp { get; set; }

			[ProtoMember(3)]
			public List<cmd0x352.GetImgUrlRsp> rpt_msg_getimg_url_rsp { get; set; }

			[ProtoMember(4)]
			public bool new_bigchan { get; set; }
		}

		[ProtoBuf.ProtoContract]
		internal class TryUpImgReq
		{
			[ProtoMember(1)]
			public long src_uin { get; set; }

			[ProtoMember(2)]
			public long dst_uin { get; set; }

			/// <summary>
			/// IsRequired, so a file_id of 0 is still sent as an explicit field 3; inner_ip below
			/// behaves the same way.
			/// </summary>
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

			[ProtoMember(9, IsRequired = true)]
			public uint inner_ip { get; set; }

			[ProtoMember(10)]
			public bool address_book { get; set; }

			[ProtoMember(11)]
			public uint retry { get; set; }

			[ProtoMember(12)]
			public uint bu_type { get; set; }

			[ProtoMember(13)]
			public bool pic_original { get; set; }

			[ProtoMember(14)]
			public uint pic_width { get; set; }

			[ProtoMember(15)]
			public uint pic_height { get; set; }

			[ProtoMember(16)]
			public uint pic_type { get; set; }

			[ProtoMember(17)]
			public byte[] build_ver { get; set; }

			[ProtoMember(18)]
			public byte[] file_index { get; set; }

			[ProtoMember(19)]
			public uint store_days { get; set; }

			[ProtoMember(20)]
			public uint tryup_stepflag { get; set; }

			[ProtoMember(21)]
			public bool reject_tryfast { get; set; }

			[ProtoMember(22)]
			public uint srv_upload { get; set; }

			[ProtoMember(23)]
			public byte[] transfer_url { get; set; }
		}

		/// <summary>
		/// Field numbers run 1 to 15, then 26 and 27, then 60 to 66 with 63 unused, then 1001;
		/// unknown numbers in between are skipped on read.
		/// </summary>
		[ProtoBuf.ProtoContract]
		internal class TryUpImgRsp
		{
			[ProtoMember(1)]
			public long file_id { get; set; }

			[ProtoMember(2)]
			public uint client_ip { get; set; }

			[ProtoMember(3)]
			public uint result { get; set; }

			[ProtoMember(4)]
			public byte[] fail_msg { get; set; }

			[ProtoMember(5)]
			public bool file_exit { get; set; }

			[ProtoMember(6)]
			public cmd0x352.ImgInfo msg_img_info { get; set; }

			/// <summary>
			/// Like the download lists in GetImgUrlRsp, these two lists have no enforced equal
			/// length and stay null when absent.
			/// </summary>
			[ProtoMember(7)]
			public List<uint> rpt_up_ip { get; set; }

			[ProtoMember(8)]
			public List<uint> rpt_up_port { get; set; }

			[ProtoMember(9)]
			public byte[] up_ukey { get; set; }

			[ProtoMember(10)]
			public byte[] up_resid { get; set; }

			[ProtoMember(11)]
			public byte[] up_uuid { get; set; }

			[ProtoMember(12)]
			public long up_offset { get; set; }

			[ProtoMember(13)]
			public long block_size { get; set; }

			[ProtoMember(14)]
			public byte[] encrypt_dstip { get; set; }

			[ProtoMember(15)]
			public uint roamdays { get; set; }

			[ProtoMember(26)]
			public List<cmd0x352.IPv6Info> rpt_msg_up_ip6 { get; set; }

			[ProtoMember(27)]
			public byte[] bytes_client_ip6 { get; set; }

			[ProtoMember(60)]
			public byte[] thumb_down_para { get; set; }

			[ProtoMember(61)]
			public byte[] original_down_para { get; set; }

			[ProtoMember(62)]
			public byte[] down_domain { get; set; }

			[ProtoMember(64)]
			public byte[] big_down_para { get; set; }

			[ProtoMember(65)]
			public byte[] big_thumb_down_para { get; set; }

			[ProtoMember(66)]
			public uint https_url_flag { get; set; }

			/// <summary>
			/// Its tag (1001 &lt;&lt; 3) | 2 = 8010 encodes as a two-byte varint.
			/// </summary>
			[ProtoMember(1001)]
			public cmd0x352.TryUpInfo4Busi msg_info4busi { get; set; }
		}

		/// <summary>
		/// file_resid is number 1 here but 5 in the cmd0x388 class of the same name, so the two are
		/// not interchangeable on the wire despite matching property names.
		/// </summary>
		[ProtoBuf.ProtoContract]
		internal class TryUpInfo4Busi
		{
			[ProtoMember(1)]
			public byte[] file_resid { get; set; }

			[ProtoMember(2)]
			public byte[] down_domain { get; set; }

			[ProtoMember(3)]
			public byte[] thumb_down_url { get; set; }

			[ProtoMember(4)]
			public byte[] original_down_url { get; set; }

			[ProtoMember(5)]
			public byte[] big_down_url { get; set; }
		}
	}
}
