using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using QQServer;
using Robot.Framework;
using Robot.Framework.Packets;
using Robot.Framework.Utils;
using Xunit;

namespace Robot.Tests
{
    public class FileTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly List<string> made = new List<string>();

        public FileTests() { Directory.CreateDirectory(Path.Combine(root, "dir")); }

        /// <summary>A unique file name; its copies in the folders the code writes to are removed afterwards.</summary>
        private string Name(string ext)
        {
            string name = Guid.NewGuid().ToString("N") + ext;
            foreach (string dir in new[] { Path.GetTempPath(), Util.MapPath(), Util.MapPath("Image"), Util.MapPath("Audio"), Util.MapPath("Video") })
                made.Add(Path.Combine(dir, name));
            made.Add(Path.Combine(Util.MapPath("Video"), Path.ChangeExtension(name, ".png")));
            return name;
        }

        private static byte[] Bytes(string s) => Encoding.UTF8.GetBytes(s);

        private static int Fetches(StandIn s)
        {
            lock (s.Server.WebRequests) return s.Server.WebRequests.Count(w => w.Method == "GET" && w.Url.Host != "ptlogin2.qq.com");
        }

        public void Dispose()
        {
            made.ForEach(File.Delete);
            Directory.Delete(root, true);
        }

        /// <summary>Each [图片=…/] tag is fetched once, by each of the four image entry points (those with a folder save under a given name).</summary>
        [Theory]
        [InlineData("cluster")]
        [InlineData("group")]
        [InlineData("qq")]
        [InlineData("qqdir")]
        public void ImagesDownloadEachTagOnce(string form)
        {
            using (var standIn = new StandIn().Web())
            {
                QQClient a = standIn.Login(10001);
                string[] names = { Name(".jpg"), Name(".png") };
                foreach (string n in names)
                {
                    // A friend's image comes as a token file in the temp folder, written when the message arrived.
                    if (form.StartsWith("qq")) File.WriteAllText(Path.Combine(Path.GetTempPath(), n), "res" + n);
                    standIn.Server.State.Files[(form.StartsWith("qq") ? "image/res" : "group/200001/") + n] = Bytes(n);
                }
                string msg = string.Format("[图片={0}/]，[图片={1}/]", names[0], names[1]);
                bool named = form == "group" || form == "qqdir";
                string dir = named ? Path.Combine(root, "dir") : Util.MapPath("Image");
                Func<int> download = () => form == "cluster" ? a.DownloadClusterImages(200001, msg) : form == "group" ? a.DownloadGroupImages(200001, msg, dir, "pic")
                    : form == "qq" ? a.DownloadQQImages(10002, msg) : a.DownloadQQImages(10002, msg, dir, "pic");

                Assert.Equal(2, download());
                foreach (string n in names) Assert.Equal(Bytes(n), File.ReadAllBytes(Path.Combine(dir, named ? "pic" + Path.GetExtension(n) : n)));
                int fetches = Fetches(standIn);
                Assert.Equal(2, download());
                Assert.Equal(fetches, Fetches(standIn));
            }
        }

