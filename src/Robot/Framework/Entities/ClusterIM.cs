using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ProtoBuf;
using Robot.Framework.SDK;
using Robot.Framework.Utils;

namespace Robot.Framework.Entities
{
    /// <summary>
    /// 群消息、讨论组消息。消息元素的格式与 NormalIM 相同，由 NormalIM.ReadMessage 解析
    /// </summary>
    internal class ClusterIM
    {
        public ClusterIM(QQClient client)
        {
            this.client = client;
        }

        private QQClient client;

        public uint ClusterId { get; set; }

        public uint Sender { get; set; }

        public FontStyle FontStyle { get; set; }

        public byte TotalFragments { get; set; }

        public byte FragmentSequence { get; set; }

        public byte[] MessageBytes { get; set; }

        public string Message { get; set; }

        public uint MessageId { get; set; }

        /// <summary>
        /// 消息序号与时间：同一消息的分片相同
        /// </summary>
        public uint Number { get; set; }

        public uint Time { get; set; }

        public DateTime SendTime { get; set; }

        /// <summary>
        /// 服务器给出的消息序号（与发送群消息的回复相同）
        /// </summary>
        public uint Sequence { get; set; }

        public RedBagEventArgs redbag { get; set; } //红包

        /// <summary>
        /// One 0x14 element: 14 | u16 n+3 | 01 | u16 n | 01 | zlib(UTF-8 xml) (read back by NormalIM.ReadMessage as rich text).
        /// </summary>
        public static List<byte[]> GetXMLFragments(string Message)
        {
            byte[] data = Compress(Message);
            return new List<byte[]> { new ByteBuffer().wb(0x14).wus((ushort)(data.Length + 3)).wb(0x01).WriteToken(data).ToArray() };
        }

        /// <summary>
        /// One 0x19 element: 19 | u16 n+3 | 01 | u16 n | protobuf RichMessage { Data { _1 = 01 | zlib(UTF-8 json) } }.
        /// </summary>
        public static List<byte[]> GetJSONFragments(string Message)
        {
            byte[] data = Util.PBSerialize(new RichMessage { Data = new DataMsg { _1 = Compress(Message) } });
            return new List<byte[]> { new ByteBuffer().wb(0x19).wus((ushort)(data.Length + 3)).wb(0x01).WriteToken(data).ToArray() };
        }

        /// <summary>
        /// 01 (compressed) | zlib(UTF-8 text)
        /// </summary>
        private static byte[] Compress(string Message)
        {
            return new ByteBuffer().Write((byte)0x01).Write(Util.ZlibCompress(Encoding.UTF8.GetBytes(Message))).ToArray();
        }

        /// <summary>
        /// Joins the fragments' text in the order given; the other fields come from the first fragment.
        /// </summary>
        public ClusterIM Concat(List<ClusterIM> ims)
        {
            if (ims.Count == 0) return null;
            ClusterId = ims[0].ClusterId;
            Sender = ims[0].Sender;
            SendTime = ims[0].SendTime;
            Message = string.Concat(ims.Select(m => m.Message));
            return this;
        }

        /// <summary>
        /// 0x002B push, same layout as Read52.
        /// </summary>
        public void Read2b(ByteBuffer buf)
        {
            Read52(buf);
        }

        /// <summary>
        /// u32 ClusterId | u32 Sender | u32 Sequence | u16 len | len bytes = GroupMessageOutPacket's body after its u16 len: 00 01 | u8 TotalFragments | u8 FragmentSequence | 14 bytes | u32 Time | u32 MessageId (= Number) | FontStyle | elements.
        /// </summary>
        public void Read52(ByteBuffer buf)
        {
            ClusterId = buf.ReadUInt32();
            Sender = buf.ReadUInt32();
            Sequence = buf.ReadUInt32();
            ByteBuffer body = new ByteBuffer(buf.ReadBytes(buf.ReadUInt16()));
            body.ReadBytes(2);
            TotalFragments = body.ReadByte();
            FragmentSequence = body.ReadByte();
            body.ReadBytes(14);
            SendTime = body.ReadDateTime();
            Time = Util.GetTimeSpan(SendTime);
            MessageId = body.ReadUInt32();
            Number = MessageId;
            FontStyle = new FontStyle().Read(body);
            NormalIM im = new NormalIM(client);
            Message = im.ReadMessage(Sender, body);
            redbag = im.redbag;
        }

