// Stand-in for the QQ server's file side and the Tencent hosts that serve files: download keys
// for images, voice and video, offline files (0x012B) and friend files (0x0129), uploads, the web
// login jump that sets the skey cookie, and avatars. Every address it hands out is 127.0.0.1:80.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ProtoBuf;
using Robot.Framework.Utils;

namespace QQServer
{
    public partial class Server
    {
        private static readonly byte[] WebIP = { 127, 0, 0, 1 };
        private const ushort WebPort = 80;
        /// <summary>Offline files with these endings are voice clips: the receiver gets the voice push.</summary>
        private static readonly string[] VoiceEndings = { ".amr", ".silk", ".slk" };

        private static byte[] Md5(byte[] b) => MD5.Create().ComputeHash(b);
        private static byte[] NewKey() => Guid.NewGuid().ToByteArray();
        /// <summary>The download address of a key in State.Files.</summary>
        private static string DownloadUrl(string key) => "http://127.0.0.1/?rkey=" + Hex(Utf8(key));

        /// <summary>0x0352 (protobuf {1 subcmd; 3 [{1 src_uin, 2 dst_uin, 3 file_resid}]}), sub 2: {1 subcmd; 3 [{6 [download URL]}]}, one entry per request entry, no URL for an unknown image or another receiver.</summary>
        private byte[] FriendImageUrls(Request r, byte[] body)
        {
            ImageRequest req = Serializer.Deserialize<ImageRequest>(new MemoryStream(body));
            ImageReply reply = new ImageReply { Sub = 2 };
            foreach (ImageUrlRequest q in req.Urls)
            {
                string key = "image/" + Encoding.UTF8.GetString(q.ResId ?? new byte[0]);
                ImageUrls urls = new ImageUrls();
                if (q.To == r.QQ && State.Files.ContainsKey(key)) urls.Original.Add(Utf8(DownloadUrl(key)));
                reply.Urls.Add(urls);
            }
            MemoryStream m = new MemoryStream();
            Serializer.Serialize(m, reply);
            return m.ToArray();
        }

        /// <summary>0x01B9 (u8 SubCmd | token(voice token = UTF-8 Guid)): 4-byte IP | u16 port | token(rkey), the clip at http://{IP}:{port}/?ver=5359&amp;rkey={HEX rkey}; 0.0.0.0, 0 and no key for an unknown clip or another receiver.</summary>
        [Handles(0x01B9)]
        private byte[] Voice(Request r)
        {
            r.Body.ReadByte();
            string guid = Encoding.UTF8.GetString(r.Body.ReadToken());
            SentFile f;
            if (!State.OfflineFiles.TryGetValue(guid, out f) || !f.Confirmed || f.To != r.QQ)
                return new ByteBuffer().Write(new byte[4]).Write((ushort)0).WriteToken(new byte[0]).ToArray();
            return new ByteBuffer().Write(WebIP).Write(WebPort).WriteToken(Utf8("offline/" + guid)).ToArray();
        }

        /// <summary>0x03FA (u32 7 | u32 n | 7 bytes | n bytes protobuf {4 {1 QQ, 2 RobotQQ, 5 token}}): u32 0 | u32 n | protobuf {4 {9 {10 [server], 11 url}}}, the url ending filetype=1004 (preview; 1003 the video); no urls for an unknown video.</summary>
        [Handles(0x03FA)]
        private byte[] Video(Request r)
        {
            uint head = r.Body.ReadUInt32(), length = r.Body.ReadUInt32();
            r.Body.ReadBytes(head);
            VideoRequest req = Serializer.Deserialize<VideoRequest>(new MemoryStream(r.Body.ReadBytes(length)));
            string key = "video/" + req.Request?.Token;
            VideoReply reply = new VideoReply { Cmd = req.Cmd, Body = new VideoReplyBody() };
            if (State.Files.ContainsKey(key + "/1004"))
                reply.Body.Urls = new VideoUrls { Servers = { "http://127.0.0.1" }, Url = "/?rkey=" + Hex(Utf8(key)) + "&filetype=1004" };
            MemoryStream m = new MemoryStream();
            Serializer.Serialize(m, reply);
            return new ByteBuffer().Write(0u).Write((uint)m.Length).Write(m.ToArray()).ToArray();
        }

