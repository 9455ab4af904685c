/*
 * Parses the server's reply to the upload query that x0388OutPacket builds, uploads the file over
 * HTTP when needed, and then builds the message element for a picture or a voice clip. After
 * skipping the length-prefixed head, it decodes the protobuf body and branches on subcmd. In each
 * branch it tries the offered upload addresses in order and keeps the first one that accepts the
 * POST in up_ip and up_port. All file facts (data, name, size, md5, extension, dimensions) come
 * from the originating x0388OutPacket, so that packet's ReadFile must have run first. The HTTP
 * uploads run synchronously inside ParseBody.
 */
using System;
using System.Linq;
using System.Text;
using Robot.Framework.Utils;
using static im.msg.im_msg_head;
using im.cs.cmd0x388;
using System.Net;
using ProtoBuf.Meta;
using ProtoBuf;
namespace Robot.Framework.Packets
{
    /// <summary>
    /// Reply to 0x0388: u32 head length | u32 body length | head | protobuf cmd0x388.RspBody {2 subcmd; image (1): 3 [{4 file_exit, 6 [up_ip], 7 [up_port], 8 up_ukey, 9 fileid}]; voice (3): 5 [{5 [up_ip], 6 [up_port], 7 up_ukey, 8 fileid}]}.
    /// Once the file is uploaded (or already there), Element is the message element: image 03 | u16 len | fields u8 tag | u16 len | value (02 name, 04 fileid, 05 up_ip, 06 up_port, 07 type: 00 .png, 43 any other, 08, 09, 0A md5, 0B, 14, 15 width, 16 height, 18 size, 1C filetype, FF); voice 0A | u16 len | 02 name … FF token.
    /// </summary>
    class x0388InPacket : InPacket
    {
        /// <summary>
        /// Not assigned here; the subcommand that is acted on is read from the decoded reply.
        /// </summary>
        public byte SubCmd { get; set; }
        /// <summary>
        /// Stays null unless a branch below builds the element.
        /// </summary>
        public byte[] Element { get; set; }
        /// <summary>
        /// Zero until an upload POST returns without throwing; the image branch treats nonzero as
        /// proof of a successful upload.
        /// </summary>
        public uint up_ip { get; set; }
        public uint up_port { get; set; }
        public cmd0x388.RspBody cmd0x388_RspBody { get; set; }
        public x0388InPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer)
        {
        }