        /// <summary>
        /// 0x0053 discussion-group push, same layout as Read52 (len bytes = ClusterMessageOutPacket's body after its u16 len).
        /// </summary>
        public void Read53(ByteBuffer buf)
        {
            Read52(buf);
        }

        [ProtoContract]
        internal class redbag17
        {
            [ProtoMember(2)]
            public string _2 { get; set; }
            [ProtoMember(3)]
            public string _3 { get; set; }
        }

        /// <summary>
        /// 0x19 元素中的表情
        /// </summary>
        [ProtoContract]
        internal class pb19_face
        {
            [ProtoMember(1)]
            public pb53_face Face { get; set; }
        }

        [ProtoContract]
        internal class pb53_face
        {
            [ProtoMember(1)]
            public FaceInfo Info { get; set; }
        }

        [ProtoContract]
        internal class FaceInfo
        {
            [ProtoMember(1)]
            public int Id { get; set; }
            [ProtoMember(2)]
            public string Text { get; set; }
            [ProtoMember(3)]
            public string Alias { get; set; }
        }

        /// <summary>
        /// 0x19 元素中的红包、视频、闪照、JSON。Tag 1 stays unused: NormalIM first tries pb19_face (Face = 1),
        /// which must find no face here.
        /// </summary>
        [ProtoContract]
        internal class RichMessage
        {
            [ProtoMember(5)]
            public RedBagMsg RedBag { get; set; }
            [ProtoMember(2)]
            public VideoMsg Video { get; set; }
            [ProtoMember(3)]
            public PicMsg Pic { get; set; }
            [ProtoMember(4)]
            public DataMsg Data { get; set; }
        }

        [ProtoContract]
        internal class RedBagMsg
        {
            [ProtoMember(1)]
            public RedBagBody _1 { get; set; }
        }

        [ProtoContract]
        internal class RedBagBody
        {
            [ProtoMember(1)]
            public uint QQ { get; set; }
            [ProtoMember(2)]
            public PayInfo _2 { get; set; }
            [ProtoMember(3)]
            public RedBagInfo3 _3 { get; set; }
            [ProtoMember(17)]
            public redbag17 _17 { get; set; }
            [ProtoMember(18)]
            public string _18 { get; set; }
        }

        /// <summary>
        /// 转账：Index 结果，Url 以 =Id 结尾，Fee 如 "1.00元"
        /// </summary>
        [ProtoContract]
        internal class PayInfo
        {
            [ProtoMember(1)]
            public int Index { get; set; }
            [ProtoMember(2)]
            public string Url { get; set; }
            [ProtoMember(3)]
            public string Fee { get; set; }
            [ProtoMember(4)]
            public string Intro { get; set; }
        }

        [ProtoContract]
        internal class RedBagInfo3
        {
            [ProtoMember(14)]
            public string _14 { get; set; }
            [ProtoMember(15)]
            public string memo { get; set; }
        }

        [ProtoContract]
        internal class VideoMsg
        {
            [ProtoMember(1)]
            public string _1 { get; set; }
            [ProtoMember(2)]
            public byte[] video_md5 { get; set; }
        }

        [ProtoContract]
        internal class PicMsg
        {
            [ProtoMember(2)]
            public PicMsg2 _2 { get; set; }
        }

        [ProtoContract]
        internal class PicMsg2
        {
            [ProtoMember(2)]
            public PicMsg3 _2 { get; set; }
        }

        [ProtoContract]
        internal class PicMsg3
        {
            [ProtoMember(1)]
            public string guid { get; set; }
        }

        /// <summary>
        /// _1 = u8 compressed | zlib or plain UTF-8 content
        /// </summary>
        [ProtoContract]
        internal class DataMsg
        {
            [ProtoMember(1)]
            public byte[] _1 { get; set; }
        }
    }
}
