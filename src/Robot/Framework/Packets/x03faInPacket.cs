/*
 * Parses the reply to the x03faOutPacket video request into a list of download addresses. It reads
 * the two u32 lengths, skips the head, and decodes the body with protobuf-net. Each server entry
 * is joined with the shared relative path. If any level of the reply is missing, urls stays empty.
 */
using System.Collections.Generic;
using Robot.Framework.Utils;
using ProtoBuf;
using System.IO;
namespace Robot.Framework.Packets
{
    /// <summary>
    /// 拿到视频Url地址
    /// </summary>
    class x03faInPacket : InPacket
    {
        /// <summary>
        /// 多个备用URL地址
        /// </summary>
        public List<string> urls { get; set; }
        public byte[] RetCode { get; set; }
        public x03faInPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer)
        {
        }

        public override void ParseBody()
        {
            // Created first, so callers get an empty list rather than null when the reply has no
            // addresses.
            urls = new List<string>();
            x03faOutPacket outPacket = OutPacket as x03faOutPacket;
            ByteBuffer sockBuffer = new ByteBuffer(Data);
            // Head and body lengths come first, in the same framing the request uses.
            uint headLen = sockBuffer.ReadUInt32();
            uint bodyLen = sockBuffer.ReadUInt32();

            byte[] head = sockBuffer.ReadBytes(headLen);
            byte[] body = sockBuffer.ReadBytes(bodyLen);

            // Serializer.Deserialize throws on a malformed body, which ends ParseBody before any
            // address is added.
            UrlListResponse dataRespond = Serializer.Deserialize<UrlListResponse>(new System.IO.MemoryStream(body));
            if (dataRespond != null && dataRespond.Body != null && dataRespond.Body.UrlInfo != null && dataRespond.Body.UrlInfo.server != null)
            {
                foreach (var url in dataRespond.Body.UrlInfo.server)
                {
                    // Each server is joined with the shared path by plain concatenation, so server
                    // "a/" and url "b.mp4" give "a/b.mp4".
                    urls.Add(url + dataRespond.Body.UrlInfo.url);
                }
            }
        }
        [ProtoContract]
        internal class UrlListResponse
        {
            [ProtoMember(1)]
            public uint Cmd { get; set; }
            [ProtoMember(2)]
            public uint Seq { get; set; }
            [ProtoMember(4)]
            public ResponseBody Body { get; set; }
        }
        [ProtoContract]
        internal class ResponseBody
        {
            [ProtoMember(5)]
            public string Name { get; set; }
            [ProtoMember(6)]
            public string Flag { get; set; }
            /// <summary>
            /// URL正文
            /// </summary>
            [ProtoMember(9)]
            public UrlList UrlInfo { get; set; }
        }
        [ProtoContract]
        internal class UrlList
        {
            /// <summary>
            /// 视频多备用下载地址
            /// </summary>
            [ProtoMember(10)]
            public string[] server { get; set; }
            /// <summary>
            /// 视频相对url路径
            /// </summary>
            [ProtoMember(11)]
            public string url { get; set; }
        }
    }
}