        public override void ParseBody()
        {
            // The request packet supplies the file bytes, name, md5, size, extension and
            // dimensions used for both the upload and the element.
            x0388OutPacket outPacket = OutPacket as x0388OutPacket;
            // sockBuffer collects the element being built, and readSockBuffer walks the received
            // reply.
            ByteBuffer sockBuffer = new ByteBuffer();
            ByteBuffer readSockBuffer = new ByteBuffer(Data);
            // The reply starts with two u32 lengths, the head's and then the body's, as in the
            // request framing.
            uint headLen = readSockBuffer.ReadUInt32();
            uint bodyLen = readSockBuffer.ReadUInt32();
            // The head is read only to move past it; nothing in it is used.
            byte[] head = readSockBuffer.ReadBytes(headLen);
            // A null result leaves Element null and up_ip zero.
            cmd0x388_RspBody = Util.PBDeserialize<cmd0x388.RspBody>(readSockBuffer.ReadBytes(bodyLen));
            if (cmd0x388_RspBody == null) return;
            // Only subcmd 1 and 3 are handled, so any other value leaves Element null.
            switch (cmd0x388_RspBody.subcmd)
            {
                case 1:
                    #region 图片
                    // Only the first try-upload entry is consulted; the request adds exactly one.
                    // When file_exit is true, the server already holds the file, and the element
                    // is built without any upload.
                    if (cmd0x388_RspBody.rpt_msg_tryup_img_rsp[0].file_exit == false)
                    {
                        // Without an upload key no URL can be formed, so no upload happens and
                        // up_ip stays zero.
                        if (cmd0x388_RspBody.rpt_msg_tryup_img_rsp[0].up_ukey != null)
                        {
                            // The key becomes one unbroken hex string, which is upper-cased when
                            // placed into the URL.
                            string ukey = Util.ToHex(cmd0x388_RspBody.rpt_msg_tryup_img_rsp[0].up_ukey, string.Empty, "{0}");
                            // rpt_up_port is indexed with the same i, so the port list is expected
                            // to line up entry for entry with the IP list.
                            for (int i = 0; i < cmd0x388_RspBody.rpt_msg_tryup_img_rsp[0].rpt_up_ip.Count; i++)
                            {
                                try
                                {
                                    // The URL carries the key, the file size, the bot's own QQ
                                    // number and ExternalId as the group code.
                                    string url = string.Format("http://{0}/cgi-bin/httpconn?htcmd=0x6ff0071&ver=5449&term=pc&ukey={1}&filesize={2}&range=0&uin={3}&groupcode={4}", new IPAddress(cmd0x388_RspBody.rpt_msg_tryup_img_rsp[0].rpt_up_ip[i]), ukey.ToUpper(), outPacket.size, client.User.QQ, outPacket.ExternalId);
                                    using (WebClient request = new HttpWebClient() { Timeout = 60 * 1000 })
                                    {
                                        request.Headers.Add("User-Agent", "QQClient");
                                        // UploadData throws on a failed request, so the two
                                        // assignments below run only after a successful POST.
                                        request.UploadData(new Uri(url), "POST", outPacket.FileData);
                                        up_ip = cmd0x388_RspBody.rpt_msg_tryup_img_rsp[0].rpt_up_ip[i];
                                        up_port = cmd0x388_RspBody.rpt_msg_tryup_img_rsp[0].rpt_up_port[i];
                                    }
                                    // Stops at the first address that took the upload.
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    // A failure is only logged, and the loop moves on to the next
                                    // address.
                                    Console.WriteLine(ex.Message);
                                    continue;
                                }
                            }
                        }
                    }
                    // No element when every upload address failed.
                    if (!outPacket.isLongMsg && (cmd0x388_RspBody.rpt_msg_tryup_img_rsp[0].file_exit || up_ip != 0))
                    {
                        // Writes tag 03 followed by a u16 placeholder, which is overwritten with
                        // the real length once every field is written.
                        sockBuffer.wb(0x03);
                        uint len_pos = sockBuffer.Position;
                        sockBuffer.Write((ushort)0);
                        sockBuffer.wb(0x02);
                        // The file name goes in as a length-prefixed UTF-8 value.
                        sockBuffer.WriteToken(Encoding.UTF8.GetBytes(outPacket.FileName));
                        sockBuffer.wb(0x04);
                        // wus(4) writes the u16 field length, 4 bytes, for each of the u32 values
                        // in fields 04, 05 and 06.
                        sockBuffer.wus(4);
                        // The cast to uint keeps only the low 32 bits of fileid in field 04.
                        sockBuffer.Write((uint)cmd0x388_RspBody.rpt_msg_tryup_img_rsp[0].fileid);
                        sockBuffer.wb(0x05);
                        sockBuffer.wus(4);
                        sockBuffer.Write(up_ip);
                        sockBuffer.wb(0x06);
                        sockBuffer.wus(4);
                        sockBuffer.Write(up_port);
                        sockBuffer.Write((byte)0x07);
                        sockBuffer.Write((ushort)0x01);
                        // The default label shares a body with ".jpg", so every extension other
                        // than ".png" writes 0x43.
                        switch (outPacket.ext)
                        {
                            case ".jpg":
                            default:
                                sockBuffer.Write((byte)0x43);
                                break;
                            case ".png":
                                sockBuffer.Write((byte)0x00);
                                break;
                        }
                        // Field 08 is empty, field 09 holds the single byte 01, and field 0A holds
                        // the md5 with its own length, 16 bytes for MD5.
                        sockBuffer.Write((byte)0x08);
                        sockBuffer.Write((ushort)0x00);
                        sockBuffer.Write((byte)0x09);
                        sockBuffer.Write((ushort)0x01);
                        sockBuffer.Write((byte)0x01);
                        sockBuffer.Write((byte)0x0A);
                        sockBuffer.Write((ushort)outPacket.md5.Length);
                        sockBuffer.Write(outPacket.md5);
                        sockBuffer.Write((byte)0x0B);
                        sockBuffer.Write((ushort)0x00);
                        sockBuffer.Write((byte)0x14);
                        sockBuffer.Write((ushort)0x04);
                        sockBuffer.Write(new byte[] { 0x11, 0x00, 0x00, 0x00 });
                        sockBuffer.Write((byte)0x15);
                        sockBuffer.Write((ushort)0x04);
                        // The width and height ints from ReadFile are cast to uint here.
                        sockBuffer.Write((uint)outPacket.width);
                        sockBuffer.Write((byte)0x16);
                        sockBuffer.Write((ushort)0x04);
                        sockBuffer.Write((uint)outPacket.height);
                        sockBuffer.Write((byte)0x18);
                        sockBuffer.Write((ushort)0x04);
                        // size is the byte length of FileData, set by ReadFile.
                        sockBuffer.Write(outPacket.size);
                        sockBuffer.wb(0x1c);
                        sockBuffer.wus(4);
                        // filetype is 1001 for ".png" and 1005 for ".jpg". Any other extension
                        // leaves it at its default of 0.
                        sockBuffer.Write(outPacket.filetype);
                        // The FF field is built in its own buffer so that its length can be
                        // patched before it is appended to the element.
                        ByteBuffer ffField = new ByteBuffer();
                        ffField.Write((byte)0xff);
                        uint ffLenPos = ffField.Position;
                        ffField.Write((ushort)0);
                        ffField.Write(new byte[] { 0x15, 0x36, 0x20, 0x39, 0x32, 0x6B, 0x41, 0x31 });
                        // The same extension byte as field 07 is repeated inside the FF field.
                        switch (outPacket.ext)
                        {
                            case ".jpg":
                            default:
                                ffField.Write((byte)0x43);
                                break;
                            case ".png":
                                ffField.Write((byte)0x00);
                                break;
                        }
                        // "X2" gives upper-case hex padded to at least two digits, so a fileid of
                        // 5 becomes "05" and 0x1A2B3C becomes "1A2B3C".
                        ffField.WriteUTF8String(cmd0x388_RspBody.rpt_msg_tryup_img_rsp[0].fileid.ToString("X2"));
                        ffField.WriteUTF8String(up_ip.ToString("X2"));
                        ffField.Write(new byte[] { 0x20, 0x20, 0x20, 0x20, 0x20, 0x20 });
                        ffField.Write(new byte[] { 0x35, 0x30 });
                        ffField.Write(new byte[] { 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20 });
                        // The file name goes in here as raw UTF-8 with no length prefix, unlike
                        // field 02.
                        ffField.Write(Encoding.UTF8.GetBytes(outPacket.FileName));
                        ffField.wb(0x41);
                        // Rewinds to the placeholder and overwrites it with the count of bytes
                        // after it. For example, with ffLenPos 1 and a buffer length of 60, it
                        // writes 60 - 1 - 2 = 57.
                        ffField.Position = ffLenPos;
                        ffField.Write((ushort)(ffField.Length - ffLenPos - 2));
                        sockBuffer.Write(ffField.ToArray());
                        // The outer length is patched the same way. len_pos is 1, just after tag
                        // 03, so a 120-byte element gets length 117.
                        sockBuffer.Position = len_pos;
                        sockBuffer.Write((ushort)(sockBuffer.Length - len_pos - 2));
                        Element = sockBuffer.ToArray();
                    }
                    break;
                #endregion
                #region 语音
                case 3:
                    #region 语音上传
                    // Unlike the image branch, there is no file_exit check here, so an upload is
                    // attempted whenever a key comes back.
                    if (cmd0x388_RspBody.rpt_msg_tryup_ptt_rsp[0].up_ukey != null)
                    {
                        string ukey = Util.ToHex(cmd0x388_RspBody.rpt_msg_tryup_ptt_rsp[0].up_ukey, string.Empty, "{0}");
                        for (int i = 0; i < cmd0x388_RspBody.rpt_msg_tryup_ptt_rsp[0].rpt_up_ip.Count; i++)
                        {
                            try
                            {
                                // The URL adds the file's md5 as hex, and the timeout is 30
                                // seconds instead of 60.
                                string url = string.Format("http://{0}/?ver=5449&ukey={1}&filesize={2}&filekey=&bmd5={3}&voice_codec=1", new IPAddress(cmd0x388_RspBody.rpt_msg_tryup_ptt_rsp[0].rpt_up_ip[i]), ukey.ToUpper(), outPacket.size, Util.ToHex(outPacket.md5, string.Empty, "{0}"));
                                using (WebClient request = new HttpWebClient() { Timeout = 30 * 1000 })
                                {
                                    request.Headers.Add("User-Agent", "QQClient");
                                    request.UploadData(new Uri(url), "POST", outPacket.FileData);
                                    up_ip = cmd0x388_RspBody.rpt_msg_tryup_ptt_rsp[0].rpt_up_ip[i];
                                    up_port = cmd0x388_RspBody.rpt_msg_tryup_ptt_rsp[0].rpt_up_port[i];
                                }
                                break;
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.Message);
                                continue;
                            }
                        }
                    }
                    #endregion
                    #region 语音送到
                    // This element is built whenever the message is not a long one, whether or not
                    // an upload succeeded.
                    if (!outPacket.isLongMsg)
                    {
                        // Tag 0A with a u16 length placeholder, patched at the end as in the image
                        // branch.
                        sockBuffer.Write((byte)0x0A);
                        uint len_pos = sockBuffer.Position;
                        sockBuffer.Write((ushort)0);
                        sockBuffer.Write((byte)0x02);
                        sockBuffer.WriteToken(Encoding.UTF8.GetBytes(outPacket.FileName));
                        // A fixed block follows the name, and nothing from the reply or the upload
                        // goes into it.
                        sockBuffer.Write(new byte[] { 0x04, 0x00, 0x04, 0x00, 0x00, 0x00, 0x00, 0x05, 0x00, 0x04, 0x00, 0x00,
                            0x00, 0x00, 0x06, 0x00, 0x04, 0x00, 0x00, 0x00, 0x00, 0x07, 0x00, 0x01, 0x00, 0x08, 0x00, 0x00, 0x09, 0x00, 0x01, 0x01, 0x0D, 0x00, 0x08, 0x00, 0x00, 0x00, 0x0B, 0x00, 0x00, 0x00, 0x01 });
                        // The FF payload is a fixed block, then the raw UTF-8 file name, then
                        // 0x41.
                        ByteBuffer ffField = new ByteBuffer();
                        ffField.Write(new byte[] { 0x16, 0x36, 0x20, 0x39, 0x32, 0x6B, 0x41, 0x31, 0x00, 0x20, 0x20, 0x20, 0x20,
                            0x20, 0x20, 0x20, 0x30, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x30, 0x20, 0x20, 0x20, 0x20,
                            0x20, 0x20, 0x20, 0x30, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20,
                            0x20, 0x20, 0x20 });
                        ffField.Write(Encoding.UTF8.GetBytes(outPacket.FileName));
                        ffField.Write((byte)0x41);
                        // WriteToken prefixes the payload with its length, so no manual patch is
                        // needed here, unlike the image branch.
                        sockBuffer.wb(0xFF);
                        sockBuffer.WriteToken(ffField.ToArray());
                        // Overwrites the placeholder with the byte count after it, counted the
                        // same way as for the image element.
                        sockBuffer.Position = len_pos;
                        sockBuffer.Write((ushort)(sockBuffer.Length - len_pos - 2));
                        Element = sockBuffer.ToArray();
                    }
                    #endregion
                    break;
                    #endregion
            }
        }
    }
}
