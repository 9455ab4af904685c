/*
 * Builds the 0x0388 request that asks the server whether a picture (SubCmd 1) or a voice clip
 * (SubCmd 3) must be uploaded, and carries the file facts that x0388InPacket later needs. A caller
 * sets uri, SubCmd and ExternalId, then calls ReadFile, which loads the bytes and fills in md5,
 * ext, size, filetype, FileName and the image dimensions. PutBody then frames a protobuf CS head
 * and a protobuf ReqBody behind two u32 lengths. GetCache is a separate path that wraps a file
 * already stored under Temp as tag 03 plus a length-prefixed value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static im.msg.im_msg_body;
using Robot.Framework.Utils;
using im.cs.cmd0x388;
using System.Drawing;
using static im.msg.im_msg_head;
using System.IO;
namespace Robot.Framework.Packets
{
    class x0388OutPacket : OutPacket
    {
        public byte SubCmd { get; set; }
        /// <summary>
        /// Sent as group_code in the request and as groupcode in the image upload URL.
        /// </summary>
        public uint ExternalId { get; set; }

        /// <summary>
        /// Null until ReadFile succeeds in reading, and PutBody sends an empty body while it is
        /// null.
        /// </summary>
        public byte[] FileData { get; set; }
        public string uri { get; set; }
        public string ext { get; set; }
        public byte[] md5 { get; set; }
        public uint size { get; set; }
        /// <summary>
        /// Set only by ReadFile: 1001 for ".png", 1005 for ".jpg", and otherwise whatever it held
        /// before, 0 initially.
        /// </summary>
        public uint filetype { get; private set; }
        public string FileName { get; set; }
        public int width { get; set; }
        public int height { get; set; }
        public Image img { get; set; }
        /// <summary>
        /// The reply reads this to skip building Element.
        /// </summary>
        public bool isLongMsg { get; set; }
        public x0388OutPacket(QQClient client) : base(client, QQCommand.Command0388)
        {
        }
        /// <summary>
        /// 从Temp目录读取缓存图片
        /// </summary>
        /// <returns></returns>
        public byte[] GetCache()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(uri))
                    return null;
                // Only the last path segment of uri is used to look up the cached copy.
                string fileName = Path.GetFileName(uri);
                if (string.IsNullOrWhiteSpace(fileName) || fileName.Contains("?"))
                    return null;
                String filePath = Path.Combine(Util.MapPath(@"Temp", true), fileName);
                if (System.IO.File.Exists(filePath))
                {
                    var res = System.IO.File.ReadAllBytes(filePath);
                    if (res != null && res.Length > 0)
                        return new ByteBuffer().Write((byte)0x03).WriteToken(res).ToArray();
                }
            }
            catch (Exception)
            {

            }
            return null;
        }
        /// <summary>
        /// Returns true whenever no exception occurs, including when the data comes back empty, in
        /// which case only FileData changes. Returns false for an empty uri or any thrown
        /// exception.
        /// </summary>
        public bool ReadFile()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(uri))
                    return false;
                // An http or https uri is downloaded, a rooted path is read directly, and a
                // relative path is resolved under the Image folder for SubCmd 1 and under Audio
                // for every other value.
                if (uri.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) || uri.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase))
                {
                    FileData = new HttpWebClient().DownloadData(uri);
                }
                else if (Path.IsPathRooted(uri))
                    FileData = System.IO.File.ReadAllBytes(uri);
                else
                {
                    string path = Path.GetFullPath(Path.Combine(Util.MapPath("Image", true), uri));

                    FileData = SubCmd == 0x01 ? System.IO.File.ReadAllBytes(path) : System.IO.File.ReadAllBytes(Path.GetFullPath(Path.Combine(Util.MapPath("Audio", true), uri)));
                }
                if (FileData != null && FileData.Length > 0)
                {
                    using (var hash = System.Security.Cryptography.MD5.Create())
                        md5 = hash.ComputeHash(FileData);
                    ext = Path.GetExtension(uri);
                    // A query string is cut off before the length is judged.
                    if (ext.Contains("?"))
                        ext = ext.Substring(0, ext.IndexOf('?'));
                    // Extensions longer than four characters, counting the dot, fall back to
                    // ".jpg": ".jpeg" has five and becomes ".jpg".
                    if (string.IsNullOrWhiteSpace(ext) || ext.Length > 4)
                        ext = ".jpg";
                    // The comparison is case-sensitive, so ".PNG" matches neither case and leaves
                    // filetype unchanged.
                    switch (ext)
                    {
                        case ".png":
                            filetype = 1001;
                            break;
                        case ".jpg":
                            filetype = 1005;
                            break;
                    }
                    size = (uint)FileData.Length;
                    // The 32 hex digits of the MD5 parse as a Guid, giving names like
                    // "{00010203-0405-0607-0809-0A0B0C0D0E0F}.jpg".
                    FileName = string.Format("{{{0}}}{1}", Guid.Parse(Util.ToHex(md5, "", "{0}")).ToString().ToUpper(), ext);
                    // Data that Image.FromStream cannot read makes ReadFile return false, with
                    // FileData, md5, size and FileName already filled in.
                    img = Image.FromStream(new System.IO.MemoryStream(FileData));
                    width = img.Width;
                    height = img.Height;
                }
                return true;
            }
            catch
            {
            }
            return false;
        }
        public override byte[] PutBody()
        {
            if (FileData == null)
                return new byte[0];

            cmd0x388.ReqBody reqBody = null;

            byte[] ip = new byte[client.User.ClientIP.Length];
            client.User.ClientIP.CopyTo(ip, 0);
            Array.Reverse(ip, 0, ip.Length);
            Head cs_head = new Head()
            {
                head_type = 1,
                msg_cs_head = new CSHead()
            };
            cs_head.msg_cs_head.pc_client_ip = BitConverter.ToUInt32(ip, 0);
            cs_head.msg_cs_head.pc_client_type = 1;

            // A SubCmd other than 1 or 3 leaves reqBody null and the head's subcmd unset.
            switch (SubCmd)
            {
                case 0x01:
                    #region 图片
                    {
                        // The MD5 hex is stripped of its separators and encoded as UTF-16: 32
                        // characters become 64 bytes, which are cut to 26 bytes, the first 13
                        // characters.
                        byte[] filename = Encoding.Unicode.GetBytes(Util.ToHex(md5, "", "{0} ").Replace(" ", ""));
                        cs_head.msg_cs_head.subcmd = 0x01;
                        reqBody = new cmd0x388.ReqBody()
                        {
                            subcmd = 0x01,
                            rpt_msg_tryup_img_req = new System.Collections.Generic.List<cmd0x388.TryUpImgReq>()
                        };
                        reqBody.rpt_msg_tryup_img_req.Add(new cmd0x388.TryUpImgReq()
                        {
                            group_code = ExternalId,
                            src_uin = user.QQ,
                            file_md5 = md5,
                            file_size = this.size,
                            file_name = filename.Length > 26 ? filename.Take(26).ToArray() : filename,
                            src_term = 1,
                            bu_type = 1,
                            pic_width = (uint)width,
                            pic_height = (uint)height,
                            pic_type = filetype == 1001 ? 2u : 4u,
                            build_ver = System.Text.Encoding.UTF8.GetBytes(QQGlobal.dwPubNo.ToString()),
                            app_pic_type = 3,
                        });
                    }
                    break;
                #endregion
                case 0x03:
                    #region 语音
                    {
                        byte[] filename = Encoding.Unicode.GetBytes(Util.ToHex(md5, "", "{0} ").Replace(" ", ""));
                        cs_head.msg_cs_head.subcmd = 0x03;
                        reqBody = new cmd0x388.ReqBody()
                        {
                            subcmd = 0x03,
                            rpt_msg_tryup_ptt_req = new List<cmd0x388.TryUpPttReq>(),
                        };
                        reqBody.rpt_msg_tryup_ptt_req.Add(new cmd0x388.TryUpPttReq()
                        {
                            group_code = ExternalId,
                            src_uin = user.QQ,
                            file_md5 = md5,
                            file_size = this.size,
                            file_name = filename.Length > 26 ? filename.Take(26).ToArray() : filename,
                            src_term = 1,
                            bu_type = 3,
                            build_ver = System.Text.Encoding.UTF8.GetBytes(QQGlobal.dwPubNo.ToString()),
                            inner_ip = 1,
                            voice_length = 11,
                            new_up_chan = true,
                            codec = 1,
                        });
                    }
                    break;
                    #endregion
            }
            byte[] cs_head_bytes = Util.PBSerialize<Head>(cs_head);
            byte[] reqBody_bytes = Util.PBSerialize<cmd0x388.ReqBody>(reqBody);
            ByteBuffer sockBuffer = new ByteBuffer();
            // Framing: u32 head length, u32 body length, then both protobuf blobs, which the reply
            // parser mirrors.
            sockBuffer.Write((uint)cs_head_bytes.Length);
            sockBuffer.Write((uint)reqBody_bytes.Length);
            sockBuffer.Write(cs_head_bytes);
            sockBuffer.Write(reqBody_bytes);
            return sockBuffer.ToArray();
        }
        /// <summary>
        /// A 19-byte head: three fixed bytes, the client type, the public number and two zero u32s.
        /// </summary>
        public override byte[] BuildHead()
        {
            return new ByteBuffer().Write(new byte[]{
                    0x04, 0x00, 0x00
                }).Write(QQGlobal.dwClientType)
                .Write(QQGlobal.dwPubNo).Write((uint)0)
                .Write((uint)0).ToArray();
        }
    }
}
