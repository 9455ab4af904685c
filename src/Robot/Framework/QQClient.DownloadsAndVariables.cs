/*
 * Downloads image, audio and video files named by bracketed tags in chat messages, and expands
 * bracketed placeholder variables in message text. Each batch method scans a message with a regex
 * such as [图片=name/], calls the matching single-file method for each hit and returns how many
 * succeeded. Single-file methods build a save path and reject names that resolve outside the
 * folder. A file that already exists counts as a success. Otherwise they download from a URL built
 * directly, or read a token file from the temp folder, send a protocol packet and download from
 * the URLs in the reply. The ReplaceVAL overloads run in a chain: cluster/member, then per-QQ,
 * then the general pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Robot.Framework.Utils;
using Robot.Framework.Entities;
using System.Web.Script.Serialization;
using System.IO;
using Robot.Framework.SDK;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Threading;
using Robot.Framework;
using Robot.Framework.Packets;
using Dapper;

namespace Robot.Framework
{
    public sealed partial class QQClient
    {
        /// <summary>
        /// Saves into the "Image" folder from Util.MapPath. Returns true when the file is already
        /// there or a download succeeds, and false after three failed rounds or on a path that
        /// leaves the folder. The instance field lastImageInterface picks which of two endpoints to
        /// try and is kept between calls, so an endpoint that failed here stays skipped when the
        /// next image is downloaded.
        /// </summary>
        public bool DownloadClusterImage(uint ExternalId, string FileName)
        {
            try
            {
                string saveDir = Util.MapPath("Image", true);
                
                string FullFileName = Path.Combine(saveDir, FileName);
                // A FileName such as "..\x.jpg" resolves outside saveDir and is refused before any
                // network or file access.
                if (!IsUnderFolder(saveDir, FullFileName)) return false;
                // An existing file is reported as downloaded with no request, so a repeated tag
                // costs nothing.
                if (File.Exists(FullFileName)) return true;

                // Each round can try both endpoints, so one call makes at most six requests.
                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        // When the field is already 1, this block is skipped and the round goes
                        // straight to the second endpoint.
                        if (lastImageInterface == 0)
                        {
                            HttpWebClient Client = new HttpWebClient();
                            // The time parameter is seconds since 1970-1-1 in local time,
                            // formatted as a double with a fractional part.
                            Client.DownloadFile(new Uri(string.Format("http://qun.qq.com/cgi/svr/chatimg/get?pic={0}&gid={1}&time={2}",
                                FileName, ExternalId,
                                (DateTime.Now - DateTime.Parse("1970-1-1")).TotalSeconds)), FullFileName);
                            return true;
                        }
                    }
                    catch (WebException ex)
                    {
                        // Setting 1 here makes the second endpoint run in this same round, and
                        // later calls start with it.
                        lastImageInterface = 1;
                        QQLog.Error("群图片下载失败", ex);
                    }

                    try
                    {
                        if (lastImageInterface == 1)
                        {
                            HttpWebClient Client = new HttpWebClient();
                            Client.DownloadFile(new Uri(string.Format("http://gchat.qpic.cn/gchatpic_new/{0}/{0}-0-{1}/0?vuin={2}&term=1&srvver=26941",
                                ExternalId,
                                Path.GetFileNameWithoutExtension(FileName),
                                (DateTime.Now - DateTime.Parse("1970-1-1")).TotalSeconds)), FullFileName);
                        }
                        return true;
                    }
                    catch (WebException ex)
                    {
                        // Setting 0 sends the next round, and later calls, back to the first
                        // endpoint.
                        lastImageInterface = 0;
                        QQLog.Error("群图片下载失败", ex);
                    }

                    Thread.Sleep(50);
                }
            }
            catch (Exception ex)
            {
                // Errors other than WebException, such as IO errors while writing, end all rounds
                // at once, and the method returns false.
                QQLog.Error("群图片下载失败", ex);
            }

            return false;
        }

        /// <summary>
        /// Saves into a folder the caller chooses. When lastImgName is given, it replaces the file
        /// name and the extension of imgName is kept. Each round tries both endpoints in a fixed
        /// order, with no shared state, so the result depends only on this call.
        /// </summary>
        public bool DownloadGroupImage(uint ExternalId, string imgName, string saveDir, string lastImgName = null)
        {
            try
            {
                string ext = Path.GetExtension(imgName);
                // Example: imgName "abc.jpg" and lastImgName "pic" give saveName "pic.jpg".
                // Without lastImgName, the file keeps the name "abc.jpg".
                string saveName = lastImgName == null ? imgName : lastImgName + ext;
                string FullFileName = Path.Combine(saveDir, saveName);
                if (!IsUnderFolder(saveDir, FullFileName)) return false;
                // Takes the folder part of the full name, so saveName may hold subfolders,
                // which are created before download.
                string dir = Path.GetDirectoryName(FullFileName);
                // Runs before the existence check, so the folder is created even when the file is
                // already there.
                Directory.CreateDirectory(dir);
                if (File.Exists(FullFileName)) return true;

                // Every round tries the first endpoint, then the second, so a call makes up to six
                // requests.
                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        HttpWebClient Client = new HttpWebClient();
                        Client.DownloadFile(new Uri(string.Format("http://qun.qq.com/cgi/svr/chatimg/get?pic={0}&gid={1}&time={2}",
                            imgName, ExternalId,
                            (DateTime.Now - DateTime.Parse("1970-1-1")).TotalSeconds)), FullFileName);
                        return true;
                    }
                    catch (WebException ex)
                    {
                        QQLog.Error("群图片下载失败", ex);
                    }

                    try
                    {
                        HttpWebClient Client = new HttpWebClient();
                        // The second endpoint uses ExternalId twice and drops the extension from
                        // the image name.
                        Client.DownloadFile(new Uri(string.Format("http://gchat.qpic.cn/gchatpic_new/{0}/{0}-0-{1}/0?vuin={2}&term=1&srvver=26941",
                            ExternalId,
                            Path.GetFileNameWithoutExtension(imgName),
                            (DateTime.Now - DateTime.Parse("1970-1-1")).TotalSeconds)), FullFileName);
                        return true;
                    }
                    catch (WebException ex)
                    {
                        QQLog.Error("群图片下载失败", ex);
                    }

                    Thread.Sleep(50);
                }
            }
            catch (Exception ex)
            {
                QQLog.Error("群图片下载失败", ex);
            }

            return false;
        }

        /// <summary>
        /// Returns the number of image tags whose download succeeded. A regex failure or other
        /// exception is logged, and the count so far is returned.
        /// </summary>
        public int DownloadGroupImages(uint externalId, string msg, string saveDir, string lastImgName = null)
        {
            int count = 0;
            try
            {
                // The lazy group stops at the first "/]". So "a[图片=x.jpg/]b[图片=y.png/]" yields
                // "x.jpg" and then "y.png".
                Match M = Regex.Match(msg, @"\[图片\=(.*?)/\]", RegexOptions.IgnoreCase);

                while (M.Success)
                {
                    // Trim drops spaces around the name inside the tag before it is used as a file
                    // name.
                    string imgName = M.Groups[1].Value.Trim();
                    string ext = Path.GetExtension(imgName);
                    string saveName = lastImgName == null ? imgName : lastImgName + ext;
                    // With lastImgName set, two tags with the same extension map to the same save
                    // name. The second one then counts as a success because that file already
                    // exists.
                    if (DownloadGroupImage(externalId, imgName, saveDir, lastImgName))
                    {
                        count++;
                    }
                    M = M.NextMatch();
                }

            }
            catch (Exception ex)
            {
                QQLog.Error("群图片下载失败", ex);
            }
            return count;
        }

        /// <summary>
        /// Downloads an image from a private chat. A file named imgName must exist in the system
        /// temp folder, and its text is the token sent to the server. Without that file the method
        /// returns false and nothing is requested.
        /// </summary>
        public bool DownloadQQImage(uint QQ, string imgName, string saveDir, string lastImgName = null)
        {
            try
            {
                string ext = Path.GetExtension(imgName);
                string saveName = lastImgName == null ? imgName : lastImgName + ext;
                string FullFileName = Path.Combine(saveDir, saveName);
                if (!IsUnderFolder(saveDir, FullFileName)) return false;
                string dir = Path.GetDirectoryName(FullFileName);
                Directory.CreateDirectory(dir);
                if (File.Exists(FullFileName)) return true;

                string fname = Path.Combine(Path.GetTempPath(), imgName);
                // The same folder check is applied to the temp path, so the token file name cannot
                // point outside the temp folder.
                if (!IsUnderFolder(Path.GetTempPath(), fname)) return false;
                if (!File.Exists(fname))
                {
                    return false;
                }
                string token = File.ReadAllText(fname);

                // The subcmd is 0x02 and the sender's number goes in FromQQ. Send is given 60000
                // as its wait. A missing reply, or a reply of another type, becomes null through
                // the "as" cast.
                var packet = new x0352OutPacket(this) { subcmd = 0x02, FromQQ = QQ, token = token };
                var inpacket = Send(packet, 60000) as x0352InPacket;
                // The returned URLs are tried in order, and the first one that downloads ends the
                // method with true.
                if (inpacket != null && inpacket.Urls != null && inpacket.Urls.Count > 0)
                    for (int i = 0; i < inpacket.Urls.Count; i++)
                    {
                        try
                        {
                            HttpWebClient Client = new HttpWebClient();
                            Client.DownloadFile(inpacket.Urls[i], FullFileName);
                            return true;
                        }
                        catch (WebException ex)
                        {
                            QQLog.Error("QQ图片下载失败", ex);
                        }

                        Thread.Sleep(50);
                    }
            }
            catch (Exception ex)
            {
                QQLog.Error("QQ图片下载失败", ex);
            }
            return false;
        }

        /// <summary>
        /// Same scan as DownloadGroupImages, but each hit goes through the private-chat path that
        /// needs a temp-folder token.
        /// </summary>
        public int DownloadQQImages(uint QQ, string msg, string saveDir, string lastImgName = null)
        {
            int count = 0;
            try
            {
                Match M = Regex.Match(msg, @"\[图片\=(.*?)/\]", RegexOptions.IgnoreCase);

                while (M.Success)
                {
                    string imgName = M.Groups[1].Value.Trim();
                    if (DownloadQQImage(QQ, imgName, saveDir, lastImgName))
                    {
                        count++;
                    }
                    M = M.NextMatch();
                }

            }
            catch (Exception ex)
            {
                QQLog.Error("QQ图片下载失败", ex);
            }
            return count;
        }

        /// <summary>
        /// Uses the fixed "Image" folder and the shared endpoint switch of DownloadClusterImage,
        /// with no renaming.
        /// </summary>
        public int DownloadClusterImages(uint ExternalId, string Message)
        {
            int count = 0;
            try
            {
                Match M = Regex.Match(Message, @"\[图片\=(.*?)/\]", RegexOptions.IgnoreCase);

                while (M.Success)
                {
                    string imgName = M.Groups[1].Value.Trim();
                    if (DownloadClusterImage(ExternalId, imgName))
                    {
                        count++;
                    }
                    M = M.NextMatch();
                }

            }
            catch (Exception ex)
            {
                QQLog.Error("群图片下载失败", ex);
            }
            return count;
        }

        /// <summary>
        /// Same flow as the four-argument overload, but it uses the fixed "Image" folder and keeps
        /// the original name. It also creates no subfolders, so a FileName holding a subpath needs
        /// that folder to exist already.
        /// </summary>
        public bool DownloadQQImage(uint QQ, string FileName)
        {
            try
            {
                string saveDir = Util.MapPath("Image", true);
                string FullFileName = Path.Combine(saveDir, FileName);
                if (!IsUnderFolder(saveDir, FullFileName)) return false;
                if (File.Exists(FullFileName)) return true;

                string fname = Path.Combine(Path.GetTempPath(), FileName);
                if (!IsUnderFolder(Path.GetTempPath(), fname)) return false;
                if (!File.Exists(fname))
                {
                    return false;
                }
                string token = File.ReadAllText(fname);

                var packet = new x0352OutPacket(this) { subcmd = 0x02, FromQQ = QQ, token = token };
                var inpacket = Send(packet, 60000) as x0352InPacket;
                if (inpacket != null && inpacket.Urls != null && inpacket.Urls.Count > 0)
                    for (int i = 0; i < inpacket.Urls.Count; i++)
                    {
                        try
                        {
                            HttpWebClient Client = new HttpWebClient();
                            Client.DownloadFile(inpacket.Urls[i], FullFileName);
                            return true;
                        }
                        catch (WebException ex)
                        {
                            QQLog.Error("QQ图片下载失败", ex);
                        }

                        Thread.Sleep(50);
                    }
            }
            catch (Exception ex)
            {
                QQLog.Error("QQ图片下载失败", ex);
            }

            return false;
        }

        /// <summary>
        /// Counts the image tags that the two-argument DownloadQQImage managed to fetch.
        /// </summary>
        public int DownloadQQImages(uint QQ, string Message)
        {
            int count = 0;
            try
            {
                Match M = Regex.Match(Message, @"\[图片\=(.*?)/\]", RegexOptions.IgnoreCase);

                while (M.Success)
                {
                    string imgName = M.Groups[1].Value.Trim();
                    if (DownloadQQImage(QQ, imgName))
                    {
                        count++;
                    }
                    M = M.NextMatch();
                }

            }
            catch (Exception ex)
            {
                QQLog.Error("QQ图片下载失败", ex);
            }
            return count;
        }

        /// <summary>
        /// Reads the temp-folder token as raw bytes, not text, and sends it in an x01b9 packet with
        /// SubCmd 0x02. The reply supplies ip, port and a token, and these form the download URL.
        /// The same URL is tried three times. Web errors here are swallowed without logging.
        /// </summary>
        public bool DownloadQQAudio(uint QQ, string FileName)
        {
            try
            {
                string saveDir = Util.MapPath("Audio", true);
                string FullFileName = Path.Combine(saveDir, FileName);
                if (!IsUnderFolder(saveDir, FullFileName)) return false;
                if (File.Exists(FullFileName)) return true;

                string fname = Path.Combine(Path.GetTempPath(), FileName);
                if (!IsUnderFolder(Path.GetTempPath(), fname)) return false;
                if (!File.Exists(fname))
                {
                    return false;
                }
                byte[] token = File.ReadAllBytes(fname);

                var packet = new x01b9OutPacket(this) { SubCmd = 0x02, token = token };
                var inpacket = Send(packet, 60000) as x01b9InPacket;
                if (inpacket != null)
                    for (int i = 0; i < 3; i++)
                    {
                        try
                        {
                            // The reply token becomes the rkey as a hex string from Util.ToHex,
                            // with an empty separator.
                            string url = string.Format("http://{0}:{1}/?ver=5359&rkey={2}", inpacket.ip, inpacket.port, Util.ToHex(inpacket.token, string.Empty, "{0}"));
                            HttpWebClient Client = new HttpWebClient();
                            Client.DownloadFile(url, FullFileName);
                            return true;
                        }
                        catch (WebException)
                        {
                        }

                        Thread.Sleep(50);
                    }
            }
            catch (Exception ex)
            {
                QQLog.Error("QQ声音下载失败", ex);
            }

            return false;
        }

        /// <summary>
        /// Same scan pattern as the image methods, but it matches [声音=name/] tags.
        /// </summary>
        public int DownloadQQAudios(uint QQ, string Message)
        {
            int count = 0;
            try
            {
                Match M = Regex.Match(Message, @"\[声音\=(.*?)/\]", RegexOptions.IgnoreCase);

                while (M.Success)
                {
                    string soundName = M.Groups[1].Value.Trim();
                    if (DownloadQQAudio(QQ, soundName))
                    {
                        count++;
                    }
                    M = M.NextMatch();
                }

            }
            catch (Exception ex)
            {
                QQLog.Error("QQ声音下载失败", ex);
            }
            return count;
        }

        /// <summary>
        /// Sends no packet. It builds the rkey locally: fixed leading bytes, the bot's QQ, the
        /// token with its length, a timestamp and fixed trailing bytes, all hex-encoded into one
        /// URL. Like the private audio path, it needs the token file in the temp folder.
        /// </summary>
        public bool DownloadClusterAudio(uint ExternalId, string FileName)
        {
            try
            {
                string saveDir = Util.MapPath("Audio", true);
                string FullFileName = Path.Combine(saveDir, FileName);
                if (!IsUnderFolder(saveDir, FullFileName)) return false;
                if (File.Exists(FullFileName)) return true;

                string fname = Path.Combine(Path.GetTempPath(), FileName);
                if (!IsUnderFolder(Path.GetTempPath(), fname)) return false;
                if (!File.Exists(fname))
                {
                    return false;
                }

                byte[] token = File.ReadAllBytes(fname);
                ByteBuffer buffer = new ByteBuffer();

                // These fixed bytes are written as they are, and the server reads them as part of
                // the key layout.
                buffer.Write(new byte[] { 0x30, 0x62, 0x02, 0x01, 0x01, 0x04, 0x5B, 0x30, 0x59, 0x02, 0x01, 0x01, 0x02, 0x01, 0x01, 0x02, 0x04 });
                buffer.Write(User.QQ);
                buffer.wb(4);

                // The length goes in as a single byte, so the token must be at most 255 bytes for
                // the prefix to match its size.
                buffer.wb((byte)token.Length);
                buffer.Write(token);
                buffer.wus(0x204);
                buffer.Write(DateTime.Now);
                buffer.Write(new byte[] {
                    0x04, 0x1F, 0x00, 0x00, 0x00, 0x08, 0x66, 0x69, 0x6C, 0x65, 0x74, 0x79, 0x70, 0x65, 0x00,
                    0x00, 0x00, 0x01, 0x31, 0x00, 0x00, 0x00, 0x05, 0x63, 0x6F, 0x64, 0x65, 0x63, 0x00, 0x00,
                    0x00, 0x01, 0x30, 0x04, 0x00
                });

                // The buffer is complete before the loop, so all three attempts request the same
                // URL.
                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        string url = string.Format("http://grouptalk.c2c.qq.com/?ver=0&rkey={0}&filetype=1", Util.ToHex(buffer.ToArray(), string.Empty, "{0}"));
                        HttpWebClient Client = new HttpWebClient();

                        Client.DownloadFile(url, FullFileName);
                        return true;
                    }
                    catch (WebException)
                    {
                        // Only the message is logged here. The exception details are dropped.
                        QQLog.Write("群声音下载失败");
                    }

                    Thread.Sleep(50);
                }
            }
            catch (Exception ex)
            {
                QQLog.Error("群声音下载失败", ex);
            }
            return false;
        }

        /// <summary>
        /// Saves two files for one video tag: the name as given, and the same name with ".mp4"
        /// replaced by ".png". For "v.mp4" these are "v.mp4" and "v.png". Only the first name is
        /// checked for existence, so an existing .png alone does not skip the download.
        /// </summary>
        public bool DownloadClusterVideo(string FileName)
        {
            try
            {
                string saveDir = Util.MapPath("Video", true);
                string FullFileName = Path.Combine(saveDir, FileName);
                // Both target names must stay inside the Video folder, because the .png name is
                // derived by text replacement.
                if (!IsUnderFolder(saveDir, FullFileName) || !IsUnderFolder(saveDir, FullFileName.Replace(".mp4", ".png"))) return false;
                if (File.Exists(FullFileName)) return true;

                string fname = Path.Combine(Path.GetTempPath(), FileName);
                if (!IsUnderFolder(Path.GetTempPath(), fname)) return false;
                if (!File.Exists(fname))
                {
                    return false;
                }

                byte[] token = File.ReadAllBytes(fname);

                var packet = new x03faOutPacket(this) { data = token };
                var inpacket = Send(packet, 60000) as x03faInPacket;
                // Each URL is tried once in order. A null urls list means no attempt at all, and
                // the method returns false.
                if (inpacket != null && inpacket.urls != null)
                    foreach (var url in inpacket.urls)
                    {
                        try
                        {
                            HttpWebClient Client = new HttpWebClient();

                            // The URL as returned is saved to the .png name. The filetype value in
                            // the query is then swapped (1004 to 1003, or otherwise 1002 to 1001)
                            // to fetch the file saved under the original name.
                            Client.DownloadFile(url, FullFileName.Replace(".mp4", ".png"));
                            if (url.Contains("filetype=1004"))
                                new HttpWebClient().DownloadFile(url.Replace("filetype=1004", "filetype=1003"), FullFileName);
                            else
                                new HttpWebClient().DownloadFile(url.Replace("filetype=1002", "filetype=1001"), FullFileName);
                            // Success needs both downloads from the same URL to finish. If the
                            // second one fails, the loop moves to the next URL.
                            return true;
                        }
                        catch (WebException)
                        {
                            QQLog.Write("视频下载失败");
                        }

                        Thread.Sleep(50);
                    }
            }
            catch (Exception ex)
            {
                QQLog.Error("视频下载失败", ex);
            }
            return false;
        }

        /// <summary>
        /// Counts the [声音=name/] tags fetched through the group audio path.
        /// </summary>
        public int DownloadClusterAudios(uint ExternalId, string Message)
        {
            int count = 0;
            try
            {
                Match M = Regex.Match(Message, @"\[声音\=(.*?)/\]", RegexOptions.IgnoreCase);

                while (M.Success)
                {
                    string soundName = M.Groups[1].Value.Trim();
                    if (DownloadClusterAudio(ExternalId, soundName))
                    {
                        count++;
                    }
                    M = M.NextMatch();
                }

            }
            catch (Exception ex)
            {
                QQLog.Error("群声音下载失败", ex);
            }
            return count;
        }

        /// <summary>
        /// Counts [视频=name/] tags. There is no group id, because DownloadClusterVideo needs only
        /// the token file.
        /// </summary>
        public int DownloadClusterVideos(string Message)
        {
            int count = 0;
            try
            {
                Match M = Regex.Match(Message, @"\[视频\=(.*?)/\]", RegexOptions.IgnoreCase);

                while (M.Success)
                {
                    string videoName = M.Groups[1].Value.Trim();
                    if (DownloadClusterVideo(videoName))
                    {
                        count++;
                    }
                    M = M.NextMatch();
                }

            }
            catch (Exception ex)
            {
                QQLog.Error("视频下载失败", ex);
            }
            return count;
        }

        /// <summary>
        /// Expands tags for a group message in a fixed order. First, action tags run and are
        /// removed: credit updates, reading credits, mute, kick and whole-group mute. Next come
        /// group and member text tags. Then the per-QQ overload runs for the member, followed by
        /// the general pass. Because Message is reassigned at each step, an exception returns the
        /// text with every replacement done before the failure.
        /// </summary>
        public string ReplaceVAL(string Message, Cluster cluster = null, ClusterMember member = null)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Message)) return Message;

                // Formatted with "n". Since it is replaced here, the per-QQ overload, which uses
                // "0.00", never sees this tag.
                if (member != null && Message.Contains("[余额]"))
                {
                    var e = db.GetQQPay(member.QQ);
                    Message = Message.Replace("[余额]", e.Money.ToString("n"));
                }

                if (cluster != null && member != null)
                {
                    Match M;
                    // Config.ExtcreditsVal is a regex from configuration. Groups 1 and 2 must be
                    // digits, because long.Parse throws on anything else and that aborts the whole
                    // replacement into the catch.
                    if (!string.IsNullOrWhiteSpace(Config.ExtcreditsVal))
                    {
                        M = Regex.Match(Message, Config.ExtcreditsVal);
                        while (M.Success)
                        {
                            db.UpdateExtcredits(cluster.ExternalId, member.QQ, long.Parse(M.Groups[1].Value), long.Parse(M.Groups[2].Value));
                            // NextMatch keeps scanning the string the first match ran on, so
                            // removing text from Message does not disturb the loop.
                            Message = Message.Replace(M.Value, "");
                            M = M.NextMatch();
                        }
                    }
                    // Only single-digit slots from [积分0] to [积分9] match. The credits record is
                    // loaded once, and only when at least one tag is present.
                    M = Regex.Match(Message, @"\[积分(\d)\]");
                    if (M.Success)
                    {
                        var ext = db.GetExtcredits(cluster.ExternalId, member.QQ);
                        while (M.Success)
                        {
                            // Replace swaps every copy of this exact tag, so a later match of the
                            // same tag finds nothing left to replace.
                            Message = Message.Replace(M.Value, ext.Get(long.Parse(M.Groups[1].Value)).ToString());
                            M = M.NextMatch();
                        }
                    }

                    // Only the first [禁言N] runs. Other mute tags with different numbers stay in
                    // the text. A number too large for uint makes uint.Parse throw.
                    M = Regex.Match(Message, @"\[禁言(\d+)\]");
                    if (M.Success)
                    {
                        Silenced(cluster.ExternalId, member.QQ, uint.Parse(M.Groups[1].Value));
                        Message = Message.Replace(M.Value, "");
                    }

                    // RemoveMember runs once even if the tag appears several times, because
                    // Replace then removes every copy.
                    M = Regex.Match(Message, @"\[踢人\]");
                    if (M.Success)
                    {
                        RemoveMember(cluster.ExternalId, member.QQ, false, false);
                        Message = Message.Replace(M.Value, "");
                    }

                    // The lookup key is member.Level as a string. With no matching entry, [等级]
                    // stays in the text.
                    if (cluster.levelname != null && member.Level.HasValue && cluster.levelname.ContainsKey(member.Level.ToString()))
                    {
                        Message = Message.Replace("[等级]", cluster.levelname[member.Level.ToString()].ToString());
                    }
                }

                // These tags need only a group, so they also work when no member is given.
                if (cluster != null)
                {
                    Match M = Regex.Match(Message, @"\[全体禁言\]");
                    if (M.Success)
                    {
                        SilencedALL(cluster.ExternalId, true);
                        Message = Message.Replace(M.Value, "");
                    }

                    // If both [全体禁言] and [取消全体禁言] appear, both calls run in this order, so the
                    // last state set is unmuted.
                    M = Regex.Match(Message, @"\[取消全体禁言\]");
                    if (M.Success)
                    {
                        SilencedALL(cluster.ExternalId, false);
                        Message = Message.Replace(M.Value, "");
                    }


                    Message = Message.Replace("[群名]", cluster.Name)
                        .Replace("[群公告]", cluster.Notice)
                        .Replace("[群号]", cluster.ExternalId.ToString())
                        .Replace("[群主]", cluster.Creator.ToString())
                        .Replace("[群人数]", cluster.members.Count.ToString());

                    // The bot's own entry in the member list supplies its card. If the bot is not
                    // listed, these two tags stay unreplaced.
                    var m = cluster.members.FirstOrDefault(t => t.QQ == User.QQ);
                    if (m != null)
                        Message = Message.Replace("[机器人名片]", m.Card).Replace("[机器人名片或昵称]", m.CardOrName);
                }
                if (member != null)
                {
                    Message = Message.Replace("[QQ]", member.QQ.ToString())
                        .Replace("[昵称]", member.Nick)
                        .Replace("[@QQ]", "[@" + member.QQ.ToString() + "]")
                        .Replace("[名片]", member.Card)
                        .Replace("[旧名片]", member.OldCard)
                        .Replace("[入群时间]", member.JoinTime.ToString())
                        .Replace("[最后发言时间]", member.LastTime.ToString())
                        .Replace("[积分]", member.Points.ToString())
                        .Replace("[Q龄]", member.QAge.ToString())
                        .Replace("[名片或昵称]", member.CardOrName);

                    // [昵称N] truncates the nickname to N characters. In "[昵称12]" (length 6),
                    // Substring(3, 2) gives "12". With nick "abcdef", [昵称3] becomes "abc", and any
                    // N larger than the nick length yields the whole nick.
                    Match M = Regex.Match(Message, @"\[昵称\d+\]");
                    while (M.Success)
                    {
                        // A digit run too long for int makes int.Parse throw, and the method falls
                        // into the catch.
                        int count = int.Parse(M.Value.Substring(3, M.Value.Length - 4));
                        if (count > member.Nick.Length) count = member.Nick.Length;
                        Message = Message.Replace(M.Value, member.Nick.Substring(0, count));
                        M = M.NextMatch();
                    }

                    // Tags already filled from the member, such as [昵称] and [名片或昵称], are gone by
                    // now. Member data therefore wins over the friend profile that the per-QQ
                    // overload would use.
                    Message = ReplaceVAL(Message, member.QQ);
                }

                // When member is set, the per-QQ overload has already run the general pass. This
                // call then finds those tags gone.
                return ReplaceVAL(Message);
            }
            catch (Exception ex)
            {
                QQLog.Error("变量替换失败", ex);
            }

            return Message;
        }

        /// <summary>
        /// Fills tags that need no user or group: random values, random emoji, line break, bot name
        /// and number, and the current date and time.
        /// </summary>
        public string ReplaceVAL(string Message)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Message)) return Message;
                // [随机数N] becomes Util.Random.Next(N), a value from 0 to N-1. N=0 gives 0, and a
                // number too large for int throws.
                Match M = Regex.Match(Message, @"\[随机数(\d+)\]");
                if (M.Success)
                {
                    while (M.Success)
                    {
                        // Replace swaps every copy of the matched tag at once. So "[随机数6][随机数6]"
                        // gets the same value twice, and the second match finds nothing left.
                        Message = Message.Replace(M.Value, Util.Random.Next(int.Parse(M.Groups[1].Value)).ToString());
                        M = M.NextMatch();
                    }
                }

                // DateTime.Now is read separately for each tag, so tags read across a second or
                // minute boundary can disagree.
                return Message.Replace("[随机符号表情]", GetRandomEmoji())
                    .Replace("[随机表情]", GetRandomFace())
                    .Replace("[换行]", "\n")
                    .Replace("[机器人昵称]", User.NickName)
                    .Replace("[机器人QQ]", User.QQ.ToString())
                    .Replace("[时间]", DateTime.Now.ToString())
                    .Replace("[年]", DateTime.Now.Year.ToString())
                    .Replace("[月]", DateTime.Now.Month.ToString())
                    .Replace("[日]", DateTime.Now.Day.ToString())
                    .Replace("[时]", DateTime.Now.Hour.ToString())
                    .Replace("[分]", DateTime.Now.Minute.ToString())
                    .Replace("[秒]", DateTime.Now.Second.ToString());
            }
            catch (Exception ex)
            {
                QQLog.Error("变量替换失败2", ex);
            }

            return Message;
        }

        /// <summary>
        /// Appends a trial notice with the product name and a random face when the span from
        /// FirstTime to EndTime is under 7 days. Null or whitespace input becomes empty first, so a
        /// whitespace-only message is reduced to just the notice.
        /// </summary>
        private string TallenorAd(string Message)
        {
            if (string.IsNullOrWhiteSpace(Message)) Message = string.Empty;
            if ((User.EndTime - User.FirstTime).TotalDays < 7)
                Message += string.Format("\n【{1}{0}试用版，购买后去除本消息{1}】", SoftOEM.Instance.SoftName, GetRandomFace());
            return Message;
        }

        /// <summary>
        /// Fills per-user tags for one QQ number, outside any group. Action tags run first ([赞] and
        /// credit updates), then profile data, which is fetched only when a matching tag is
        /// present. The general pass runs last.
        /// </summary>
        public string ReplaceVAL(string Message, uint QQ)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Message)) return Message;

                if (Message.Contains("[余额]"))
                {
                    var e = db.GetQQPay(QQ);
                    Message = Message.Replace("[余额]", e.Money.ToString("0.00"));
                }
                // Favorite(QQ, 10) is called once no matter how many [赞] tags there are, and all
                // of them are then removed.
                if (Message.Contains("[赞]"))
                {
                    Favorite(QQ, 10);
                    Message = Message.Replace("[赞]", "");
                }
                Match M;
                if (!string.IsNullOrWhiteSpace(Config.ExtcreditsVal))
                {
                    M = Regex.Match(Message, Config.ExtcreditsVal);
                    while (M.Success)
                    {
                        // Group id 0 stores credits for a user outside any group, separate from
                        // the records keyed by each group's ExternalId.
                        db.UpdateExtcredits(0, QQ, long.Parse(M.Groups[1].Value), long.Parse(M.Groups[2].Value));
                        Message = Message.Replace(M.Value, "");
                        M = M.NextMatch();
                    }
                }
                M = Regex.Match(Message, @"\[积分(\d)\]");
                if (M.Success)
                {
                    var ext = db.GetExtcredits(0, QQ);
                    while (M.Success)
                    {
                        Message = Message.Replace(M.Value, ext.Get(long.Parse(M.Groups[1].Value)).ToString());
                        M = M.NextMatch();
                    }
                }

                Message = Message.Replace("[QQ]", QQ.ToString());

                // The signature request is made only when the tag is present. If there is no
                // result or no signature, the tag stays in the text.
                if (Message.Contains("[个性签名]"))
                {
                    var list = GetSignature(new List<uint> { QQ }, 60000);
                    if (list != null && list.Count > 0 && list[0].Signature != null) Message = Message.Replace("[个性签名]", list[0].Signature.Sig);
                }
                
                // The friend lookup happens only when at least one profile tag is present. If
                // GetFriend returns null, all these tags stay in the text.
                if (Regex.IsMatch(Message, @"\[(市|省|名片或昵称|昵称|个人说明|性别|年龄|生肖|星座|故乡|所在地|电话|手机|主页|邮箱|地址|邮编|Q龄|姓名|英文名|职业|学历|学校)\]", RegexOptions.IgnoreCase))
                {
                    Friend friend = GetFriend(QQ);
                    if (friend != null)
                    {
                        if (!string.IsNullOrWhiteSpace(friend.Area))
                        {
                            // The area is split on spaces and hyphens. The last part fills [市] and
                            // the one before it fills [省], so "中国 广东 深圳" gives 深圳 and 广东.
                            string[] area = friend.Area.Split(" -".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                            if(area != null && area.Length > 0) Message = Message.Replace("[市]", area[area.Length - 1]);
                            if (area != null && area.Length > 1) Message = Message.Replace("[省]", area[area.Length - 2]);
                        }

                        // Fills whatever the area could not supply. A one-part area leaves [省] as
                        // 未知.
                        Message = Message.Replace("[市]", "未知");
                        Message = Message.Replace("[省]", "未知");

                        // [名片或昵称] gets the nickname here. An Age or QQAge value of 255 is shown as
                        // 保密 instead of the number.
                        Message = Message.Replace("[名片或昵称]", friend.NickName) 
                              .Replace("[昵称]", friend.NickName)
                              .Replace("[个人说明]", friend.Intro)
                              .Replace("[性别]", friend.Gender.ToString())
                              .Replace("[年龄]", friend.Age == 255 ? "保密" : friend.Age.ToString())
                              .Replace("[生肖]", friend.Shengxiao)
                              .Replace("[星座]", friend.Xingzuo)
                              .Replace("[故乡]", friend.Guxiang)
                              .Replace("[所在地]", friend.Area)
                              .Replace("[电话]", friend.Phone)
                              .Replace("[手机]", friend.Mobile)
                              .Replace("[主页]", friend.HomePage)
                              .Replace("[邮箱]", friend.Email)
                              .Replace("[地址]", friend.Address)
                              .Replace("[邮编]", friend.Zipcode)
                              .Replace("[Q龄]", friend.QQAge == 255 ? "保密" : friend.QQAge.ToString())
                              .Replace("[姓名]", friend.Name)
                              .Replace("[英文名]", friend.EnName)
                              .Replace("[职业]", friend.Work)
                              .Replace("[学历]", friend.Xueli)
                              .Replace("[学校]", friend.School);
                    }
                }

                // [头像N] becomes an image tag whose name is a GetQQFace URL. N is a single digit,
                // so GetQQFace always gets 0 to 9.
                M = Regex.Match(Message, @"\[头像(\d)\]");
                while (M.Success)
                {
                    Message = Message.Replace(M.Value, string.Format("[图片={0}/]", GetQQFace(QQ, int.Parse(M.Groups[1].Value))));
                    M = M.NextMatch();
                }

                return ReplaceVAL(Message);
            }
            catch (Exception ex)
            {
                QQLog.Error("变量替换失败1", ex);
            }
            return Message;
        }

        /// <summary>
        /// Resolves both paths to full form and requires fullName to start with the base folder
        /// plus one separator, ignoring case. For base "C:\d\Image", "C:\d\Image2\x" and
        /// "C:\d\Image\..\x" are refused. The folder itself is also refused because of the trailing
        /// separator. An empty base means the current directory.
        /// </summary>
        private static bool IsUnderFolder(string baseDir, string fullName)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(fullName).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        public string GetQQFace(uint QQ, int Type = 0)
        {
            string[] s = new string[] { 
                "http://q1.qlogo.cn/g?b=qq&nk={0}&s=40&t=1", 
                "http://q2.qlogo.cn/headimg_dl?bs=qq&dst_uin={0}&spec=100",
                "http://q4.qlogo.cn/g?b=qq&nk={0}&s=140",
                "http://qlogo4.store.qq.com/qzone/{0}/{0}/100"};
            // Types 0 to 3 pick their own template. Any larger Type, such as 4 to 9 from [头像N],
            // falls back to the first one.
            if (Type < s.Length)
            {
                return string.Format(s[Type], QQ);
            }

            return string.Format(s[0], QQ);
        }

        
        /// <summary>
        /// Requests a login jump URL with the bot's QQ, the hex ClientKey and a timestamp, and
        /// stores the resulting cookie container on User. It returns true only when a non-blank
        /// skey cookie for qq.com is found. Bkn and Gtk are then derived from that skey.
        /// </summary>
        public bool GetCookies()
        {
            try
            {
                using (HttpWebClient Client = new HttpWebClient())
                {
                    string url = string.Format("http://ptlogin2.qq.com/jump?ptlang=2052&clientuin={0}&clientkey={1}&u1=http%3A%2F%2Fqzone.qq.com&ADUIN={0}&ADSESSION={2}&ADTAG=CLIENT.QQ.5365_.0&ADPUBNO=26405",
                        User.QQ, Util.ToHex(User.ClientKey, string.Empty, "{0}"), Util.GetTimeSpan());

                    // The request is made for the cookies it sets. The response body plays no
                    // further part.
                    byte[] result = Client.DownloadData(url);
                    // The container is stored before the skey check, so User.Cookies is replaced
                    // even when the method returns false.
                    User.Cookies = Client.Cookies;

                    CookieCollection cookieCollection = User.Cookies.GetCookies(new System.Uri("http://qq.com"));

                    if (cookieCollection["skey"] != null)
                    {
                        string skey = cookieCollection["skey"].Value;
                        if (!string.IsNullOrWhiteSpace(skey))
                        {
                            User.Cookie0x1d["skey"] = skey;
                            User.Bkn = GetBkn(skey);
                            User.Gtk = GetGtk(skey);
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                QQLog.Error("获取skey失败", ex);
            }

            return false;
        }

        /// <summary>
        /// Uses QunKey instead of ClientKey and collects cookies from every domain through
        /// GetAllCookies. It stores the skey, the keys derived from it and p_skey on User.
        /// </summary>
        [Obsolete]
        public bool GetQunCookies()
        {
            try
            {
                string url = string.Format("https://ssl.ptlogin2.qq.com/jump?pt_clientver=5509&pt_src=1&keyindex=9&clientuin={0}&clientkey={1}&u1=http%3A%2F%2Fqun.qq.com%2Fmember.html%23gid%3D168209441",
                    User.QQ, Util.ToHex(User.QunKey), Util.GetTimeSpan());

                using (HttpWebClient Client = new HttpWebClient())
                {
                    byte[] result = Client.DownloadData(url);
                    User.Cookies = Client.Cookies;

                    // Merges cookies from all domains, because the jump can set them on hosts
                    // other than the one requested.
                    CookieCollection cc = GetAllCookies(Client.Cookies);
                    if (cc["skey"] != null && !string.IsNullOrWhiteSpace(cc["skey"].Value))
                    {
                        User.qun_skey = cc["skey"].Value;
                        User.QunBkn = GetBkn(cc["skey"].Value);
                        User.QunGtk = GetGtk(cc["skey"].Value);
                        User.qun_PskeyTest = cc["p_skey"].Value;
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                QQLog.Error("GetQunCookies", ex);
            }
            return false;
        }

        /// <summary>
        /// Gathers every cookie in the container across all domains by reading the non-public
        /// fields m_domainTable and m_list through reflection. This depends on those field names
        /// existing in the CookieContainer implementation in use. If they do not exist,
        /// InvokeMember throws.
        /// </summary>
        public static CookieCollection GetAllCookies(CookieContainer cc)
        {
            CookieCollection cookieCollection = new CookieCollection();
            Hashtable table = (Hashtable)cc.GetType().InvokeMember("m_domainTable", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, cc, new object[] { });
            foreach (object pathList in table.Values)
            {
                SortedList lstCookieCol = (SortedList)pathList.GetType().InvokeMember("m_list", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, pathList, new object[] { });
                foreach (CookieCollection colCookies in lstCookieCol.Values)
                    foreach (Cookie c in colCookies) cookieCollection.Add(c);
            }
            return cookieCollection;
        }
    }
}
