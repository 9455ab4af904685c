/*
 * Protobuf-net contracts for message headers. Head is the envelope: head_type and paint_flag, plus
 * optional slots for CSHead, S2CHead, HttpConnHead, LoginSig, DeltaHead, C2CHead, SConnHead and
 * InstCtrl, each null unless present on the wire. HttpConnHead nests RedirectMsg and
 * TransOidbHead. InstCtrl holds two InstInfo lists and one source InstInfo, and msg_comm.MsgHead
 * reuses it. Fields marked IsRequired are written even at zero, while all others are dropped at
 * their defaults.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace im.msg
{
    /// <summary>
    /// Only a scope for the nested contracts, with no members of its own.
    /// </summary>
    internal class im_msg_head
    {
        /// <summary>
        /// Carried at Head tag 8. Here to_uin comes before from_uin, the reverse of
        /// msg_comm.MsgHead, so map fields between the two by name, not by position.
        /// </summary>
        [ProtoContract]
        internal class C2CHead
        {
            [ProtoMember(1)]
            public long to_uin { get; set; }

            [ProtoMember(2)]
            public long from_uin { get; set; }

            [ProtoMember(3)]
            public uint cc_type { get; set; }

            [ProtoMember(4)]
            public uint cc_cmd { get; set; }

            /// <summary>
            /// auth_pic_sig, auth_sig and auth_buf are opaque byte arrays, and nothing in this
            /// class parses them.
            /// </summary>
            [ProtoMember(5)]
            public byte[] auth_pic_sig { get; set; }

            [ProtoMember(6)]
            public byte[] auth_sig { get; set; }

            [ProtoMember(7)]
            public byte[] auth_buf { get; set; }

            [ProtoMember(8)]
            public uint server_time { get; set; }

            [ProtoMember(9)]
            public uint client_time { get; set; }

            [ProtoMember(10)]
            public uint rand { get; set; }

            [ProtoMember(11)]
            public string phone_number { get; set; }
        }
        /// <summary>
        /// Carried at Head tag 2. Tags run 1 to 24 and then jump to 51 and 52. Gaps are legal in
        /// protobuf, and a reader that does not know a tag skips it.
        /// </summary>
        [ProtoContract]
        internal class CSHead
        {
            [ProtoMember(1)]
            public long uin { get; set; }

            [ProtoMember(2)]
            public uint command { get; set; }

            [ProtoMember(3)]
            public uint seq { get; set; }

            [ProtoMember(4)]
            public uint version { get; set; }

            [ProtoMember(5)]
            public uint retry_times { get; set; }

            [ProtoMember(6)]
            public uint client_type { get; set; }

            [ProtoMember(7)]
            public uint pubno { get; set; }

            [ProtoMember(8)]
            public uint localid { get; set; }

            [ProtoMember(9)]
            public uint timezone { get; set; }

            /// <summary>
            /// IP and port fields are plain uints with no byte-order conversion in this class, so
            /// whatever fills them decides the order.
            /// </summary>
            [ProtoMember(10)]
            public uint client_ip { get; set; }

            [ProtoMember(11)]
            public uint client_port { get; set; }

            [ProtoMember(12)]
            public uint conn_ip { get; set; }

            [ProtoMember(13)]
            public uint conn_port { get; set; }

            [ProtoMember(14)]
            public uint interface_ip { get; set; }

            [ProtoMember(15)]
            public uint interface_port { get; set; }

            [ProtoMember(16)]
            public uint actual_ip { get; set; }

            [ProtoMember(17)]
            public uint flag { get; set; }

            [ProtoMember(18)]
            public uint timestamp { get; set; }

            [ProtoMember(19)]
            public uint subcmd { get; set; }

            [ProtoMember(20)]
            public uint result { get; set; }

            [ProtoMember(21)]
            public uint app_id { get; set; }

            [ProtoMember(22)]
            public uint instance_id { get; set; }

            [ProtoMember(23)]
            public long session_id { get; set; }

            [ProtoMember(24)]
            public uint idc_id { get; set; }

            /// <summary>
            /// Tags 51 and 52 sit apart from the 1 to 24 range, and renumbering them would change
            /// the wire format.
            /// </summary>
            [ProtoMember(51)]
            public uint pc_client_ip { get; set; }

            [ProtoMember(52)]
            public uint pc_client_type { get; set; }
        }
        /// <summary>
        /// Carried at Head tag 7. The length and offset fields are 64-bit signed values, and
        /// ack_cookie and cookie are opaque bytes.
        /// </summary>
        [ProtoContract]
        internal class DeltaHead
        {
            [ProtoMember(1)]
            public long total_len { get; set; }

            [ProtoMember(2)]
            public long offset { get; set; }

            [ProtoMember(3)]
            public long ack_offset { get; set; }

            [ProtoMember(4)]
            public byte[] ack_cookie { get; set; }

            [ProtoMember(5)]
            public byte[] cookie { get; set; }

            [ProtoMember(6)]
            public uint result { get; set; }

            [ProtoMember(7)]
            public uint flags { get; set; }
        }
        /// <summary>
        /// Each slot is an independent optional field, so several can be filled at once.
        /// </summary>
        [ProtoContract]
        internal class Head
        {
            /// <summary>
            /// head_type is a plain uint. Nothing here ties it to the slot that is set, so a reader
            /// must test each slot for null.
            /// </summary>
            [ProtoMember(1)]
            public uint head_type { get; set; }

            [ProtoMember(2)]
            public im_msg_head.CSHead msg_cs_head { get; set; }

            [ProtoMember(3)]
            public im_msg_head.S2CHead msg_s2c_head { get; set; }

            [ProtoMember(4)]
            public im_msg_head.HttpConnHead msg_httpconn_head { get; set; }

            [ProtoMember(5)]
            public uint paint_flag { get; set; }

            [ProtoMember(6)]
            public im_msg_head.LoginSig msg_login_sig { get; set; }

            [ProtoMember(7)]
            public im_msg_head.DeltaHead msg_delta_head { get; set; }

            [ProtoMember(8)]
            public im_msg_head.C2CHead msg_c2c_head { get; set; }

            [ProtoMember(9)]
            public im_msg_head.SConnHead msg_sconn_head { get; set; }

            [ProtoMember(10)]
            public im_msg_head.InstCtrl msg_inst_ctrl { get; set; }
        }
        /// <summary>
        /// Carried at Head tag 4. It nests RedirectMsg at tag 22 and TransOidbHead at tag 25, both
        /// null when absent.
        /// </summary>
        [ProtoContract]
        internal class HttpConnHead
        {
            [ProtoMember(1)]
            public long uin { get; set; }

            [ProtoMember(2)]
            public uint command { get; set; }

            [ProtoMember(3)]
            public uint sub_command { get; set; }

            [ProtoMember(4)]
            public uint seq { get; set; }

            [ProtoMember(5)]
            public uint version { get; set; }

            [ProtoMember(6)]
            public uint retry_times { get; set; }

            [ProtoMember(7)]
            public uint client_type { get; set; }

            [ProtoMember(8)]
            public uint pub_no { get; set; }

            [ProtoMember(9)]
            public uint local_id { get; set; }

            [ProtoMember(10)]
            public uint time_zone { get; set; }

            [ProtoMember(11)]
            public uint client_ip { get; set; }

            [ProtoMember(12)]
            public uint client_port { get; set; }

            [ProtoMember(13)]
            public uint qzhttp_ip { get; set; }

            [ProtoMember(14)]
            public uint qzhttp_port { get; set; }

            [ProtoMember(15)]
            public uint spp_ip { get; set; }

            [ProtoMember(16)]
            public uint spp_port { get; set; }

            [ProtoMember(17)]
            public uint flag { get; set; }

            [ProtoMember(18)]
            public byte[] key { get; set; }

            /// <summary>
            /// IsRequired makes protobuf-net write compress_type even when it is 0. origin_size and
            /// the other optional uints vanish at 0.
            /// </summary>
            [ProtoMember(19, IsRequired = true)]
            public uint compress_type { get; set; }

            [ProtoMember(20)]
            public uint origin_size { get; set; }

            [ProtoMember(21)]
            public uint error_code { get; set; }

            [ProtoMember(22)]
            public im_msg_head.RedirectMsg msg_redirect { get; set; }

            [ProtoMember(23)]
            public uint command_id { get; set; }

            /// <summary>
            /// Also IsRequired, so a zero service_cmdid still appears on the wire.
            /// </summary>
            [ProtoMember(24, IsRequired = true)]
            public uint service_cmdid { get; set; }

            [ProtoMember(25)]
            public im_msg_head.TransOidbHead msg_oidbhead { get; set; }
        }
        /// <summary>
        /// Carried at Head tag 10 and at msg_comm.MsgHead tag 21. Neither list has an initializer,
        /// so an absent list stays null after a read.
        /// </summary>
        [ProtoContract]
        internal class InstCtrl
        {
            [ProtoMember(1)]
            public List<im_msg_head.InstInfo> rpt_msg_send_to_inst { get; set; }

            [ProtoMember(2)]
            public List<im_msg_head.InstInfo> rpt_msg_exclude_inst { get; set; }

            [ProtoMember(3)]
            public im_msg_head.InstInfo msg_from_inst { get; set; }
        }
        /// <summary>
        /// Tags run 1 to 3 and then jump to 10, and readers skip any tags this class does not list.
        /// </summary>
        [ProtoContract]
        internal class InstInfo
        {
            [ProtoMember(1)]
            public uint apppid { get; set; }

            [ProtoMember(2)]
            public uint instid { get; set; }

            [ProtoMember(3)]
            public uint platform { get; set; }

            /// <summary>
            /// A signed int encoded as a plain varint, so a negative device_type takes ten bytes on
            /// the wire.
            /// </summary>
            [ProtoMember(10)]
            public int device_type { get; set; }
        }
        /// <summary>
        /// Carried at Head tag 6. type and sig travel together, and nothing here validates either.
        /// </summary>
        [ProtoContract]
        internal class LoginSig
        {
            [ProtoMember(1)]
            public uint type { get; set; }

            [ProtoMember(2)]
            public byte[] sig { get; set; }
        }
        /// <summary>
        /// Carried at HttpConnHead tag 22. redirect_count is only carried by this class, never
        /// incremented.
        /// </summary>
        [ProtoContract]
        internal class RedirectMsg
        {
            [ProtoMember(1)]
            public uint last_redirect_ip { get; set; }

            [ProtoMember(2)]
            public uint last_redirect_port { get; set; }

            [ProtoMember(3)]
            public uint redirect_ip { get; set; }

            [ProtoMember(4)]
            public uint redirect_port { get; set; }

            [ProtoMember(5)]
            public uint redirect_count { get; set; }
        }
        /// <summary>
        /// Carried at Head tag 3. from_uin and to_uin are 64-bit, while msg_id is a 32-bit uint.
        /// </summary>
        [ProtoContract]
        internal class S2CHead
        {
            [ProtoMember(1)]
            public uint sub_msgtype { get; set; }

            [ProtoMember(2)]
            public uint msg_type { get; set; }

            [ProtoMember(3)]
            public long from_uin { get; set; }

            [ProtoMember(4)]
            public uint msg_id { get; set; }

            [ProtoMember(5)]
            public uint relay_ip { get; set; }

            [ProtoMember(6)]
            public uint relay_port { get; set; }

            [ProtoMember(7)]
            public long to_uin { get; set; }
        }
        /// <summary>
        /// Declares no members, so protobuf-net skips every field inside a received SConnHead, and
        /// writing one emits an empty nested message.
        /// </summary>
        [ProtoContract]
        internal class SConnHead
        {

        }
        /// <summary>
        /// Carried at HttpConnHead tag 25. command and service_type are IsRequired, so both are
        /// written even at 0, while result and error_msg are dropped when 0 or null.
        /// </summary>
        [ProtoContract]
        internal class TransOidbHead
        {
            [ProtoMember(1, IsRequired = true)]
            public uint command { get; set; }

            [ProtoMember(2, IsRequired = true)]
            public uint service_type { get; set; }

            [ProtoMember(3)]
            public uint result { get; set; }

            [ProtoMember(4)]
            public string error_msg { get; set; }
        }
    }
}
