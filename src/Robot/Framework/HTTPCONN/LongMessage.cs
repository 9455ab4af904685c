/*
 * Fetches the text of a long message identified by resid, as command 0x50D through the base
 * class's Post. The request sends resid with a fixed type of 3. ParseBody takes the reply payload,
 * gunzips it when it starts with the gzip magic bytes, and deserializes the result as a nested
 * longmsg. It then walks down that tree to a single string stored in Message. resid must be set
 * before Post.
 */
using ProtoBuf;
using Robot.Framework.Utils;
using System;
using System.Linq;

namespace Robot.Framework.HTTPCONN
{
    class LongMessage : HttpConn
    {
        /// <summary>
        /// Sent as field 1 of the request body; it must be set by the caller before Post.
        /// </summary>
        public string resid { get; set; }
        /// <summary>
        /// Set only by a successful ParseBody; on failure it keeps its earlier value.
        /// </summary>
        public string Message { get; private set; }
        public LongMessage(QQUser User)
            : base(User)
        {
            cmd = 0x50D;
        }

        internal override byte[] BuildBody()
        {
            return Util.PBSerialize(new LongMessageRequest
            {
                Body = new LongMessageRequestBody
                {
                    resid = resid,
                    Type = 3
                }
            });
        }

        internal override bool ParseBody()
        {
            var PB = Util.PBDeserialize<LongMessageResponse>(RespData);
            // Requiring more than 10 bytes also keeps the reads of Data[0] and Data[1] below in
            // range.
            if(PB != null && PB.Body != null && PB.Body.Payload != null && PB.Body.Payload.Count() > 10)
            {
                var Data = PB.Body.Payload;
                // 0x1F 0x8B is the gzip magic; payloads without it are taken as already plain
                // protobuf.
                if(Data[0] == 0x1F && Data[1] == 0x8B)
                    Data = Util.Decompress(Data);
                // Checked again because decompression can change the length or yield null.
                if(Data != null && Data.Length > 10)
                {
                    var LongMsg = Util.PBDeserialize<longmsg>(Data);
                    // Every level from Body down to TextItem must be present; if any is missing
                    // the reply counts as failure.
                    if(LongMsg != null && LongMsg.Body != null && LongMsg.Body.Content != null && LongMsg.Body.Content.Payload != null && LongMsg.Body.Content.Payload.TextBody != null && LongMsg.Body.Content.Payload.TextBody.TextItem != null)
                    {
                        Message = LongMsg.Body.Content.Payload.TextBody.TextItem.Message2;
                        return true;
                    }
                }
            }
            return false;
        }

        [ProtoContract]
        internal class LongMessageRequest
        {
            [ProtoMember(1)]
            public LongMessageRequestBody Body { get; set; }
        }

        [ProtoContract]
        internal class LongMessageRequestBody
        {
            [ProtoMember(1)]
            public string resid { get; set; }
            [ProtoMember(2)]
            public int Type { get; set; }
        }

        [ProtoContract]
        internal class LongMessageResponse
        {
            [ProtoMember(1)]
            public LongMessageResponseBody Body { get; set; }
        }

        [ProtoContract]
        internal class LongMessageResponseBody
        {
            [ProtoMember(1)]
            public int Code { get; set; }
            [ProtoMember(2)]
            public string Text { get; set; }
            [ProtoMember(3)]
            public byte[] Payload { get; set; }
        }


        /// <summary>
        /// Layout of the decoded payload; the text sits at field path 1 → 3 → 1 → 2 → 1 → 1.
        /// </summary>
        [ProtoContract]
        internal class longmsg
        {
            [ProtoMember(1)]
            public LongMessageBody Body { get; set; }
        }

        [ProtoContract]
        internal class LongMessageBody
        {
            [ProtoMember(1)]
            public longmsg_1_1 Header { get; set; }

            [ProtoMember(3)]
            public longmsg_1_3 Content { get; set; }
        }

        [ProtoContract]
        internal class longmsg_1_1
        {
            [ProtoMember(1)]
            public uint Id { get; set; }

            [ProtoMember(3)]
            public uint Count { get; set; }

            [ProtoMember(5)]
            public uint Index { get; set; }

            [ProtoMember(6)]
            public uint Total { get; set; }
            [ProtoMember(7)]
            public long Timestamp { get; set; }
        }

        [ProtoContract]
        internal class longmsg_1_3
        {
            [ProtoMember(1)]
            public longmsg_1_3_1 Payload { get; set; }
        }

        [ProtoContract]
        internal class longmsg_1_3_1
        {
            [ProtoMember(2)]
            public longmsg_1_3_1_2 TextBody { get; set; }
        }

        [ProtoContract]
        internal class longmsg_1_3_1_2
        {
            [ProtoMember(1)]
            public longmsg_1_3_1_2_1 TextItem { get; set; }
        }

        [ProtoContract]
        internal class longmsg_1_3_1_2_1
        {
            [ProtoMember(1)]
            public string Message2 { get; set; }
        }
    }
}