        /// <summary>
        /// 0x0129 (u8 sub | u32 QQ | token(UTF-8 FileName) | u32 FileSize | token(md5)): u8 sub | 4-byte ServerIP | token(file token) | token(ukey) | token(rkey).
        /// Sub 01, sending FileName to QQ: a new ukey for the upload to ServerIP:80 (POST /?ver=5215&amp;ukey=…).
        /// Sub 02, fetching the FileName that QQ sent: the rkey for GET http://{ServerIP}/?ver=4789&amp;rkey={HEX rkey}, none when there is no such file.
        /// </summary>
        [Handles(0x0129)]
        private byte[] FriendFile(Request r)
        {
            byte sub = r.Body.ReadByte();
            uint qq = r.Body.ReadUInt32();
            string name = Encoding.UTF8.GetString(r.Body.ReadToken());
            r.Body.ReadUInt32();
            byte[] md5 = r.Body.ReadToken();
            ByteBuffer buf = new ByteBuffer().Write(sub).Write(WebIP);
            if (sub == 1)
            {
                byte[] ukey = NewKey();
                State.Uploads[Hex(ukey)] = new Upload { Target = string.Format("qqfile/{0}/{1}/{2}", r.QQ, qq, name), Md5 = md5 };
                return buf.WriteToken(NewKey()).WriteToken(ukey).WriteToken(new byte[0]).ToArray();
            }
            string key = string.Format("qqfile/{0}/{1}/{2}", qq, r.QQ, name);
            return buf.WriteToken(new byte[0]).WriteToken(new byte[0]).WriteToken(State.Files.ContainsKey(key) ? Utf8(key) : new byte[0]).ToArray();
        }

        /// <summary>
        /// 0x012B (u8 sub | u32 QQ | token(Key) | token(UTF-8 name) | token(md5) | token(UTF-8 Guid)): u8 ReplyCode | token(Key) | token(UTF-8 Guid) | 4-byte IP | u16 Port | token(upload token) | token(UTF-8 Message).
        /// Sub 06 (QQ, the receiver): a new Key. Sub 01 (that Key, name, md5): a Guid and a token for the upload to IP:80 (POST /?ver=5215&amp;ukey={HEX token}&amp;filekey={HEX md5}…).
        /// Sub 02 (QQ, Guid), once the upload is whole: "发送成功"; a voice clip also reaches QQ as the voice push
        /// (0x0017 kind 00D0: u16 0 | token() | u8 1 | u32 sender | token(UTF-8 name) | token(UTF-8 Guid)). Otherwise ReplyCode 1.
        /// </summary>
        [Handles(0x012B)]
        private byte[] OfflineFile(Request r)
        {
            byte sub = r.Body.ReadByte();
            uint qq = r.Body.ReadUInt32();
            byte[] key = r.Body.ReadToken();
            string name = Encoding.UTF8.GetString(r.Body.ReadToken());
            byte[] md5 = r.Body.ReadToken();
            string guid = Encoding.UTF8.GetString(r.Body.ReadToken());
            SentFile f;
            if (sub == 6 && State.Account(qq) != null)
            {
                r.Account.FileKeyTo = qq;
                return FileReply(0, r.Account.FileKey = NewKey(), "", new byte[4], 0, new byte[0], "");
            }
            if (sub == 1 && r.Account.FileKey != null && key.SequenceEqual(r.Account.FileKey))
            {
                guid = Guid.NewGuid().ToString("N");
                byte[] token = NewKey();
                State.OfflineFiles[guid] = new SentFile { From = r.QQ, To = r.Account.FileKeyTo, Name = name };
                State.Uploads[Hex(token)] = new Upload { Target = "offline/" + guid, Md5 = md5 };
                return FileReply(0, key, guid, WebIP, WebPort, token, "");
            }
            if (sub == 2 && State.OfflineFiles.TryGetValue(guid, out f) && f.From == r.QQ && f.To == qq && State.Files.ContainsKey("offline/" + guid))
            {
                f.Confirmed = true;
                if (VoiceEndings.Any(e => f.Name.EndsWith(e, StringComparison.OrdinalIgnoreCase)))
                    Push17(qq, r.QQ, 0x00D0, new ByteBuffer().Write((ushort)0).WriteToken(new byte[0]).Write((byte)1).Write(r.QQ)
                        .WriteToken(Utf8(f.Name)).WriteToken(Utf8(guid)).ToArray());
                return FileReply(0, new byte[0], guid, new byte[4], 0, new byte[0], "发送成功");
            }
            return FileReply(1, new byte[0], "", new byte[4], 0, new byte[0], "文件未上传");
        }

