/*
 * Protobuf-net contracts for a download exchange. A LongMsgReqBody holds a list of MsgDownReq
 * entries, and each entry names a msg_resid and a msg_type. A LongMsgRspBody holds a list of
 * MsgDownRsp entries, each carrying a result code, a resid and the content bytes. The ProtoMember
 * tags fix the wire layout.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace im.longconn.longmsg
{
    /// <summary>
    /// Only a scope for the nested contracts; it has no members of its own and no ProtoContract
    /// attribute.
    /// </summary>
    internal class LongMsg
    {
        [ProtoContract]
        internal class MsgDownReq
        {
            [ProtoMember(1)]
            public byte[] msg_resid { get; set; }

            [ProtoMember(2)]
            public uint msg_type { get; set; }
        }
        [ProtoContract]
        internal class MsgDownRsp
        {
            [ProtoMember(1)]
            public uint result { get; set; }

            [ProtoMember(2)]
            public byte[] msg_resid { get; set; }

            [ProtoMember(3)]
            public byte[] msg_content { get; set; }
        }
        [ProtoContract]
        internal class LongMsgReqBody
        {
            [ProtoMember(1)]
            public List<MsgDownReq> rpt_msg_down_req { get; set; }
        }
        [ProtoContract]
        internal class LongMsgRspBody
        {
            [ProtoMember(1)]
            public List<MsgDownRsp> rpt_msg_down_rsp { get; set; }
        }
    }
}
