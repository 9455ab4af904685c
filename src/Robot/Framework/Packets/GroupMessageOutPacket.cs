/*
 * Builds the Command2A request that posts a message to a group. After the sub-command byte and
 * ClusterId, it reserves a two-byte length, then writes the fragment counters, a fixed byte block,
 * the current time, MessageId and the font. Next come either the plain message bytes or, for
 * LONGMSG, two tagged blocks that refer to a long-text resource. Finally it goes back and fills
 * the reserved length with the size of everything after it.
 */
using System;
using System.Linq;
using System.Text;

using Robot.Framework.Entities;
using Robot.Framework.Utils;

using ProtoBuf;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 发送群消息包。
    /// </summary>
    class GroupMessageOutPacket : x0002OutPacket
    {
        /// <summary>
        /// 消息序号。
        /// </summary>
        public uint MessageId { get; set; }
        /// <summary>
        /// 群消息。
        /// </summary>
        public ClusterIM ClusterMessage { get; set; }
        /// <summary>
        /// 消息字体。
        /// </summary>
        public FontStyle FontStyle { get; set; }
        /// <summary>
        /// 消息类型。
        /// </summary>
        public NormalIMType MsgType { get; set; }
        /// <summary>
        /// 长度消息的资源ID。
        /// </summary>
        public byte[] long_text_resid { get; set; }

        /// <summary>
        /// 创建发送群消息包，
        /// </summary>
        /// <param name="client">QQ客户端。</param>
        public GroupMessageOutPacket(QQClient client)
            : base(client, ClusterCommand.Command2A)
        {

        }

        public override byte[] PutBody()
        {
            ByteBuffer buf = new ByteBuffer();
            buf.Write((byte)SubCommand);
            buf.Write(ClusterId);

            // pos marks the two-byte placeholder that is overwritten at the end with the body
            // length.
            uint pos = buf.Position;
            buf.Write((ushort)0);

            buf.Write(new byte[] { 0x00, 0x01 });
            // The LONGMSG path never reads ClusterMessage. It writes the bytes 1 and 0 where the
            // fragment fields go and skips MessageBytes later.
            if (MsgType != NormalIMType.LONGMSG)
            {
                buf.Write(ClusterMessage.TotalFragments);
                buf.Write(ClusterMessage.FragmentSequence);
            }
            else
            {
                buf.Write((byte)1);
                buf.Write((byte)0);
            }
            buf.Write(new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x4D, 0x53, 0x47, 0x00, 0x00, 0x00, 0x00, 0x00 });
            buf.Write(DateTime.Now);
            buf.Write(MessageId);

            // A missing FontStyle is created from the client configuration and kept on the
            // property for reuse.
            if (FontStyle == null) FontStyle = new FontStyle(client.Config);
            FontStyle.Write(buf);

            if (MsgType == NormalIMType.LONGMSG)
            {
                // The first block is a protobuf Elem whose general flags carry long_text_flag 1
                // and the resource id. It is wrapped as byte 1, a two-byte length and the bytes,
                // then written under tag byte 25 with another two-byte length.
                global::im.msg.im_msg_body.Elem elem = new global::im.msg.im_msg_body.Elem()
                {
                    general_flags = new global::im.msg.im_msg_body.GeneralFlags()
                };
                elem.general_flags.long_text_flag = 1;
                elem.general_flags.long_text_resid = long_text_resid;
                byte[] bss = Util.PBSerialize<global::im.msg.im_msg_body.Elem>(elem);
                ByteBuffer builder = new ByteBuffer();
                builder.Write((byte)1);
                builder.Write((ushort)bss.Length);
                builder.Write(bss);
                bss = builder.ToArray();
                buf.Write((byte)25);
                buf.Write((ushort)bss.Length);
                buf.Write(bss);


                //发送一个 长消息的xml加上长消息的内容
                string xml = string.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                    "   <msg brief=\"{0}\" m_fileName=\"{1}\" m_fileSize=\"{2}\" action=\"viewMultiMsg\" flag=\"3\" serviceID=\"35\" m_resid=\"{3}\" >" +
                    " <item layout=\"1\"> <title> {4} </title>  <hr></hr> <title color=\"#808080\"> 查看1条转发消息  </title> </item><source name=\"聊天记录\"></source> </msg>"
                     , "", Guid.NewGuid().ToString().ToUpper(), 0, Encoding.UTF8.GetString(long_text_resid), "");
                // The XML card uses a new uppercase GUID as file name, size 0, an empty brief and
                // title, and the resource id decoded as UTF-8 for m_resid. The card is
                // zlib-compressed before packing.
                byte[] compress = Util.ZlibCompress(Encoding.UTF8.GetBytes(xml));
                ByteBuffer sb = new ByteBuffer();
                sb.Write((byte)1);
                // The length counts the compressed bytes plus the single byte 1 written just
                // before them, so 200 compressed bytes give 201.
                sb.Write((UInt16)(compress.Length + 1));
                sb.Write((byte)1);
                sb.Write(compress);
                // A second field follows: byte 2, a length of 4 and the uint 35, the same number
                // as the XML serviceID attribute.
                sb.Write((byte)2);
                sb.Write((UInt16)4);
                sb.Write((UInt32)35);

                byte[] xc = sb.ToArray();
                // The packed card goes under tag byte 20 with its own two-byte length.
                buf.Write((byte)20);
                buf.Write((UInt16)xc.Length);
                buf.Write(xc);


            }
            else
            {

                buf.Write(ClusterMessage.MessageBytes);
            }
            // Returning to pos and writing Length - pos - 2 stores the size of everything after
            // the placeholder; with pos 5 and a final length of 105, the value is 98.
            buf.Position = pos;
            buf.Write((ushort)(buf.Length - pos - 2));


            return buf.ToArray();
        }
    }
}