        private static byte[] FileReply(byte code, byte[] key, string guid, byte[] ip, ushort port, byte[] token, string message) =>
            new ByteBuffer().Write(code).WriteToken(key).WriteToken(Utf8(guid)).Write(ip).Write(port).WriteToken(token).WriteToken(Utf8(message)).ToArray();

        /// <summary>
        /// "/" on any host. GET ?rkey={HEX download key}[&amp;filetype=n]: that entry of State.Files (filetype
        /// appended to the key). On grouptalk.c2c.qq.com, GET ?rkey={HEX blob}: the group voice whose token
        /// the blob holds (17 bytes | u32 QQ | u8 | u8 n | n bytes token | …; the token holds the file name
        /// "{md5 as a Guid}.ext"). POST ?ukey={HEX}&amp;filekey={HEX md5}&amp;filesize=n [&amp;bmd5={HEX md5 of the
        /// block}] (Range: bytes=pos-): one block of an upload (a block of the whole file may leave filekey
        /// empty); the file lands in State.Files once whole with that MD5.
        /// </summary>
        [Serves("/")]
        private WebReply Root(WebRequestData r)
        {
            var q = r.Query;
            try
            {
                if (r.Method == "POST") return UploadBlock(r);
                string key;
                if (r.Url.Host == "grouptalk.c2c.qq.com")
                {
                    ByteBuffer blob = new ByteBuffer(State.FromHex(q["rkey"]));
                    blob.ReadBytes(17);
                    if (State.Account(blob.ReadUInt32()) == null) return new WebReply { Status = 403 };
                    blob.ReadByte();
                    string token = Encoding.UTF8.GetString(blob.ReadBytes(blob.ReadByte()));
                    key = "grouptalk/" + token.Substring(token.IndexOf('{') + 1, 36).Replace("-", "");
                }
                else key = Encoding.UTF8.GetString(State.FromHex(q["rkey"] ?? "")) + (q["filetype"] == null ? "" : "/" + q["filetype"]);
                return Stored(key);
            }
            catch (Exception)
            {
                return new WebReply { Status = 400 };
            }
        }

        /// <summary>An entry of State.Files, or 404.</summary>
        private WebReply Stored(string key)
        {
            byte[] data;
            return State.Files.TryGetValue(key, out data) ? new WebReply { ContentType = "application/octet-stream", Body = data } : new WebReply { Status = 404 };
        }

        private WebReply UploadBlock(WebRequestData r)
        {
            var q = r.Query;
            Upload up;
            if (!State.Uploads.TryGetValue(q["ukey"] ?? "", out up) || q["filekey"] != Hex(up.Md5) && q["bmd5"] != Hex(up.Md5)) return new WebReply { Status = 403 };
            if (q["bmd5"] != null && q["bmd5"] != Hex(Md5(r.Body))) return new WebReply { Status = 400 };
            string range;
            int pos = r.Headers.TryGetValue("Range", out range) ? int.Parse(range.Substring(6).TrimEnd('-')) : 0;
            if (up.Data == null) up.Data = new byte[int.Parse(q["filesize"])];
            if (pos + r.Body.Length > up.Data.Length) return new WebReply { Status = 416 };
            Buffer.BlockCopy(r.Body, 0, up.Data, pos, r.Body.Length);
            up.Received += r.Body.Length;
            if (up.Received >= up.Data.Length && Md5(up.Data).SequenceEqual(up.Md5))
            {
                State.Files[up.Target] = up.Data;
                State.Uploads.Remove(q["ukey"]);
            }
            return WebReply.Text("ok");
        }

