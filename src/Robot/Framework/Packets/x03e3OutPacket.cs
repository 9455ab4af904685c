/*
 * Builds a 0x03E3 request about the QQ number stored in QQ. A protobuf head names the bot's own
 * number with fixed options, and a protobuf body carries command 2021, subcommand 1 and the target
 * number. The two are framed by their u32 lengths, head first, and sent behind the same 19-byte
 * head as the other packets here.
 */
using System;
using System.Linq;
using Robot.Framework.Utils;
using ProtoBuf;
namespace Robot.Framework.Packets
{
    class x03e3OutPacket : OutPacket
    {
        /// <summary>
        /// 要查询的QQ
        /// </summary>
        public uint QQ { get; set; }

        public x03e3OutPacket(QQClient client) : base(client, QQCommand.Command03E3)
        {
        }

        public override byte[] PutBody()
        {
            // The head carries the bot's own number (user.QQ), not the queried one, along with the
            // fixed Option 995.
            RequestWrapper head = new RequestWrapper()
            {
                Flag = 1,
                Info = new ClientInfo()
                {
                    QQ = user.QQ,
                    Option = 995,
                    Enabled = 0
                }
            };
            byte[] headBytes = Util.PBSerialize<RequestWrapper>(head);
            // The queried number goes into field 11 of the nested params, next to the fixed values
            // 10001 and 1.
            ServiceRequest body = new ServiceRequest()
            {
                Command = 2021,
                SubCommand = 1,
                Params = new ServiceParams()
                {
                    QQ = this.QQ,
                    Index = 10001,
                    Flags = 1
                },
            };
            byte[] bodyBytes = Util.PBSerialize<ServiceRequest>(body);

            // Framing: u32 head length, u32 body length, then the head bytes and the body bytes.
            ByteBuffer sockBuffer = new ByteBuffer();
            sockBuffer.Write((uint)headBytes.Length);
            sockBuffer.Write((uint)bodyBytes.Length);
            sockBuffer.Write(headBytes);
            sockBuffer.Write(bodyBytes);
            return sockBuffer.ToArray();

        }

        public override byte[] BuildHead()
        {
            return new ByteBuffer().Write(new byte[] {
                0x04, 0x00, 0x00
            }).Write(QQGlobal.dwClientType).Write(QQGlobal.dwPubNo).Write((uint)0).Write((uint)0).ToArray();
        }
        [ProtoContract]
        internal class RequestWrapper
        {
            [ProtoMember(1)]
            public byte Flag { get; set; }
            [ProtoMember(2)]
            public ClientInfo Info { get; set; }
        }
        [ProtoContract]
        internal class ClientInfo
        {
            [ProtoMember(1)]
            public uint QQ { get; set; }
            [ProtoMember(2)]
            public uint Option { get; set; }
            /// <summary>
            /// Required, so Enabled is written even though it is always 0 here.
            /// </summary>
            [ProtoMember(3, IsRequired = true)]
            public byte Enabled { get; set; }
        }
        [ProtoContract]
        internal class ServiceRequest
        {
            [ProtoMember(1)]
            public uint Command { get; set; }
            [ProtoMember(2)]
            public uint SubCommand { get; set; }
            /// <summary>
            /// Field 3 is skipped; the params sit at field 4.
            /// </summary>
            [ProtoMember(4)]
            public ServiceParams Params { get; set; }
        }
        [ProtoContract]
        internal class ServiceParams
        {
            [ProtoMember(11)]
            public uint QQ { get; set; }
            [ProtoMember(12)]
            public uint Index { get; set; }
            [ProtoMember(13)]
            public uint Flags { get; set; }
        }
    }
}
