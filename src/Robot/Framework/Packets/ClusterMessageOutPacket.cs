/*
 * Builds the Command3B request that sends a message to a discussion group. The outer body is the
 * shared header of sub-command byte, byte 1 and zero uint, followed by ClusterId. The message
 * itself is assembled in a second buffer from the fragment counters, a fixed byte block, the
 * current time, MessageId, the font and the message bytes.
 */
using System;
using Robot.Framework.Entities;
using Robot.Framework.Net;
using Robot.Framework.Utils;
using System.Linq;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 关于讨论组的请求外部包
    /// </summary>
    internal class ClusterMessageOutPacket : x0002OutPacket
    {
        public uint MessageId { get; set; }
        public ClusterIM ClusterMessage { get; set; }
        public FontStyle FontStyle { get; set; }

        public ClusterMessageOutPacket(QQClient client) : base(client, ClusterCommand.Command3B)
        {
        }

        /// <summary>
        /// The inner message is built in its own buffer, message, then written after a 2-byte length
        /// equal to that buffer's position.
        /// </summary>
        public override byte[] PutBody()
        {
            ByteBuffer buf = new ByteBuffer();
            buf.Write((byte)SubCommand);
            buf.Write((byte)1);
            buf.Write(0u);
            buf.Write(ClusterId);
            ByteBuffer message = new ByteBuffer();
            message.Write(new byte[] { 0x00, 0x01 });
            // ClusterMessage must be set, since its fragment fields and MessageBytes are all read
            // here.
            message.Write(ClusterMessage.TotalFragments);
            message.Write(ClusterMessage.FragmentSequence);
            message.Write(new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x4D, 0x53, 0x47, 0x00, 0x00, 0x00, 0x00, 0x00 });
            message.Write(DateTime.Now);
            message.Write(MessageId);
            // A missing FontStyle is created from the client configuration and kept on the
            // property, so later calls reuse it.
            if (FontStyle == null) FontStyle = new FontStyle(client.Config);
            FontStyle.Write(message);
            message.Write(ClusterMessage.MessageBytes);
            buf.Write((ushort)(message.Position));
            buf.Write(message.ToArray());
            return buf.ToArray();
        }
    }
}
