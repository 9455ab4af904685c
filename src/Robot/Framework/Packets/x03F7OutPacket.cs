/*
 * Builds a request that recalls a group message identified by ExternalId, SequenceNumber and
 * MessageId, framed as two u32 lengths followed by a fixed seven-byte block and the protobuf
 * request.
 */
using System;
using System.Linq;
using Robot.Framework.Utils;
using ProtoBuf;
namespace Robot.Framework.Packets
{
    /// <summary>
    /// 撤回群消息。Body: u32 7 | u32 len | 08 01 12 03 98 01 00 | protobuf ReceiptRequest {1 Flag 1, 2 Type 0, 3 ExternalId, 4 {1 Sequence, 2 MessageId}, 5 {1 Flag 0, 2 {1 Sequence, 2 Status 0, 3 Value 1, 4 Reserved 0}}}; 19-byte head (04 00 00 | u32 dwClientType | u32 dwPubNo | u32 0 | u32 0).
    /// </summary>
    class x03F7OutPacket : OutPacket
    {
        /// <summary>
        /// Sent as field 3 of the request, which identifies the group holding the message.
        /// </summary>
        public uint ExternalId { get; set; }
        public uint SequenceNumber { get; set; }
        public uint MessageId { get; set; }
        public x03F7OutPacket(QQClient client) : base(client, QQCommand.Command03F7)
        {

        }

        public override byte[] PutBody()
        {
            // A fixed block whose length, 7, is written as the first u32.
            byte[] head = new byte[] {
                0x08, 0x01,
                0x12, 0x03,
                0x98, 0x01,
                0x00
            };

            // SequenceNumber is sent twice, in MessageInfo and again in ExtraInfo.Detail. Type,
            // ExtraInfo.Flag, Status and Reserved stay zero.
            ReceiptRequest request = new ReceiptRequest()
            {
                Flag = 1,
                ExternalId = ExternalId,
                MessageInfo = new RecalledMessage()
                {
                    Sequence = SequenceNumber,
                    MessageId = MessageId
                },
                ExtraInfo = new ExtraInfoWrapper()
                {
                    Detail = new ExtraDetail()
                    {
                        Sequence = SequenceNumber,
                        Value = 1,
                    }
                }
            };

            byte[] message = Util.PBSerialize<ReceiptRequest>(request);
            ByteBuffer sockBuffer = new ByteBuffer();
            sockBuffer.Write((uint)head.Length);
            sockBuffer.Write((uint)message.Length);
            sockBuffer.Write(head);
            sockBuffer.Write(message);
            return sockBuffer.ToArray();
        }
        /// <summary>
        /// The same 19-byte head as the other packets here: three fixed bytes, client type, public
        /// number and two zero u32s.
        /// </summary>
        public override byte[] BuildHead()
        {
            return new ByteBuffer().Write(new byte[] {
                0x04, 0x00, 0x00
            }).Write(QQGlobal.dwClientType).Write(QQGlobal.dwPubNo).Write((uint)0).Write((uint)0).ToArray();
        }
        [ProtoContract]
        internal class ReceiptRequest
        {
            [ProtoMember(1)]
            public byte Flag { get; set; }
            /// <summary>
            /// IsRequired makes protobuf-net write this field even when its value is 0, which it
            /// would otherwise omit.
            /// </summary>
            [ProtoMember(2, IsRequired = true)]
            public byte Type { get; set; }
            [ProtoMember(3)]
            public uint ExternalId { get; set; }
            [ProtoMember(4)]
            public RecalledMessage MessageInfo { get; set; }
            [ProtoMember(5)]
            public ExtraInfoWrapper ExtraInfo { get; set; }
        }

        [ProtoContract]
        internal class RecalledMessage
        {
            [ProtoMember(1)]
            public uint Sequence { get; set; }
            [ProtoMember(2)]
            public uint MessageId { get; set; }
        }
        [ProtoContract]
        internal class ExtraInfoWrapper
        {
            /// <summary>
            /// Required, so the zero flag is still serialized.
            /// </summary>
            [ProtoMember(1, IsRequired = true)]
            public uint Flag { get; set; }
            [ProtoMember(2)]
            public ExtraDetail Detail { get; set; }
        }
        [ProtoContract]
        internal class ExtraDetail
        {
            [ProtoMember(1)]
            public uint Sequence { get; set; }
            /// <summary>
            /// Status and Reserved are required, so their zeros appear on the wire.
            /// </summary>
            [ProtoMember(2, IsRequired = true)]
            public uint Status { get; set; }
            [ProtoMember(3)]
            public uint Value { get; set; }
            [ProtoMember(4, IsRequired = true)]
            public uint Reserved { get; set; }
        }
    }
}
