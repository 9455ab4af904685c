/*
 * Declares the protobuf-net contracts for a message body, nested inside im_msg_body, so that
 * serializer calls can turn wire bytes into these objects and back. MsgBody is the root. Its
 * RichText holds a list of Elem, and each Elem is a set of optional sub-messages with one property
 * per tag, any of which may be absent. Most types are plain property holders, and their tag
 * numbers must match the peer's schema exactly. Only RichMsg.template and Text.msg run logic: they
 * turn raw byte fields into display strings, so they are meaningful only after deserialization has
 * filled those fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
namespace im.msg {
	#region body
	/// <summary>
	/// im_msg_body.java
	/// </summary>
	internal class im_msg_body {
		#region Subtype
		/// <summary>
		/// This is the payload of Elem tag 21. Text-like members such as str_anon_id, str_anon_nick
		/// and str_rank_color stay as raw byte[], so decoding them into text is left to the reader.
		/// Each uint member reads 0 when its tag is missing from the wire.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class AnonymousGroupMsg {
			[ProtoBuf.ProtoMember(1)]
			public uint flags { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public byte[] str_anon_id { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public byte[] str_anon_nick { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public uint head_portrait { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public uint expire_time { get; set; }
			[ProtoBuf.ProtoMember(6)]
			public uint bubble_id { get; set; }
			[ProtoBuf.ProtoMember(7)]
			public byte[] str_rank_color { get; set; }
		}

		/// <summary>
		/// This is the payload of Elem tag 42. sender_status and peer_status are signed int, which
		/// protobuf-net writes as plain varints, so a negative value takes ten bytes on the wire.
		/// Every other numeric member is unsigned. diytext_content, input_text and pb_reserve are
		/// raw buffers.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class ApolloActMsg {
			[ProtoBuf.ProtoMember(1)]
			public uint action_id { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public byte[] action_name { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public byte[] action_text { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public uint flag { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public uint peer_uin { get; set; }
			[ProtoBuf.ProtoMember(6)]
			public uint sender_ts { get; set; }
			[ProtoBuf.ProtoMember(7)]
			public uint peer_ts { get; set; }
			[ProtoBuf.ProtoMember(8)]
			public int sender_status { get; set; }
			[ProtoBuf.ProtoMember(9)]
			public int peer_status { get; set; }
			[ProtoBuf.ProtoMember(10)]
			public uint diytext_id { get; set; }
			[ProtoBuf.ProtoMember(11)]
			public byte[] diytext_content { get; set; }
			[ProtoBuf.ProtoMember(12)]
			public byte[] input_text { get; set; }
			[ProtoBuf.ProtoMember(13)]
			public byte[] pb_reserve { get; set; }
		}

		/// <summary>
		/// This is the payload of Elem tag 36. Unlike most neighbouring types, it declares
		/// app_name, min_version and xml_template as string, so protobuf-net writes and reads them
		/// as UTF-8. bytes_data stays raw.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class ArkAppElem {
			[ProtoBuf.ProtoMember(1)]
			public String app_name { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public String min_version { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public String xml_template { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public byte[] bytes_data { get; set; }
		}
		/// <summary>
		/// This is the payload of Elem tag 40. It holds one opaque buffer, and nothing in this type
		/// parses it.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class BitAppMsg {
			[ProtoBuf.ProtoMember(1)]
			public byte[] buf { get; set; }
		}

		/// <summary>
		/// This is the payload of Elem tag 44. It holds two unsigned values, and each is omitted
		/// from the output when it is 0.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class BlessingMessage {
			[ProtoBuf.ProtoMember(1)]
			public uint msg_type { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public uint ex_flag { get; set; }
		}

		/// <summary>
		/// This is the payload of Elem tag 53. pb_elem is kept as raw bytes and is not decoded by
		/// anything in this type. service_type and business_type travel next to it as plain
		/// unsigned values.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class CommonElem {
			[ProtoBuf.ProtoMember(1)]
			public uint service_type { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public byte[] pb_elem { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public uint business_type { get; set; }
		}
		/// <summary>
		/// This is the payload of Elem tag 26. session_uin is a 64-bit long while session_type is a
		/// 32-bit uint, and text is read and written as a UTF-8 string.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class ConferenceTipsInfo {
			[ProtoBuf.ProtoMember(1)]
			public uint session_type { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public long session_uin { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public String text { get; set; }
		}

		/// <summary>
		/// This is the payload of Elem tag 25. crm_buf and msg_resid are opaque buffers; the three
		/// flags are unsigned values that are dropped from the output when 0.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class CrmElem {
			[ProtoBuf.ProtoMember(1)]
			public byte[] crm_buf { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public byte[] msg_resid { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public uint qidian_flag { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public uint push_flag { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public uint count_flag { get; set; }
		}

		/// <summary>
		/// This is the payload of Elem tag 31. desc, data, ext and sound are raw buffers; type is
		/// the only numeric member and is signed.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class CustomElem {
			/// <summary>
			/// 包体文字
			/// </summary>
			[ProtoBuf.ProtoMember(1)]
			public byte[] desc { get; set; }
			/// <summary>
			/// 小程序分享的数据
			/// </summary>
			[ProtoBuf.ProtoMember(2)]
			public byte[] data { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public int type { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public byte[] ext { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public byte[] sound { get; set; }

            /// <summary>
            /// The constructor sets type to 1 before any field is read. protobuf-net runs this
            /// constructor when it creates the object, so a CustomElem decoded from bytes that lack
            /// tag 3 reports type 1, not 0. Because 0 is protobuf-net's implicit default, assigning
            /// type = 0 leaves tag 3 out of the output, and a reader using this class then sees 1
            /// again.
            /// </summary>
            public CustomElem() {
				type = 1;
			}

		}
		/// <summary>
		/// 商城表情
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class CustomFace {
			/// <summary>
			/// Elem uses this contract twice, under tag 8 (custom_face) and tag 38 (hc_flash_pic),
			/// so changing it changes both. file_path, shortcut and the URL members are UTF-8
			/// strings, while guid, md5, flag and signature stay raw byte[].
			/// </summary>
			[ProtoBuf.ProtoMember(1)]
			public byte[] guid { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public String file_path { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public string shortcut { get; set; }
			/// <summary>
			/// 可变内容
			/// </summary>
			[ProtoBuf.ProtoMember(4)]
			public byte[] buffer { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public byte[] flag { get; set; }
			[ProtoBuf.ProtoMember(6)]
			public byte[] old_data { get; set; }
			[ProtoBuf.ProtoMember(7)]
			public uint file_id { get; set; }
			[ProtoBuf.ProtoMember(8)]
			public uint server_ip { get; set; }
			[ProtoBuf.ProtoMember(9)]
			public uint server_port { get; set; }

			/// <summary>
			/// Tags 10, 11, 12 and 20 carry IsRequired. That makes protobuf-net write them even at
			/// their default, so a zero file_type, useful or image_type still appears on the wire,
			/// whereas the other uint members are dropped when 0.
			/// </summary>
			[ProtoBuf.ProtoMember(10, IsRequired = true)]
			public uint file_type { get; set; }
			[ProtoBuf.ProtoMember(11, IsRequired = true)]
			public byte[] signature { get; set; }
			[ProtoBuf.ProtoMember(12, IsRequired = true)]
			public uint useful { get; set; }

			[ProtoBuf.ProtoMember(13)]
			public byte[] md5 { get; set; }
			[ProtoBuf.ProtoMember(14)]
			public String thumb_url { get; set; }
			[ProtoBuf.ProtoMember(15)]
			public String big_url { get; set; }
			[ProtoBuf.ProtoMember(16)]
			public String orig_url { get; set; }
			[ProtoBuf.ProtoMember(17)]
			public uint biz_type { get; set; }
			/// <summary>
			/// 图片的次序
			/// </summary>
			[ProtoBuf.ProtoMember(18)]
			public uint repeat_index { get; set; }
			/// <summary>
			/// 重复相同图片
			/// </summary>
			[ProtoBuf.ProtoMember(19)]
			public uint repeat_image { get; set; }
			[ProtoBuf.ProtoMember(20, IsRequired = true)]
			public uint image_type { get; set; }
			[ProtoBuf.ProtoMember(21)]
			public uint index { get; set; }
			[ProtoBuf.ProtoMember(22)]
			public uint width { get; set; }
			[ProtoBuf.ProtoMember(23)]
			public uint height { get; set; }
			[ProtoBuf.ProtoMember(24)]
			public uint source { get; set; }
			[ProtoBuf.ProtoMember(25)]
			public uint size { get; set; }
			[ProtoBuf.ProtoMember(26)]
			public uint origin { get; set; }
			[ProtoBuf.ProtoMember(27)]
			public uint thumb_width { get; set; }
			[ProtoBuf.ProtoMember(28)]
			public uint thumb_height { get; set; }
			[ProtoBuf.ProtoMember(29)]
			public uint show_len { get; set; }
			[ProtoBuf.ProtoMember(30)]
			public uint download_len { get; set; }
			/// <summary>
			/// 大图
			/// </summary>
			[ProtoBuf.ProtoMember(31)]
			public String str_400_url { get; set; }
			/// <summary>
			/// This width and the height below travel next to str_400_url. Nothing here checks that
			/// they agree with that URL or with width and height.
			/// </summary>
			[ProtoBuf.ProtoMember(32)]
			public uint uint32_400_width { get; set; }
			[ProtoBuf.ProtoMember(33)]
			public uint uint32_400_height { get; set; }
			/// <summary>
			/// pb_reserve is an undecoded nested buffer. The same member name recurs in several
			/// types here, and it is passed through untouched in each of them.
			/// </summary>
			[ProtoBuf.ProtoMember(34)]
			public byte[] pb_reserve { get; set; }
		}
		/// <summary>
		/// This is the payload of Elem tag 39. sender_uin and receiver_uin are 64-bit longs; gift
		/// ids, counts and flags are 32-bit unsigned; every display text and URL stays as raw
		/// bytes.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class DeliverGiftMsg {
			[ProtoBuf.ProtoMember(1)]
			public byte[] gray_tip_content { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public uint animation_package_id { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public byte[] animation_package_url_a { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public byte[] animation_package_url_i { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public byte[] remind_brief { get; set; }
			[ProtoBuf.ProtoMember(6)]
			public uint gift_id { get; set; }
			[ProtoBuf.ProtoMember(7)]
			public uint gift_count { get; set; }
			[ProtoBuf.ProtoMember(8)]
			public byte[] animation_brief { get; set; }
			[ProtoBuf.ProtoMember(9)]
			public long sender_uin { get; set; }
			[ProtoBuf.ProtoMember(10)]
			public long receiver_uin { get; set; }
			[ProtoBuf.ProtoMember(11)]
			public byte[] stmessage_title { get; set; }
			[ProtoBuf.ProtoMember(12)]
			public byte[] stmessage_subtitle { get; set; }
			[ProtoBuf.ProtoMember(13)]
			public byte[] stmessage_message { get; set; }
			[ProtoBuf.ProtoMember(14)]
			public uint stmessage_giftpicid { get; set; }
			[ProtoBuf.ProtoMember(15)]
			public byte[] stmessage_comefrom { get; set; }
			[ProtoBuf.ProtoMember(16)]
			public uint stmessage_exflag { get; set; }
			[ProtoBuf.ProtoMember(17)]
			public byte[] to_all_gift_id { get; set; }
			[ProtoBuf.ProtoMember(18)]
			public byte[] comefrom_link { get; set; }
			[ProtoBuf.ProtoMember(19)]
			public byte[] pb_reserve { get; set; }
			[ProtoBuf.ProtoMember(20)]
			public byte[] receiver_name { get; set; }
			[ProtoBuf.ProtoMember(21)]
			public byte[] receiver_pic { get; set; }
			[ProtoBuf.ProtoMember(22)]
			public byte[] stmessage_gifturl { get; set; }
		}

		/// <summary>
		/// This is the payload of Elem tag 52. root_id is a 64-bit long and flag is a 32-bit
		/// unsigned value.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class EIMInfo {
			[ProtoBuf.ProtoMember(1)]
			public long root_id { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public uint flag { get; set; }
		}

		/// <summary>
		/// One element of a message body. Every member is an optional sub-message or buffer keyed
		/// by its own tag from 1 to 53. protobuf-net leaves a member null when its tag is absent,
		/// so readers must test each member for null; there is no type field to branch on. Renaming
		/// a property is harmless, but changing a tag number breaks decoding against the peer.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class Elem {
			[ProtoBuf.ProtoMember(1)]
			public Text text { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public Face face { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public OnlineImage online_image { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public NotOnlineImage not_online_image { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public TransElem trans_elem_info { get; set; }
			[ProtoBuf.ProtoMember(6)]
			public MarketFace market_face { get; set; }
			[ProtoBuf.ProtoMember(7)]
			public ElemFlags elem_flags { get; set; }
			[ProtoBuf.ProtoMember(8)]
			public CustomFace custom_face { get; set; }
			[ProtoBuf.ProtoMember(9)]
			public ElemFlags2 elem_flags2 { get; set; }
			[ProtoBuf.ProtoMember(10)]
			public FunFace fun_face { get; set; }
			[ProtoBuf.ProtoMember(11)]
			public SecretFileMsg secret_file { get; set; }
			[ProtoBuf.ProtoMember(12)]
			public RichMsg rich_msg { get; set; }
			[ProtoBuf.ProtoMember(13)]
			public GroupFile group_file { get; set; }
			[ProtoBuf.ProtoMember(14)]
			public PubGroup pub_group { get; set; }
			[ProtoBuf.ProtoMember(15)]
			public MarketTrans market_trans { get; set; }
			[ProtoBuf.ProtoMember(16)]
			public ExtraInfo extra_info { get; set; }
			[ProtoBuf.ProtoMember(17)]
			public ShakeWindow shake_window { get; set; }
			[ProtoBuf.ProtoMember(18)]
			public PubAccount pub_account { get; set; }
			[ProtoBuf.ProtoMember(19)]
			public VideoFile video_file { get; set; }
			[ProtoBuf.ProtoMember(20)]
			public TipsInfo tips_info { get; set; }
			[ProtoBuf.ProtoMember(21)]
			public AnonymousGroupMsg anon_group_msg { get; set; }
			[ProtoBuf.ProtoMember(22)]
			public QQLiveOld qq_live_old { get; set; }
			[ProtoBuf.ProtoMember(23)]
			public LifeOnlineAccount life_online { get; set; }
			[ProtoBuf.ProtoMember(24)]
			public QQWalletMsg qqwallet_msg { get; set; }
			[ProtoBuf.ProtoMember(25)]
			public CrmElem crm_elem { get; set; }
			[ProtoBuf.ProtoMember(26)]
			public ConferenceTipsInfo conference_tips_info { get; set; }
			[ProtoBuf.ProtoMember(27)]
			public RedBagInfo redbag_info { get; set; }
			[ProtoBuf.ProtoMember(28)]
			public LowVersionTips low_version_tips { get; set; }
			/// <summary>
			/// bankcode_ctrl_info is the only member of Elem kept as a raw byte[]; every other tag
			/// maps to a typed contract.
			/// </summary>
			[ProtoBuf.ProtoMember(29)]
			public byte[] bankcode_ctrl_info { get; set; }
			[ProtoBuf.ProtoMember(30)]
			public NearByMessageType near_by_msg { get; set; }
			[ProtoBuf.ProtoMember(31)]
			public CustomElem custom_elem { get; set; }
			[ProtoBuf.ProtoMember(32)]
			public LocationInfo location_info { get; set; }
			[ProtoBuf.ProtoMember(33)]
			public PubAccInfo pub_acc_info { get; set; }
			[ProtoBuf.ProtoMember(34)]
			public SmallEmoji small_emoji { get; set; }
			[ProtoBuf.ProtoMember(35)]
			public FSJMessageElem fsj_msg_elem { get; set; }
			[ProtoBuf.ProtoMember(36)]
			public ArkAppElem ark_app { get; set; }
			[ProtoBuf.ProtoMember(37)]
			public GeneralFlags general_flags { get; set; }
			/// <summary>
			/// hc_flash_pic reuses CustomFace under tag 38. Decoding it yields the same shape as
			/// custom_face, and the two can be told apart only by which tag was present.
			/// </summary>
			[ProtoBuf.ProtoMember(38)]
			public CustomFace hc_flash_pic { get; set; }
			[ProtoBuf.ProtoMember(39)]
			public DeliverGiftMsg deliver_gift_msg { get; set; }
			[ProtoBuf.ProtoMember(40)]
			public BitAppMsg bitapp_msg { get; set; }
			[ProtoBuf.ProtoMember(41)]
			public OpenQQData open_qq_data { get; set; }
			[ProtoBuf.ProtoMember(42)]
			public ApolloActMsg apollo_msg { get; set; }
			[ProtoBuf.ProtoMember(43)]
			public GroupPubAccountInfo group_pub_acc_info { get; set; }
			[ProtoBuf.ProtoMember(44)]
			public BlessingMessage bless_msg { get; set; }
			/// <summary>
			/// src_msg nests its own List&lt;Elem&gt; through SourceMsg.elems, so an element can
			/// contain further elements to whatever depth the bytes describe.
			/// </summary>
			[ProtoBuf.ProtoMember(45)]
			public SourceMsg src_msg { get; set; }
			[ProtoBuf.ProtoMember(46)]
			public LolaMsg lola_msg { get; set; }
			[ProtoBuf.ProtoMember(47)]
			public GroupBusinessMsg group_business_msg { get; set; }
			[ProtoBuf.ProtoMember(48)]
			public WorkflowNotifyMsg msg_workflow_notify { get; set; }
			[ProtoBuf.ProtoMember(49)]
			public PatsElem pat_elem { get; set; }
			[ProtoBuf.ProtoMember(50)]
			public GroupPostElem group_post_elem { get; set; }
			[ProtoBuf.ProtoMember(51)]
			public LightAppElem light_app { get; set; }
			[ProtoBuf.ProtoMember(52)]
			public EIMInfo eim_info { get; set; }
			[ProtoBuf.ProtoMember(53)]
			public CommonElem common_elem { get; set; }

		}

		/// <summary>
		/// This is the payload of Elem tag 7. Both members are raw buffers and are not decoded
		/// here.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class ElemFlags {
			[ProtoBuf.ProtoMember(1)]
			public byte[] flags1 { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public byte[] business_data { get; set; }
		}
		/// <summary>
		/// Elem tag 9 and SecretFileMsg tag 13 both use this contract. msg_id is a 64-bit long; the
		/// rest of the scalars are 32-bit unsigned.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class ElemFlags2 {
			[ProtoBuf.ProtoMember(1)]
			public uint color_text_id { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public long msg_id { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public uint whisper_session_id { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public uint ptt_change_bit { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public uint vip_status { get; set; }
			[ProtoBuf.ProtoMember(6)]
			public uint compatible_id { get; set; }
			/// <summary>
			/// rpt_insts has no initializer, so it stays null until protobuf-net reads at least one
			/// tag-7 entry. Check it for null before iterating.
			/// </summary>
			[ProtoBuf.ProtoMember(7)]
			public List<Inst> rpt_insts { get; set; }
			[ProtoBuf.ProtoMember(8)]
			public uint msg_rpt_cnt { get; set; }
			[ProtoBuf.ProtoMember(9)]
			public Inst src_inst { get; set; }
			[ProtoBuf.ProtoMember(10)]
			public uint crm_flags { get; set; }
			[ProtoBuf.ProtoMember(11)]
			public uint longtitude { get; set; }
			[ProtoBuf.ProtoMember(12)]
			public uint latitude { get; set; }
			[ProtoBuf.ProtoMember(13)]
			public uint custom_font { get; set; }
			[ProtoBuf.ProtoMember(14)]
			public PcSupportDef pc_support_def { get; set; }

			/// <summary>
			/// This is a pair of unsigned ids. It is used both as each entry of rpt_insts and as
			/// the single src_inst.
			/// </summary>
			[ProtoBuf.ProtoContract()]
			internal class Inst {
				[ProtoBuf.ProtoMember(1)]
				public uint app_id { get; set; }
				[ProtoBuf.ProtoMember(2)]
				public uint inst_id { get; set; }
			}
		}

		/// <summary>
		/// This is the payload of Elem tag 16. uin is a 64-bit long while level, flags and the
		/// other counters are uint. nick, group_card, sender_title and apns_tips stay as raw bytes.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class ExtraInfo {
			[ProtoBuf.ProtoMember(1)]
			public byte[] nick { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public byte[] group_card { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public uint level { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public uint flags { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public uint group_mask { get; set; }
			[ProtoBuf.ProtoMember(6)]
			public uint msg_tail_id { get; set; }
			[ProtoBuf.ProtoMember(7)]
			public byte[] sender_title { get; set; }
			[ProtoBuf.ProtoMember(8)]
			public byte[] apns_tips { get; set; }
			[ProtoBuf.ProtoMember(9)]
			public long uin { get; set; }
			[ProtoBuf.ProtoMember(10)]
			public uint msg_state_flag { get; set; }
			[ProtoBuf.ProtoMember(11)]
			public uint apns_sound_type { get; set; }
			[ProtoBuf.ProtoMember(12)]
			public uint new_group_flag { get; set; }
		}

		/// <summary>
		/// This is the payload of Elem tag 35, carrying a single unsigned value.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class FSJMessageElem {
			[ProtoBuf.ProtoMember(1)]
			public uint msg_type { get; set; }
		}
		/// <summary>
		/// This is the payload of Elem tag 2. Tags jump from 2 to 11, and protobuf-net skips
		/// unmapped tags when reading, so any data sent under tags 3 to 10 is dropped rather than
		/// kept.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class Face {
			[ProtoBuf.ProtoMember(1)]
			public uint index { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public byte[] old { get; set; }
			[ProtoBuf.ProtoMember(11)]
			public byte[] buf { get; set; }
		}
		/// <summary>
		/// This is the payload of Elem tag 10. Its two members are separate nested messages, and
		/// either or both may be null after decoding.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class FunFace {
			[ProtoBuf.ProtoMember(1)]
			public Turntable msg_turntable { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public Bomb msg_bomb { get; set; }

			[ProtoBuf.ProtoContract()]
			internal class Bomb {
				/// <summary>
				/// burst is a bool sent as a 0 or 1 varint; false is the default and is omitted
				/// when writing.
				/// </summary>
				[ProtoBuf.ProtoMember(1)]
				public bool burst { get; set; }
			}

			[ProtoBuf.ProtoContract()]
			internal class Turntable {
				/// <summary>
				/// rpt_uin_list has no IsPacked option, so protobuf-net writes one tag-1 entry per
				/// uin. With no entries on the wire, the list is left null.
				/// </summary>
				[ProtoBuf.ProtoMember(1)]
				public List<long> rpt_uin_list { get; set; }
				[ProtoBuf.ProtoMember(2)]
				public long hit_uin { get; set; }
				[ProtoBuf.ProtoMember(3)]
				public string hit_uin_nick { get; set; }
			}
		}

		/// <summary>
		/// This is the payload of Elem tag 37. uin, group_rank_seq and pendant_id are 64-bit longs,
		/// and rp_id, long_text_resid, rp_index and babyq_guide_msg_cookie stay as raw bytes.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class GeneralFlags {
			[ProtoBuf.ProtoMember(1)]
			public uint bubble_diy_text_id { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public uint group_flag_new { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public long uin { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public byte[] rp_id { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public uint prp_fold { get; set; }
			[ProtoBuf.ProtoMember(6)]
			public uint long_text_flag { get; set; }
			[ProtoBuf.ProtoMember(7)]
			public byte[] long_text_resid { get; set; }
			[ProtoBuf.ProtoMember(8)]
			public uint group_type { get; set; }
			[ProtoBuf.ProtoMember(9)]
			public uint to_uin_flag { get; set; }
			[ProtoBuf.ProtoMember(10)]
			public uint glamour_level { get; set; }
			[ProtoBuf.ProtoMember(11)]
			public uint member_level { get; set; }
			[ProtoBuf.ProtoMember(12)]
			public long group_rank_seq { get; set; }
			[ProtoBuf.ProtoMember(13)]
			public uint olympic_torch { get; set; }
			[ProtoBuf.ProtoMember(14)]
			public byte[] babyq_guide_msg_cookie { get; set; }
			[ProtoBuf.ProtoMember(15)]
			public uint expert_flag { get; set; }
			[ProtoBuf.ProtoMember(16)]
			public uint bubble_sub_id { get; set; }
			[ProtoBuf.ProtoMember(17)]
			public long pendant_id { get; set; }
			[ProtoBuf.ProtoMember(18)]
			public byte[] rp_index { get; set; }
			[ProtoBuf.ProtoMember(19)]
			public byte[] pb_reserve { get; set; }
		}

		/// <summary>
		/// This is the payload of Elem tag 47. Every display value, including the colour members,
		/// is a raw byte[]; flags is the only numeric member.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class GroupBusinessMsg {
			[ProtoBuf.ProtoMember(1)]
			public uint flags { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public byte[] head_url { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public byte[] head_clk_url { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public byte[] nick { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public byte[] nick_color { get; set; }
			[ProtoBuf.ProtoMember(6)]
			public byte[] rank { get; set; }
			[ProtoBuf.ProtoMember(7)]
			public byte[] rank_color { get; set; }
			[ProtoBuf.ProtoMember(8)]
			public byte[] rank_bgcolor { get; set; }
		}

		/// <summary>
		/// This is the payload of Elem tag 13. file_size and sequence are 64-bit longs, so sizes
		/// above 4 GiB fit here, unlike the uint file_size in Ptt, TmpPtt and VideoFile.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class GroupFile {
			[ProtoBuf.ProtoMember(1)]
			public byte[] filename { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public long file_size { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public byte[] file_id { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public byte[] batch_id { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public byte[] file_key { get; set; }
			[ProtoBuf.ProtoMember(6)]
			public byte[] mark { get; set; }
			[ProtoBuf.ProtoMember(7)]
			public long sequence { get; set; }
			[ProtoBuf.ProtoMember(8)]
			public byte[] batch_item_id { get; set; }
			[ProtoBuf.ProtoMember(9)]
			public uint feed_msg_time { get; set; }
			[ProtoBuf.ProtoMember(10)]
			public byte[] pb_reserve { get; set; }
		}

		/// <summary>
		/// This is the payload of Elem tag 50: an unsigned type next to a raw buffer that is not
		/// decoded here.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class GroupPostElem {
			[ProtoBuf.ProtoMember(1)]
			public uint trans_type { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public byte[] trans_msg { get; set; }
		}
		/// <summary>
		/// This is the payload of Elem tag 43, carrying one 64-bit value.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class GroupPubAccountInfo {
			[ProtoBuf.ProtoMember(1)]
			public long pub_account { get; set; }
		}

		/// <summary>
		/// This is the payload of Elem tag 23. unique_id and bitmap are 64-bit longs; gdt_imp_data,
		/// gdt_cli_data and view_id are raw buffers.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class LifeOnlineAccount {
			[ProtoBuf.ProtoMember(1)]
			public long unique_id { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public uint op { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public uint show_time { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public uint report { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public uint ack { get; set; }
			[ProtoBuf.ProtoMember(6)]
			public long bitmap { get; set; }
			[ProtoBuf.ProtoMember(7)]
			public byte[] gdt_imp_data { get; set; }
			[ProtoBuf.ProtoMember(8)]
			public byte[] gdt_cli_data { get; set; }
			[ProtoBuf.ProtoMember(9)]
			public byte[] view_id { get; set; }
		}
		/// <summary>
		/// This is the payload of Elem tag 51. data is kept exactly as received; nothing here
		/// inflates or decodes it, unlike RichMsg.template.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class LightAppElem {
			[ProtoBuf.ProtoMember(1)]
			public byte[] data { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public byte[] msg_resid { get; set; }
		}

		/// <summary>
		/// This is the payload of Elem tag 32. longitude and latitude are doubles, which
		/// protobuf-net writes as fixed 8-byte fields. The uint longtitude and latitude in
		/// ElemFlags2 are sent as varints instead.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class LocationInfo {
			[ProtoBuf.ProtoMember(1)]
			public double longitude { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public double latitude { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public byte[] desc { get; set; }
		}
		/// <summary>
		/// This is the payload of Elem tag 46. All four members are raw bytes, including
		/// long_msg_url, which PubAccInfo declares as a string.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class LolaMsg {
			[ProtoBuf.ProtoMember(1)]
			public byte[] msg_resid { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public byte[] encode_content { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public byte[] long_msg_url { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public byte[] download_key { get; set; }
		}
		/// <summary>
		/// This is the payload of Elem tag 28. session_uin and sender_uin are 64-bit longs, and
		/// text is a UTF-8 string.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class LowVersionTips {
			[ProtoBuf.ProtoMember(1)]
			public uint business_id { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public uint session_type { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public long session_uin { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public long sender_uin { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public String text { get; set; }
		}
		/// <summary>
		/// This is the payload of Elem tag 6. face_name, face_id, key, param and mobileparam are
		/// raw bytes; the rest are unsigned values dropped when 0.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class MarketFace {
			[ProtoBuf.ProtoMember(1)]
			public byte[] face_name { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public uint item_type { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public uint face_info { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public byte[] face_id { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public uint tab_id { get; set; }
			[ProtoBuf.ProtoMember(6)]
			public uint sub_type { get; set; }
			[ProtoBuf.ProtoMember(7)]
			public byte[] key { get; set; }
			[ProtoBuf.ProtoMember(8)]
			public byte[] param { get; set; }
			[ProtoBuf.ProtoMember(9)]
			public uint media_type { get; set; }
			[ProtoBuf.ProtoMember(10)]
			public uint image_width { get; set; }
			[ProtoBuf.ProtoMember(11)]
			public uint image_height { get; set; }
			[ProtoBuf.ProtoMember(12)]
			public byte[] mobileparam { get; set; }
			[ProtoBuf.ProtoMember(13)]
			public byte[] pb_reserve { get; set; }
		}

		/// <summary>
		/// This is the payload of Elem tag 15. flag is a signed int. _msg_resid keeps its leading
		/// underscore as its C# name, and only tag 3 matters on the wire.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class MarketTrans {
			[ProtoBuf.ProtoMember(1)]
			public int flag { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public byte[] xml { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public byte[] _msg_resid { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public uint ability { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public uint min_ability { get; set; }
		}

		/// <summary>
		/// This is the root contract. rich_text carries the structured content, while msg_content
		/// and msg_encrypt_content are opaque buffers that no type here decodes.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class MsgBody {
			[ProtoBuf.ProtoMember(1)]
			public RichText rich_text { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public byte[] msg_content { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public byte[] msg_encrypt_content { get; set; }
		}

		/// <summary>
		/// This pairs a NotOnlineFile with an unsigned msg_time. No other contract in im_msg_body
		/// refers to this type.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class MsgBody_subtype4 {
			[ProtoBuf.ProtoMember(1)]
			public NotOnlineFile msg_not_online_file { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public uint msg_time { get; set; }
		}
		/// <summary>
		/// This is the payload of Elem tag 30, with two unsigned values.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class NearByMessageType {
			[ProtoBuf.ProtoMember(1)]
			public uint type { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public uint identify_type { get; set; }
		}
		/// <summary>
		/// RichText tag 3 and MsgBody_subtype4 tag 1 both use this contract. Tags jump from 12 to
		/// 50, so anything the peer sends under tags 13 to 49 is skipped when reading.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class NotOnlineFile {
			[ProtoBuf.ProtoMember(1)]
			public uint file_type { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public byte[] sig { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public byte[] file_uuid { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public byte[] file_md5 { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public byte[] file_name { get; set; }
			[ProtoBuf.ProtoMember(6)]
			public long file_size { get; set; }
			[ProtoBuf.ProtoMember(7)]
			public byte[] note { get; set; }
			[ProtoBuf.ProtoMember(8)]
			public uint reserved { get; set; }
			[ProtoBuf.ProtoMember(9)]
			public uint subcmd { get; set; }
			[ProtoBuf.ProtoMember(10)]
			public uint micro_cloud { get; set; }
			/// <summary>
			/// Each byte[] in rpt_bytes_file_urls is one tag-11 occurrence on the wire. The list is
			/// null when no such entry is present.
			/// </summary>
			[ProtoBuf.ProtoMember(11)]
			public List<byte[]> rpt_bytes_file_urls { get; set; }
			[ProtoBuf.ProtoMember(12)]
			public uint download_flag { get; set; }
			[ProtoBuf.ProtoMember(50)]
			public uint danger_evel { get; set; }
			[ProtoBuf.ProtoMember(51)]
			public uint life_time { get; set; }
			[ProtoBuf.ProtoMember(52)]
			public uint upload_time { get; set; }
			[ProtoBuf.ProtoMember(53)]
			public uint abs_file_type { get; set; }
			[ProtoBuf.ProtoMember(54)]
			public uint client_type { get; set; }
			[ProtoBuf.ProtoMember(55)]
			public uint expire_time { get; set; }
			[ProtoBuf.ProtoMember(56)]
			public byte[] pb_reserve { get; set; }
			/// <summary>
			/// fileidcrc_media is decoded as a UTF-8 string, whereas file_name and note stay as raw
			/// bytes.
			/// </summary>
			[ProtoBuf.ProtoMember(57)]
			public string fileidcrc_media { get; set; }
		}
		/// <summary>
		/// Elem tag 4 and SecretFileMsg tag 12 both use this contract. It mirrors much of
		/// CustomFace but with different tag numbers, so values cannot be copied between the two by
		/// tag.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class NotOnlineImage {
			[ProtoBuf.ProtoMember(1)]
			public byte[] file_path { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public uint file_len { get; set; }
			/// <summary>
			/// download_path carries IsRequired, so protobuf-net does not apply its usual omission
			/// of default values to this member.
			/// </summary>
			[ProtoBuf.ProtoMember(3, IsRequired = true)]
			public byte[] download_path { get; set; }
			/// <summary>
			/// 兼容老版本发送的消息
			/// </summary>
			[ProtoBuf.ProtoMember(4)]
			public byte[] old_ver_send_file { get; set; }
			/// <summary>
			/// 图片类型 new 0|gif 1000|png 1001|jpg 1002|bmp 1005
			/// </summary>
			[ProtoBuf.ProtoMember(5)]
			public uint img_type { get; set; }
			[ProtoBuf.ProtoMember(6)]
			public byte[] previews_image { get; set; }
			[ProtoBuf.ProtoMember(7)]
			public byte[] pic_md5 { get; set; }
			[ProtoBuf.ProtoMember(8)]
			public uint pic_height { get; set; }
			[ProtoBuf.ProtoMember(9)]
			public uint pic_width { get; set; }
			[ProtoBuf.ProtoMember(10)]
			public byte[] res_id { get; set; }
			[ProtoBuf.ProtoMember(11)]
			public byte[] flag { get; set; }
			[ProtoBuf.ProtoMember(12)]
			public String thumb_url { get; set; }
			[ProtoBuf.ProtoMember(13)]
			public uint original { get; set; }
			[ProtoBuf.ProtoMember(14)]
			public String big_url { get; set; }
			[ProtoBuf.ProtoMember(15)]
			public String orig_url { get; set; }
			[ProtoBuf.ProtoMember(16)]
			public uint biz_type { get; set; }
			[ProtoBuf.ProtoMember(17)]
			public uint result { get; set; }
			[ProtoBuf.ProtoMember(18)]
			public uint index { get; set; }
			[ProtoBuf.ProtoMember(19)]
			public byte[] op_face_buf { get; set; }
			/// <summary>
			/// old_pic_md5 is a bool sent as a 0 or 1 varint; false is omitted when writing.
			/// </summary>
			[ProtoBuf.ProtoMember(20)]
			public bool old_pic_md5 { get; set; }
			[ProtoBuf.ProtoMember(21)]
			public uint thumb_width { get; set; }
			[ProtoBuf.ProtoMember(22)]
			public uint thumb_height { get; set; }
			[ProtoBuf.ProtoMember(23)]
			public uint file_id { get; set; }
			[ProtoBuf.ProtoMember(24)]
			public uint show_len { get; set; }
			[ProtoBuf.ProtoMember(25)]
			public uint download_len { get; set; }
			/// <summary>
			/// 大图
			/// </summary>
			[ProtoBuf.ProtoMember(26)]
			public String str_400_url { get; set; }
			[ProtoBuf.ProtoMember(27)]
			public uint uint32_400_width { get; set; }
			[ProtoBuf.ProtoMember(28)]
			public uint uint32_400_height { get; set; }
			[ProtoBuf.ProtoMember(29)]
			public byte[] pb_reserve { get; set; }
		}

		/// <summary>
		/// This is the payload of Elem tag 3. It holds three raw buffers, and none is decoded here.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class OnlineImage {
			[ProtoBuf.ProtoMember(1)]
			public byte[] guid { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public byte[] file_path { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public byte[] old_ver_send_file { get; set; }
		}
		/// <summary>
		/// This is the payload of Elem tag 41, a single raw buffer.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class OpenQQData {
			[ProtoBuf.ProtoMember(1)]
			public byte[] car_qq_data { get; set; }
		}
		/// <summary>
		/// This is the payload of Elem tag 49: two unsigned values, each dropped from the output
		/// when 0.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class PatsElem {
			[ProtoBuf.ProtoMember(1)]
			public uint pat_type { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public uint pat_count { get; set; }
		}

		/// <summary>
		/// This is the payload of ElemFlags2 tag 14. It holds two begin/end pairs plus two repeated
		/// uint lists; each list is null when absent and, without IsPacked, is written one entry
		/// per value.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class PcSupportDef {
			[ProtoBuf.ProtoMember(1)]
			public uint pc_ptl_begin { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public uint pc_ptl_end { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public uint mac_ptl_begin { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public uint mac_ptl_end { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public List<uint> rpt_ptls_support { get; set; }
			[ProtoBuf.ProtoMember(6)]
			public List<uint> rpt_ptls_not_support { get; set; }
		}
		/// <summary>
		/// This is the payload of RichText tag 4. Tags 21 to 28 are not mapped, so they are skipped
		/// on read. valid is a bool and file_size is a 32-bit uint.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class Ptt {
			[ProtoBuf.ProtoMember(1)]
			public uint file_type { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public long src_uin { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public byte[] file_uuid { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public byte[] file_md5 { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public byte[] file_name { get; set; }
			[ProtoBuf.ProtoMember(6)]
			public uint file_size { get; set; }
			[ProtoBuf.ProtoMember(7)]
			public byte[] reserve { get; set; }
			[ProtoBuf.ProtoMember(8)]
			public uint file_id { get; set; }
			[ProtoBuf.ProtoMember(9)]
			public uint server_ip { get; set; }
			[ProtoBuf.ProtoMember(10)]
			public uint server_port { get; set; }
			[ProtoBuf.ProtoMember(11)]
			public bool valid { get; set; }
			[ProtoBuf.ProtoMember(12)]
			public byte[] signature { get; set; }
			[ProtoBuf.ProtoMember(13)]
			public byte[] shortcut { get; set; }
			[ProtoBuf.ProtoMember(14)]
			public byte[] file_key { get; set; }
			[ProtoBuf.ProtoMember(15)]
			public uint magic_ptt_index { get; set; }
			[ProtoBuf.ProtoMember(16)]
			public uint voice_switch { get; set; }
			[ProtoBuf.ProtoMember(17)]
			public byte[] ptt_url { get; set; }
			[ProtoBuf.ProtoMember(18)]
			public byte[] group_file_key { get; set; }
			[ProtoBuf.ProtoMember(19)]
			public uint time { get; set; }
			[ProtoBuf.ProtoMember(20)]
			public byte[] down_para { get; set; }
			[ProtoBuf.ProtoMember(29)]
			public uint format { get; set; }
			[ProtoBuf.ProtoMember(30)]
			public byte[] pb_reserve { get; set; }
			/// <summary>
			/// rpt_ptt_urls holds one byte[] per tag-31 occurrence and is null when none arrive.
			/// </summary>
			[ProtoBuf.ProtoMember(31)]
			public List<byte[]> rpt_ptt_urls { get; set; }
			[ProtoBuf.ProtoMember(32)]
			public uint download_flag { get; set; }
		}
		/// <summary>
		/// This is the payload of Elem tag 33. msg_template_id and long_msg_url are UTF-8 strings,
		/// while download_key stays raw.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class PubAccInfo {
			[ProtoBuf.ProtoMember(1)]
			public uint is_inter_num { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public string msg_template_id { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public string long_msg_url { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public byte[] download_key { get; set; }
		}

		/// <summary>
		/// This is the payload of Elem tag 18: an opaque buffer plus a 64-bit account number.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class PubAccount {
			[ProtoBuf.ProtoMember(1)]
			public byte[] buf { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public long pub_account_uin { get; set; }
		}
		/// <summary>
		/// This is the payload of Elem tag 14. nickname stays raw and the three counters are
		/// unsigned.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class PubGroup {
			[ProtoBuf.ProtoMember(1)]
			public byte[] nickname { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public uint gender { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public uint age { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public uint distance { get; set; }
		}

		/// <summary>
		/// This is the payload of Elem tag 22. show_text, param and introduce are raw bytes.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class QQLiveOld {
			[ProtoBuf.ProtoMember(1)]
			public uint sub_cmd { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public byte[] show_text { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public byte[] param { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public byte[] introduce { get; set; }
		}

		/// <summary>
		/// This type is reached through Elem tag 24 and then QQWalletMsg.aio_body. sender and
		/// receiver share the QQWalletAioElem shape. Several members are signed ints, and grap_uin
		/// is a repeated 64-bit list that is null when empty on the wire.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class QQWalletAioBody {
			[ProtoBuf.ProtoMember(1)]
			public long senduin { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public QQWalletAioElem sender { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public QQWalletAioElem receiver { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public int channelid { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public int templateid { get; set; }
			[ProtoBuf.ProtoMember(6)]
			public uint resend { get; set; }
			[ProtoBuf.ProtoMember(7)]
			public uint msg_priority { get; set; }
			[ProtoBuf.ProtoMember(8)]
			public int redtype { get; set; }
			[ProtoBuf.ProtoMember(9)]
			public byte[] billno { get; set; }
			[ProtoBuf.ProtoMember(10)]
			public byte[] authkey { get; set; }
			[ProtoBuf.ProtoMember(11)]
			public int sessiontype { get; set; }
			[ProtoBuf.ProtoMember(12)]
			public int msgtype { get; set; }
			[ProtoBuf.ProtoMember(13)]
			public int envelopeid { get; set; }
			[ProtoBuf.ProtoMember(14)]
			public byte[] name { get; set; }
			[ProtoBuf.ProtoMember(15)]
			public int conftype { get; set; }
			[ProtoBuf.ProtoMember(16)]
			public int msg_from { get; set; }
			[ProtoBuf.ProtoMember(17)]
			public Pc_body pc_body { get; set; }
			[ProtoBuf.ProtoMember(18)]
			public byte[] index { get; set; }
			[ProtoBuf.ProtoMember(19)]
			public uint redchannel { get; set; }
			[ProtoBuf.ProtoMember(20)]
			public List<long> grap_uin { get; set; }
			[ProtoBuf.ProtoMember(21)]
			public byte[] pb_reserve { get; set; }
		}

		/// <summary>
		/// Both QQWalletAioBody.sender and QQWalletAioBody.receiver use this shape. Colours and ids
		/// are unsigned values, and every text, link and image member is a raw byte[].
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class QQWalletAioElem {
			[ProtoBuf.ProtoMember(1)]
			public uint background { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public uint icon { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public byte[] title { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public byte[] subtitle { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public byte[] content { get; set; }
			[ProtoBuf.ProtoMember(6)]
			public byte[] linkurl { get; set; }
			[ProtoBuf.ProtoMember(7)]
			public byte[] blackstripe { get; set; }
			[ProtoBuf.ProtoMember(8)]
			public byte[] notice { get; set; }
			[ProtoBuf.ProtoMember(9)]
			public uint title_color { get; set; }
			[ProtoBuf.ProtoMember(10)]
			public uint subtitle_color { get; set; }
			[ProtoBuf.ProtoMember(11)]
			public byte[] actions_priority { get; set; }
			[ProtoBuf.ProtoMember(12)]
			public byte[] jump_url { get; set; }
			[ProtoBuf.ProtoMember(13)]
			public byte[] native_ios { get; set; }
			[ProtoBuf.ProtoMember(14)]
			public byte[] native_android { get; set; }
			[ProtoBuf.ProtoMember(15)]
			public byte[] iconurl { get; set; }
			[ProtoBuf.ProtoMember(16)]
			public uint content_color { get; set; }
			[ProtoBuf.ProtoMember(17)]
			public uint content_bgcolor { get; set; }
			[ProtoBuf.ProtoMember(18)]
			public byte[] aio_image_left { get; set; }
			[ProtoBuf.ProtoMember(19)]
			public byte[] aio_image_right { get; set; }
			[ProtoBuf.ProtoMember(20)]
			public byte[] cft_image { get; set; }
			[ProtoBuf.ProtoMember(21)]
			public byte[] pb_reserve { get; set; }
		}
		/// <summary>
		/// This is the payload of QQWalletAioBody tag 17: an unsigned index plus two raw buffers.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class Pc_body {
			[ProtoBuf.ProtoMember(1)]
			public uint index { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public byte[] authkey { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public byte[] key2 { get; set; }
		}
		/// <summary>
		/// This is the payload of Elem tag 24. It is a wrapper whose only member is aio_body, so an
		/// absent tag 1 leaves an empty wrapper.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class QQWalletMsg {
			[ProtoBuf.ProtoMember(1)]
			public QQWalletAioBody aio_body { get; set; }
		}
		/// <summary>
		/// This is the payload of Elem tag 27, with a single unsigned value.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class RedBagInfo {

			[ProtoBuf.ProtoMember(1)]
			public uint redbag_type { get; set; }
		}

		/// <summary>
		/// This is the payload of Elem tag 12. template_1 holds the raw bytes as received; the
		/// template property below turns them into text on each read and does not store the result.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class RichMsg {
			[ProtoBuf.ProtoMember(1)]
			public byte[] template_1 { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public uint service_id { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public byte[] msg_resid { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public uint rand { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public uint seq { get; set; }
			[ProtoBuf.ProtoMember(6)]
			public uint flags { get; set; }

			/// <summary>
			/// The getter takes the leading byte of template_1 as a selector. A value of 1 means
			/// the rest is zlib-compressed, 0 means the rest is plain, and any other value means
			/// the whole buffer is rendered as hex. The two XML cases wrap the decoded UTF-8 text
			/// in [XML] and [/XML]. Nothing is cached, so every call repeats the work.
			/// </summary>
			public string template {
				get {
					// A null or empty buffer returns the empty string before any byte is read, so
					// the read below never runs on an empty buffer.
					if (template_1 == null || template_1.Length == 0)
						return "";

					Robot.Framework.Utils.ByteBuffer bb = new Robot.Framework.Utils.ByteBuffer(template_1);
					byte type = bb.ReadByte();
					// 压缩XML
					if (type == 1) {
						// This branch inflates the remaining bytes with Ionic.Zlib and then
						// decodes them as UTF-8. No exception is caught here, so a decompression
						// failure reaches the caller of template.
						return "[XML]" + System.Text.Encoding.UTF8.GetString(Ionic.Zlib.ZlibStream.UncompressBuffer(bb.ReadRemaining())) + "[/XML]";
					}
					// 正常xml
					else if (type == 0) {
						// This branch decodes the remaining bytes as UTF-8 as they are. For
						// example, template_1 = {0x00, 0x3C, 0x61, 0x3E} yields "[XML]<a>[/XML]".
						return "[XML]" + System.Text.Encoding.UTF8.GetString(bb.ReadRemaining()) + "[/XML]";
					}
					// 非文本
					else {
						// For any other leading byte, the whole of template_1, selector included,
						// is passed to Util.ToHex, and every space is then removed from the
						// result.
						return Robot.Framework.Utils.Util.ToHex(template_1, "", "{0} ").Replace(" ", "");
					}
				}
			}

		}
		/// <summary>
		/// This is the payload of MsgBody tag 1. Its tags start at 2, so a tag 1 from the peer is
		/// skipped when reading.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class RichText {
			/// <summary>
			/// elems is null when the body carries no elements, so callers must check it before
			/// iterating. Each entry is an independent Elem decoded in wire order.
			/// </summary>
			[ProtoBuf.ProtoMember(2)]
			public List<Elem> elems { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public NotOnlineFile not_online_file { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public Ptt ptt { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public TmpPtt tmp_ptt { get; set; }
			[ProtoBuf.ProtoMember(6)]
			public Trans211TmpMsg trans_211_tmp_msg { get; set; }
		}

		/// <summary>
		/// This is the payload of Elem tag 11. It nests a NotOnlineImage (tag 12) and an ElemFlags2
		/// (tag 13); from_uin and to_uin are 64-bit, and fromphonenum is a UTF-8 string.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class SecretFileMsg {
			[ProtoBuf.ProtoMember(1)]
			public byte[] file_key { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public long from_uin { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public long to_uin { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public uint status { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public uint ttl { get; set; }
			[ProtoBuf.ProtoMember(6)]
			public uint type { get; set; }
			[ProtoBuf.ProtoMember(7)]
			public uint encrypt_prehead_length { get; set; }
			[ProtoBuf.ProtoMember(8)]
			public uint encrypt_type { get; set; }
			[ProtoBuf.ProtoMember(9)]
			public byte[] encrypt_key { get; set; }
			[ProtoBuf.ProtoMember(10)]
			public uint read_times { get; set; }
			[ProtoBuf.ProtoMember(11)]
			public uint left_time { get; set; }
			[ProtoBuf.ProtoMember(12)]
			public NotOnlineImage not_online_image { get; set; }
			[ProtoBuf.ProtoMember(13)]
			public ElemFlags2 elem_flags2 { get; set; }
			[ProtoBuf.ProtoMember(14)]
			public uint opertype { get; set; }
			[ProtoBuf.ProtoMember(15)]
			public string fromphonenum { get; set; }
		}

		/// <summary>
		/// This is the payload of Elem tag 17. uin is a 64-bit long and the other two members are
		/// unsigned.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class ShakeWindow {
			[ProtoBuf.ProtoMember(1)]
			public uint type { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public uint reserve { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public long uin { get; set; }
		}
		/// <summary>
		/// This is the payload of Elem tag 34, with two unsigned values.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class SmallEmoji {
			/// <summary>
			/// 小黄脸表情的相关参数
			/// </summary>
			[ProtoBuf.ProtoMember(1)]
			public uint packIdSum { get; set; }
			/// <summary>
			/// imageType is dropped from the output when 0, like the other plain uint members.
			/// </summary>
			[ProtoBuf.ProtoMember(2)]
			public uint imageType { get; set; }
		}
		/// <summary>
		/// 捞关联转发
		/// 保存了一个群发消息中的原消息内容
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class SourceMsg {
			/// <summary>
			/// This is the payload of Elem tag 45. uint32_orig_seqs is a repeated unsigned list,
			/// and it is null when absent.
			/// </summary>
			[ProtoBuf.ProtoMember(1)]
			public List<uint> uint32_orig_seqs { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public long sender_uin { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public uint time { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public uint flag { get; set; }
			/// <summary>
			/// Each entry of elems is a full Elem, so it can itself carry a src_msg and nest
			/// further.
			/// </summary>
			[ProtoBuf.ProtoMember(5)]
			public List<Elem> elems { get; set; }
			[ProtoBuf.ProtoMember(6)]
			public uint type { get; set; }
			/// <summary>
			/// richMsg is raw bytes, not a RichMsg instance, so RichMsg.template is not applied to
			/// it.
			/// </summary>
			[ProtoBuf.ProtoMember(7)]
			public byte[] richMsg { get; set; }
			[ProtoBuf.ProtoMember(8)]
			public byte[] pb_reserve { get; set; }
			[ProtoBuf.ProtoMember(9)]
			public byte[] src_msg { get; set; }
			[ProtoBuf.ProtoMember(10)]
			public long to_uin { get; set; }
			[ProtoBuf.ProtoMember(11)]
			public byte[] troop_name { get; set; }
		}

		/// <summary>
		/// Elem中的文本类型
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class Text {
			/// <summary>
			/// 文字字符
			/// </summary>
			[ProtoBuf.ProtoMember(1)]
			public byte[] str { get; set; }
			/// <summary>
			/// 链接
			/// </summary>
			[ProtoBuf.ProtoMember(2)]
			public string link { get; set; }

			/// <summary>
			/// 自定义标题
			/// </summary>
			[ProtoBuf.ProtoMember(3)]
			public byte[] attr_6_buf { get; set; }
			/// <summary>
			/// @某人
			/// </summary>
			[ProtoBuf.ProtoMember(4)]
			public byte[] attr_7_buf { get; set; }
			/// <summary>
			/// Tags 5 to 10 are not mapped in Text, so they are skipped when reading; buf and
			/// pb_reserve stay raw.
			/// </summary>
			[ProtoBuf.ProtoMember(11)]
			public byte[] buf { get; set; }
			[ProtoBuf.ProtoMember(12)]
			public byte[] pb_reserve { get; set; }
			/// <summary>
			/// The getter builds the display text. It decodes str as UTF-8 and, when attr_6_buf is
			/// long enough, appends one number read from it in parentheses. The property is
			/// computed on every read and changes no state.
			/// </summary>
			public string msg {
				get {
					string t = "";
					// A null str gives empty text rather than an exception.
					if (str == null)
						t = "";
					else
						t = Encoding.UTF8.GetString(str);

					// The 13-byte minimum equals exactly what the reads below consume: 2+2+2+1
					// bytes skipped, a 4-byte value, then 2 more bytes. Shorter buffers add
					// nothing to the text.
					if (attr_6_buf != null && attr_6_buf.Length >= 6 + 7) {
						Robot.Framework.Utils.ByteBuffer bb = new Robot.Framework.Utils.ByteBuffer(attr_6_buf);
						// These three 16-bit reads and the following byte read move past the first
						// 7 bytes, and their values are discarded.
						bb.ReadUInt16();
						bb.ReadUInt16();
						bb.ReadUInt16();
						bb.ReadByte();
						// The value at offset 7 is appended in parentheses. For example, if str is
						// "hi" and that value reads as 12345, msg returns "hi(12345)".
						t += string.Format("({0})", bb.ReadUInt32().ToString());
						// The trailing 16-bit read consumes bytes 11 and 12, and its value is not
						// used.
						bb.ReadUInt16();
					}
					return t;
				}
			}
		}
		/// <summary>
		/// This is the payload of Elem tag 20, a single UTF-8 string.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class TipsInfo {
			[ProtoBuf.ProtoMember(1)]
			public string text { get; set; }
		}
		/// <summary>
		/// This is the payload of RichText tag 5. Tags 11 to 29 are not mapped. ptt_times and
		/// msg_id are 64-bit longs.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class TmpPtt {
			[ProtoBuf.ProtoMember(1)]
			public uint file_type { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public byte[] file_uuid { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public byte[] file_md5 { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public byte[] file_name { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public uint file_size { get; set; }
			[ProtoBuf.ProtoMember(6)]
			public long ptt_times { get; set; }
			[ProtoBuf.ProtoMember(7)]
			public uint user_type { get; set; }
			[ProtoBuf.ProtoMember(8)]
			public uint ptttrans_flag { get; set; }
			[ProtoBuf.ProtoMember(9)]
			public uint busi_type { get; set; }
			[ProtoBuf.ProtoMember(10)]
			public long msg_id { get; set; }
			[ProtoBuf.ProtoMember(30)]
			public byte[] pb_reserve { get; set; }
			[ProtoBuf.ProtoMember(31)]
			public byte[] ptt_encode_data { get; set; }

		}
		/// <summary>
		/// This is the payload of RichText tag 6. msg_body stays as raw bytes and is not decoded
		/// into a MsgBody here.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class Trans211TmpMsg {
			[ProtoBuf.ProtoMember(1)]
			public byte[] msg_body { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public uint c2c_cmd { get; set; }
		}
		/// <summary>
		/// This is the payload of Elem tag 5. elem_value is an opaque buffer next to an unsigned
		/// elem_type, and nothing here interprets it.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class TransElem {
			[ProtoBuf.ProtoMember(1)]
			public uint elem_type { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public byte[] elem_value { get; set; }
		}
		/// <summary>
		/// This is the payload of Elem tag 19. rpt_thumb_file_urls and rpt_video_file_urls are
		/// repeated byte[] lists that are null when absent, and support_progressive is a bool
		/// omitted when false.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class VideoFile {
			[ProtoBuf.ProtoMember(1)]
			public byte[] file_uuid { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public byte[] file_md5 { get; set; }
			[ProtoBuf.ProtoMember(3)]
			public byte[] file_name { get; set; }
			[ProtoBuf.ProtoMember(4)]
			public uint file_format { get; set; }
			[ProtoBuf.ProtoMember(5)]
			public uint file_time { get; set; }
			[ProtoBuf.ProtoMember(6)]
			public uint file_size { get; set; }
			[ProtoBuf.ProtoMember(7)]
			public uint thumb_width { get; set; }
			[ProtoBuf.ProtoMember(8)]
			public uint thumb_height { get; set; }
			[ProtoBuf.ProtoMember(9)]
			public byte[] thumb_file_md5 { get; set; }
			[ProtoBuf.ProtoMember(10)]
			public byte[] source { get; set; }
			[ProtoBuf.ProtoMember(11)]
			public uint thumb_file_size { get; set; }
			[ProtoBuf.ProtoMember(12)]
			public uint busi_type { get; set; }
			[ProtoBuf.ProtoMember(13)]
			public uint from_chat_type { get; set; }
			[ProtoBuf.ProtoMember(14)]
			public uint to_chat_type { get; set; }
			[ProtoBuf.ProtoMember(15)]
			public bool support_progressive { get; set; }
			[ProtoBuf.ProtoMember(16)]
			public uint file_width { get; set; }
			[ProtoBuf.ProtoMember(17)]
			public uint file_height { get; set; }
			[ProtoBuf.ProtoMember(18)]
			public uint sub_busi_type { get; set; }
			[ProtoBuf.ProtoMember(19)]
			public uint video_attr { get; set; }
			[ProtoBuf.ProtoMember(20)]
			public List<byte[]> rpt_thumb_file_urls { get; set; }
			[ProtoBuf.ProtoMember(21)]
			public List<byte[]> rpt_video_file_urls { get; set; }
			[ProtoBuf.ProtoMember(22)]
			public uint thumb_download_flag { get; set; }
			[ProtoBuf.ProtoMember(23)]
			public uint video_download_flag { get; set; }
			[ProtoBuf.ProtoMember(24)]
			public byte[] pb_reserve { get; set; }
		}
		/// <summary>
		/// This is the payload of Elem tag 48. ext_msg stays raw and create_uin is a 64-bit long.
		/// </summary>
		[ProtoBuf.ProtoContract()]
		internal class WorkflowNotifyMsg {
			[ProtoBuf.ProtoMember(1)]
			public byte[] ext_msg { get; set; }
			[ProtoBuf.ProtoMember(2)]
			public long create_uin { get; set; }
		}
		#endregion
	}
	#endregion
}
