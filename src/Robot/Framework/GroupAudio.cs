using Robot.Framework.Entities;
using Robot.Framework.Packets;
using Robot.Framework.Utils;
using System;
using System.IO;
using System.Linq;

namespace Robot.Framework
{
    /// <summary>
    /// Fallback upload of a group voice message. x0388OutPacket.ReadFile also decodes the file as
    /// an image, which a voice file never is; this reads the file alone and sends the same 0x0388
    /// voice request (sub-command 3), whose reply uploads the file and builds the message bytes.
    /// </summary>
    internal class GroupAudio
    {
        private QQClient client;
        private uint clusterId;
        private string uri;

        /// <param name="uri">语音路径：网址、绝对路径或Audio目录下的文件名</param>
        public GroupAudio(QQClient client, uint clusterId, string uri)
        {
            this.client = client;
            this.clusterId = clusterId;
            this.uri = uri;
        }

        /// <summary>
        /// Returns the voice message bytes (x0388InPacket.Element), or null when the group is
        /// unknown, the file is empty or unreadable, or no reply comes within timeout milliseconds.
        /// </summary>
        public byte[] Upload(int timeout)
        {
            try
            {
                Cluster cluster = client.User.Clusters.FirstOrDefault(c => c.ClusterId == clusterId);
                if (cluster == null)
                    return null;

                // Read as x0388OutPacket.ReadFile reads a voice file.
                byte[] data;
                if (uri.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) || uri.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase))
                    data = new HttpWebClient().DownloadData(uri);
                else if (Path.IsPathRooted(uri))
                    data = File.ReadAllBytes(uri);
                else
                    data = File.ReadAllBytes(Path.GetFullPath(Path.Combine(Util.MapPath("Audio", true), uri)));
                if (data == null || data.Length == 0)
                    return null;

                byte[] md5 = System.Security.Cryptography.MD5.Create().ComputeHash(data);
                string ext = Path.GetExtension(uri);
                x0388OutPacket p = new x0388OutPacket(client)
                {
                    SubCmd = 0x03,
                    ExternalId = cluster.ExternalId,
                    uri = uri,
                    FileData = data,
                    md5 = md5,
                    size = (uint)data.Length,
                    ext = ext,
                    FileName = string.Format("{{{0}}}{1}", Guid.Parse(Util.ToHex(md5, "", "{0}")).ToString().ToUpper(), ext)
                };
                x0388InPacket inPacket = client.Send(p, timeout) as x0388InPacket;
                if (inPacket != null)
                    return inPacket.Element;
            }
            catch (Exception ex)
            {
                QQLog.Error("群语音上传失败", ex);
            }
            return null;
        }
    }
}