        /// <summary>qun.qq.com/cgi/svr/chatimg/get?pic={name}&amp;gid={ExternalId}: the group image "group/{gid}/{name}".</summary>
        [Serves("qun.qq.com/cgi/svr/chatimg/get")]
        private WebReply GroupImage(WebRequestData r)
        {
            return Stored(string.Format("group/{0}/{1}", r.Query["gid"], r.Query["pic"]));
        }

        /// <summary>ptlogin2.qq.com/jump?clientuin={QQ}&amp;clientkey={HEX of the 0x001D sub 11 key}: sets the skey cookie (Skey) for qq.com; 403 for a wrong key.</summary>
        [Serves("ptlogin2.qq.com/jump")]
        private WebReply Jump(WebRequestData r)
        {
            uint qq;
            Account a = uint.TryParse(r.Query["clientuin"], out qq) ? State.Account(qq) : null;
            if (a == null || r.Query["clientkey"] != Hex(Utf8("clientkey" + qq))) return new WebReply { Status = 403 };
            WebReply reply = WebReply.Text("ok");
            reply.Headers["Set-Cookie"] = "skey=" + Skey(a) + "; Domain=qq.com; Path=/";
            return reply;
        }

        /// <summary>q1.qlogo.cn/g, q4.qlogo.cn/g (?nk={QQ}) and q2.qlogo.cn/headimg_dl (?dst_uin={QQ}): the avatar "face/{QQ}".</summary>
        [Serves("/g")]
        private WebReply Face(WebRequestData r)
        {
            return Stored("face/" + (r.Query["nk"] ?? r.Query["dst_uin"]));
        }

        [Serves("/headimg_dl")]
        private WebReply Face2(WebRequestData r) => Face(r);

        [ProtoContract]
        private class ImageRequest
        {
            [ProtoMember(1)] public uint Sub { get; set; }
            [ProtoMember(3)] public List<ImageUrlRequest> Urls { get; set; } = new List<ImageUrlRequest>();
        }

        [ProtoContract]
        private class ImageUrlRequest
        {
            [ProtoMember(1)] public long From { get; set; }
            [ProtoMember(2)] public long To { get; set; }
            [ProtoMember(3)] public byte[] ResId { get; set; }
        }

        [ProtoContract]
        private class ImageReply
        {
            [ProtoMember(1)] public uint Sub { get; set; }
            [ProtoMember(3)] public List<ImageUrls> Urls { get; set; } = new List<ImageUrls>();
        }

        [ProtoContract]
        private class ImageUrls
        {
            [ProtoMember(6)] public List<byte[]> Original { get; set; } = new List<byte[]>();
        }

        [ProtoContract]
        private class VideoRequest
        {
            [ProtoMember(1)] public uint Cmd { get; set; }
            [ProtoMember(4)] public VideoRequestBody Request { get; set; }
        }

        [ProtoContract]
        private class VideoRequestBody
        {
            [ProtoMember(1)] public uint QQ { get; set; }
            [ProtoMember(2)] public uint RobotQQ { get; set; }
            [ProtoMember(5)] public string Token { get; set; }
        }

        [ProtoContract]
        private class VideoReply
        {
            [ProtoMember(1)] public uint Cmd { get; set; }
            [ProtoMember(4)] public VideoReplyBody Body { get; set; }
        }

        [ProtoContract]
        private class VideoReplyBody
        {
            [ProtoMember(9)] public VideoUrls Urls { get; set; }
        }

        [ProtoContract]
        private class VideoUrls
        {
            [ProtoMember(10)] public List<string> Servers { get; set; } = new List<string>();
            [ProtoMember(11)] public string Url { get; set; }
        }
    }
}