        /// <summary>
        /// Before any request: a name that leaves the folder is refused although a file waits there,
        /// and an existing file counts as fetched (no server here, so any request would fail).
        /// </summary>
        [Theory]
        [InlineData("cluster", "Image")]
        [InlineData("group", null)]
        [InlineData("qq", "Image")]
        [InlineData("qqdir", null)]
        [InlineData("audio", "Audio")]
        [InlineData("groupaudio", "Audio")]
        [InlineData("video", "Video")]
        public void DownloadsStayInTheirFolderAndKeepExistingFiles(string form, string folder)
        {
            QQClient a = Program.CreateClient(10001, "password");
            string dir = folder == null ? Path.Combine(root, "dir") : Util.MapPath(folder);
            Func<string, bool> download = n => form == "cluster" ? a.DownloadClusterImage(200001, n) : form == "group" ? a.DownloadGroupImage(200001, n, dir)
                : form == "qq" ? a.DownloadQQImage(10002, n) : form == "qqdir" ? a.DownloadQQImage(10002, n, dir)
                : form == "audio" ? a.DownloadQQAudio(10002, n) : form == "groupaudio" ? a.DownloadClusterAudio(200001, n) : a.DownloadClusterVideo(n);
            string outside = Name(".mp4"), inside = Name(".mp4");
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(dir), outside), "");
            File.WriteAllText(Path.Combine(dir, inside), "");

            Assert.False(download("../" + outside));
            Assert.True(download(inside));
        }

        /// <summary>
        /// A voice clip sent as an offline file (key, announcement with MD5, upload, confirmation)
        /// reaches the friend as [声音=…/], and the friend downloads it into Audio.
        /// </summary>
        [Fact]
        public void VoiceSentAsOfflineFileIsHeardAndDownloaded()
        {
            using (var standIn = new StandIn().Web())
            {
                QQClient alice = standIn.Login(10001), bob = standIn.Login(10002);
                string heard = null, name = Name(".amr");
                bob.ReceiveNormalIM += (s, e) => { if (e.QQ == 10001) heard = e.Message; };
                File.WriteAllBytes(Path.Combine(root, name), Bytes("clip " + name));
                alice.Config.SendAudio = true;

                // Its last step, the offline-file message (0x00CD), is answered by the messages stand-in.
                Task.Run(() => alice.SendAudio(10002, Path.Combine(root, name)));
                StandIn.Until(() => heard != null);

                Assert.Equal("[声音=" + name + "/]", heard);
                Assert.Equal(1, bob.DownloadQQAudios(10001, heard));
                Assert.Equal(Bytes("clip " + name), File.ReadAllBytes(Path.Combine(Util.MapPath("Audio"), name)));
            }
        }

        /// <summary>Group video (preview and video) comes from its token file.</summary>
        [Fact]
        public void GroupVideoDownload()
        {
            using (var standIn = new StandIn().Web())
            {
                QQClient a = standIn.Login(10001);
                string video = Name(".mp4"), token = Guid.NewGuid().ToString("N");
                File.WriteAllBytes(Path.Combine(Path.GetTempPath(), video), Util.PBSerialize(new x03faOutPacket.GetVideo
                {
                    Request = new x03faOutPacket.GetVideoRequest { Category = 0, QQ = 10002, RobotQQ = 10001, token = token }
                }));
                var files = standIn.Server.State.Files;
                files["video/" + token + "/1004"] = Bytes("preview");
                files["video/" + token + "/1003"] = Bytes("video");

                Assert.Equal(1, a.DownloadClusterVideos("[视频=" + video + "/]"));
                Assert.Equal(Bytes("preview"), File.ReadAllBytes(Path.Combine(Util.MapPath("Video"), Path.ChangeExtension(video, ".png"))));
                Assert.Equal(Bytes("video"), File.ReadAllBytes(Path.Combine(Util.MapPath("Video"), video)));
            }
        }

        /// <summary>
        /// 0x0129: the upload keeps the first tokens of a file, and gives null for one missing from Image;
        /// the download lands in Image, never overwrites, and never writes a name that leaves the folder.
        /// </summary>
        [Fact]
        public void FriendFileKeepsOneTokenAndDownloadsIntoImage()
        {
            using (var standIn = new StandIn().Web())
            {
                QQClient alice = standIn.Login(10001), bob = standIn.Login(10002);
                string name = Name(".jpg"), image = Path.Combine(Util.MapPath("Image"), name);
                File.WriteAllBytes(image, Bytes("picture " + name));
                QQFile first = new QQFile(alice, 10002, name), second = new QQFile(alice, 10002, name);
                Assert.Null(new QQFile(alice, 10002, Name(".jpg")).Upload(5000));
                Assert.NotNull(first.Upload(5000));
                Assert.NotNull(second.Upload(5000));
                Assert.NotEqual(first.ukey, second.ukey);
                Assert.Equal(first.ukey, Util.ToHex(Assert.Single(alice.User.QQFileTokens).UploadKey, "", "{0}"));
                File.Delete(image);
                standIn.Server.State.Files["qqfile/10001/10002/../" + name] = Bytes("outside");
                MethodInfo download = typeof(QQClient).GetMethod("DownloadQQFile", BindingFlags.Instance | BindingFlags.NonPublic);

                download.Invoke(bob, new object[] { "[图片=" + name + "/][图片=../" + name + "/]", 10001u });
                StandIn.Until(() => Fetches(standIn) == 2 && File.ReadAllBytes(image).SequenceEqual(Bytes("picture " + name)));
                File.WriteAllBytes(image, Bytes("mine"));
                download.Invoke(bob, new object[] { "[图片=" + name + "/]", 10001u });
                StandIn.Until(() => Fetches(standIn) == 3);
                Thread.Sleep(200);

                Assert.Equal(Bytes("mine"), File.ReadAllBytes(image));
                Assert.False(File.Exists(Path.Combine(Util.MapPath(), name)));
            }
        }

        /// <summary>
        /// The client key opens the web login, whose skey cookie gives Bkn and Gtk; a wrong key gets
        /// none. The https group login can't reach the stand-in. Avatar URLs reach the avatar, its
        /// response kept by the web client.
        /// </summary>
        [Fact]
        public void WebKeysComeFromTheClientKey()
        {
            using (var standIn = new StandIn().Web())
            {
                QQClient a = standIn.Login(10001);
                StandIn.Until(() => a.User.ClientKey != null);
                string skey = Server.Skey(standIn.Server.State.Account(10001));
                int bkn = 5381;
                foreach (char c in skey) bkn += (bkn << 5) + c;

                Assert.True(a.GetCookies());
                Assert.Equal(skey, a.User.Cookies.GetCookies(new Uri("http://qq.com"))["skey"].Value);
                Assert.Equal(bkn & 0x7fffffff, a.User.Bkn);
                Assert.Equal(a.User.Bkn.ToString(), a.User.Gtk);
                Assert.False(a.GetQunCookies());
                a.User.ClientKey = Bytes("other");
                Assert.False(a.GetCookies());

                standIn.Server.State.Files["face/10002"] = Bytes("face");
                foreach (int type in new[] { 0, 1, 2, 9 })
                {
                    var wc = new HttpWebClient();
                    Assert.Equal(Bytes("face"), wc.DownloadData(a.GetQQFace(10002, type)));
                    Assert.Equal(4, wc.response.ContentLength);
                }
            }
        }
    }
}
