/*
 * Parses the Command2A reply to a group message in the constructor. After the reply code come
 * ClusterId and a length-prefixed protobuf body, which is decoded into SendGroupMessage. A
 * non-zero reply code returns early, leaving ClusterId 0 and sendGroupMessage null.
 */
using Robot.Framework.Entities;
using Robot.Framework.Utils;

using ProtoBuf;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 响应群消息过程包。
    /// </summary>
    class GroupMessageInPacket : x0002InPacket
    {
        public byte ReplyCode { get; set; }
        public uint ClusterId { get; set; }
        public uint ExternalId { get; set; }
        public SendGroupMessage sendGroupMessage { get; set; }
        /// <summary>
        /// 创建响应群消息过程包。
        /// </summary>
        /// <param name="inPacket">内部数据包。</param>
        public GroupMessageInPacket(x0002InPacket inPacket)
            : base(ClusterCommand.Command2A, inPacket)
        {
            ByteBuffer buf = new ByteBuffer(inPacket.Data);

            buf.ReadByte();
            ReplyCode = buf.ReadByte();
            if (ReplyCode != 0) return;
            ClusterId = buf.ReadUInt32();

            // The two-byte length gives the size of the protobuf body that follows; a value of 12
            // means the next 12 bytes.
            ushort len = buf.ReadUInt16();
            byte[] data = buf.ReadBytes(len);
            sendGroupMessage = Util.PBDeserialize<SendGroupMessage>(data);
        }
    }


    /// <summary>
    /// Protobuf contract for that body, mapping field numbers 1, 2 and 3 to Sequence, retCode and
    /// ExternalId.
    /// </summary>
    [ProtoContract]
    class SendGroupMessage
    {
        [ProtoMember(1)]
        public uint Sequence { get; set; }

        [ProtoMember(2)]
        public int retCode { get; set; }

        [ProtoMember(3)]
        public long ExternalId { get; set; }
    }
}
