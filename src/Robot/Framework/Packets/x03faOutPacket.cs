/*
 * Builds the 0x03FA request for a video's download addresses, answered by x03faInPacket. Unless
 * data was set beforehand, PutBody serializes a GetVideo (command 400, version 1) naming the
 * target, the bot, the token, the group and an optional md5. It then frames that data behind a
 * fixed 7, the data length, and a fixed seven-byte block.
 */
using System;
using System.Linq;
using Robot.Framework.Utils;
using ProtoBuf;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 创建视频数据包
    /// </summary>
    class x03faOutPacket : OutPacket
    {
        /// <summary>
        /// 对方QQ号
        /// </summary>
        public uint QQ { get; set; }

        /// <summary>
        /// 群号或讨论组ID 
        /// </summary>
        public uint ExternalId { get; set; }

        /// <summary>
        /// Sent as field 5 of the request.
        /// </summary>
        public string token { get; set; }
        /// <summary>
        /// 消息MD5(可选填写)
        /// </summary>
        public byte[] token1 { get; set; }
        /// <summary>
        /// If set before PutBody, this is sent as is. Otherwise PutBody fills it and keeps it, so a
        /// later call reuses it even if the fields have changed.
        /// </summary>
        public byte[] data { get; set; }
        public x03faOutPacket(QQClient client) : base(client, QQCommand.Command03FA)
        {

        }
        public override byte[] PutBody()
        {
            if (data == null)
            {
                GetVideo GetVideo = new GetVideo()
                {
                    Request = new GetVideoRequest()
                    {
                        QQ = QQ,
                        RobotQQ = client.User.QQ,
                        token = token,
                        ExternalId = ExternalId,
                        md5 = token1
                    }
                };
                data = Util.PBSerialize<GetVideo>(GetVideo);
            }
            ByteBuffer bodyBuffer = new ByteBuffer();
            // The leading 7 is the length of the seven-byte block written after the data length.
            bodyBuffer.Write(new byte[] {
                            0x00, 0x00, 0x00, 0x07,
                        });
            bodyBuffer.Write((uint)data.Length);
            bodyBuffer.Write(new byte[] { 0x08, 0x01, 0x12, 0x03, 0x98, 0x01, 0x00});
            bodyBuffer.Write(data);
            return bodyBuffer.ToArray();

        }
        public override byte[] BuildHead()
        {
            return new ByteBuffer().Write(new byte[] {
                0x04, 0x00, 0x00
            }).Write(QQGlobal.dwClientType).Write(QQGlobal.dwPubNo).Write((uint)0).Write((uint)0).ToArray();
        }
        [ProtoContract]
        internal class GetVideo
        {
            [ProtoMember(1)]
            public uint Cmd { get; set; }
            [ProtoMember(2)]
            public uint Version { get; set; }
            [ProtoMember(4)]
            public GetVideoRequest Request { get; set; }
            /// <summary>
            /// Every GetVideo starts with command 400 and version 1.
            /// </summary>
            public GetVideo()
            {
                Cmd = 400;
                Version = 1;
            }
        }
        [ProtoContract]
        internal class GetVideoRequest
        {
            /// <summary>
            /// 发送视频 消息目标QQ号码
            /// </summary>
            [ProtoMember(1)]
            public uint QQ { get; set; }
            /// <summary>
            /// 消息来源QQ号码
            /// </summary>
            [ProtoMember(2)]
            public uint RobotQQ { get; set; }
            /// <summary>
            /// Fields 3, 6 and 7 are required, so they are always serialized, even when ExternalId
            /// or Option is 0.
            /// </summary>
            [ProtoMember(3, IsRequired = true)]
            public byte Category { get; set; }
            [ProtoMember(4)]
            public byte Kind { get; set; }
            [ProtoMember(5)]
            public string token { get; set; }
            [ProtoMember(6, IsRequired = true)]
            public uint ExternalId { get; set; }
            [ProtoMember(7, IsRequired = true)]
            public byte Option { get; set; }
            /// <summary>
            /// 视频md5 可选
            /// </summary>
            [ProtoMember(8)]
            public byte[] md5 { get; set; }
            [ProtoMember(9)]
            public byte Enabled { get; set; }
            /// <summary>
            /// Defaults applied to every request, since PutBody sets none of these four.
            /// </summary>
            public GetVideoRequest()
            {
                Category = 1;
                Kind = 5;
                Option = 0;
                Enabled = 1;
            }
        }
    }
}
