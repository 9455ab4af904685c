/*
 * Builds the Command3D request that renames a discussion group: the shared header and ClusterId,
 * then the UTF-8 Title after a single length byte.
 */
using System.Text;
using Robot.Framework.Entities;
using Robot.Framework.Net;
using Robot.Framework.Utils;
using System.Linq;

namespace Robot.Framework.Packets
{
    /// <summary>
    /// 关于讨论组的请求外部包
    /// </summary>
    internal class ClusterTitleOutPacket : x0002OutPacket
    {
        public ClusterTitleOutPacket(QQClient client) : base(client, ClusterCommand.Command3D)
        {
        }

        public string Title { get; set; }

        public override byte[] PutBody()
        {
            ByteBuffer buf = new ByteBuffer();
            buf.Write((byte)SubCommand);
            buf.Write((byte)1);
            buf.Write(0u);
            buf.Write(ClusterId);
            // Title must be set. The byte cast keeps only the low 8 bits of the length, so only
            // titles up to 255 bytes are announced correctly.
            var title = Encoding.UTF8.GetBytes(Title);
            buf.wb((byte)title.Length);
            buf.Write(title);
            return buf.ToArray();
        }
    }
}
