/*
 * Uploads an image file from the Image folder. Upload first asks the server, through a protocol
 * request, for an upload key, a server address and a file token. It then opens a TCP connection on
 * port 80 and posts the file in HTTP chunks. Sending and receiving run asynchronously: each server
 * reply triggers the next chunk until the buffer is drained. At that point Success is set and the
 * reset event releases the thread waiting in Upload. On success Upload returns an encoded record
 * holding the file name, size, token and MD5; otherwise it returns null.
 */
using Org.Mentalis.Network.ProxySocket;
using Robot.Framework.Packets;
using Robot.Framework.Utils;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Robot.Framework
{
    internal class QQFile
    {
        private uint FileSize;
        private byte[] FileData;
        /// <summary>
        /// Counts the chunks sent. Only the chunk sent while this is 0 is limited in size.
        /// </summary>
        private ushort BlockIndex = 0;
        /// <summary>
        /// 10240-byte receive buffer. A reply is only checked for a non-zero length and is never
        /// parsed.
        /// </summary>
        private byte[] receiveBuf = new byte[1024 * 10];
        private bool Success;
        /// <summary>
        /// Read cursor over the file bytes. Its Position and Remaining values drive the chunking
        /// and the Range header.
        /// </summary>
        private ByteBuffer buf;
        private ProxySocket socket;
        private QQClient client;
        private QQUser user;

        public AutoResetEvent reset { get; set; }

        public IPAddress ServerIP { get; set; }

        public string ukey { get; set; }

        public string FileName { get; set; }

        public byte[] FileToken { get; set; }

        public byte[] md5 { get; set; }

        public uint QQ { get; set; }

        /// <summary>
        /// If the file is missing under the Image folder, the constructor returns early and leaves
        /// the client, data and buffer fields null, so a later Upload returns null.
        /// </summary>
        public QQFile(QQClient client, uint QQ, string FileName)
        {
            string dir = Util.MapPath("Image", true);
            string file = Path.Combine(dir, FileName);
            if (!File.Exists(file)) return;
            this.FileData = File.ReadAllBytes(file);
            this.FileSize = (uint)FileData.Length;
            this.md5 = MD5.Create().ComputeHash(FileData);
            this.buf = new ByteBuffer(FileData);
            this.Success = false;
            this.client = client;
            this.user = client.User;
            this.QQ = QQ;
            this.FileName = FileName;
        }

        /// <summary>
        /// Returns the encoded image record only if the whole file was acknowledged within TimeOut
        /// milliseconds. It returns null when the file is missing, the server reply is missing or
        /// the wait times out.
        /// </summary>
        public byte[] Upload(int TimeOut)
        {
            // FileData is null when the constructor did not find the file.
            if (FileData == null) return null;
            // Created before anything is sent, so the receive callback always has an event to set.
            reset = new AutoResetEvent(false);
            x0129OutPacket p = new x0129OutPacket(client)
            {
                SubCommand = x0129SubCommand.UploadToken,
                FileName = this.FileName,
                FileSize = this.FileSize,
                md5 = this.md5,
                QQ = this.QQ
            };
            // Waits up to 60 seconds for the token reply. A missing reply, or a reply of another
            // packet type, ends the upload with null.
            x0129InPacket p0129 = client.Send(p, 60 * 1000) as x0129InPacket;
            if (p0129 == null) return null;

            this.ServerIP = p0129.ServerIP;
            // The upload key travels as hex text in the query string.
            this.ukey = Util.ToHex(p0129.UploadKey, string.Empty, "{0}");
            this.FileToken = p0129.FileToken;

            //receive data
            socket = new ProxySocket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Connect(ServerIP, 80);
            // Receiving starts before the first chunk is sent, so the server's first reply has a
            // pending read to land in.
            BeginDataReceive(socket);

            //send file data
            Send();

            // The outcome is judged by Success, which only the receive callback sets, not by
            // WaitOne's return value. On a timeout Success stays false, so the method closes the
            // socket and returns null.
            reset.WaitOne(TimeOut);
            socket.Close();
            if (Success)
            {
                ByteBuffer body = new ByteBuffer();
                // The record is a 0x06 byte followed by the sub-record, which is written through
                // WriteToken.
                body.Write((byte)0x06);
                {
                    ByteBuffer subbody = new ByteBuffer();
                    subbody.Write((byte)0x02);
                    byte[] filename = Encoding.UTF8.GetBytes(FileName);
                    subbody.WriteToken(filename);

                    subbody.Write(new byte[] { 0x03, 0x00, 0x04 }); //子包标志
                    subbody.Write(FileSize);          //文件大小
                    subbody.Write((byte)0x04);        //子包标志
                    subbody.WriteToken(FileToken);
                    subbody.Write(new byte[] { 0x14, 0x00, 0x04, 0x00, 0x00, 0x00, 0x00 });
                    subbody.Write(new byte[] { 0xFF, 0x00, 0x63, 0x16, 0x20, 0x20, 0x39, 0x39, 0x31, 0x30, 0x20, 0x38, 0x38, 0x31, 0x44, 0x42 });
                    // The size is right-aligned in a 10-character field. For example, 5120 becomes
                    // six spaces followed by "5120".
                    subbody.WriteUTF8String(string.Format("{0,10}", FileSize));
                    subbody.Write((byte)0x65);
                    subbody.WriteUTF8String(Util.ToHex(md5, "", "{0}"));
                    // GetExtension keeps the leading dot, so "a.png" contributes ".png".
                    subbody.WriteUTF8String(System.IO.Path.GetExtension(FileName));
                    subbody.Write((byte)0x66);
                    subbody.Write(FileToken);
                    subbody.Write((byte)0x41);

                    body.WriteToken(subbody.ToArray());
                }
                return body.ToArray();
            }
            return null;
        }

        #region Private Methods
        private void BeginDataReceive(ProxySocket socket)
        {
            if (socket != null && socket.Connected)
            {
                this.receiveBuf.Initialize();
                socket.BeginReceive(this.receiveBuf, 0, receiveBuf.Length
                    , SocketFlags.None, new AsyncCallback(EndDataReceive), socket);
            }
        }

        /// <summary>
        /// Any non-empty reply counts as acknowledgement of the previous chunk. The decoded text in
        /// receive is never inspected. A zero-length reply sends nothing, but a new read is still
        /// started while the socket stays connected.
        /// </summary>
        private void EndDataReceive(IAsyncResult ar)
        {
            if (socket != null && socket.Connected)
            {
                int length = this.socket.EndReceive(ar);
                if (length > 0)
                {
                    string receive = Encoding.UTF8.GetString(receiveBuf, 0, length);
                    // For example, with a 5000-byte file the first post carries 1000 bytes. After
                    // the first reply, Remaining is 4000, so the second post carries the rest.
                    // After the second reply, Remaining is 0 and Success is set.
                    if (this.buf.Remaining != 0)
                    {
                        Send();
                    }
                    else
                    {
                        Success = true;
                        reset.Set();
                    }
                }
                this.BeginDataReceive(this.socket);
            }
        }

        private void Send()
        {
            if (this.socket != null && this.socket.Connected)
            {
                // pos is captured before reading, so the Range header names the chunk's starting
                // offset: 0 for the first chunk, 1000 for the second.
                uint pos = this.buf.Position;
                // The first chunk takes at most 1000 bytes, and any later chunk takes all
                // remaining bytes. So a file needs at most two posts, and a file of 1000 bytes or
                // less needs one.
                byte[] body = (BlockIndex++ == 0 ? this.buf.ReadBytes(Math.Min(1000u, this.buf.Remaining)) : this.buf.ReadBytes(this.buf.Remaining));
                // bmd5 hashes this chunk only, while filekey carries the MD5 of the whole file.
                string bmd5 = Util.ToHex(MD5.Create().ComputeHash(body), string.Empty, "{0}");
                string header = string.Format("POST /?ver=5215&ukey={0}&filekey={1}&filesize={2}&bmd5={3} HTTP/1.1\r\nUser-Agent: QQClient\r\nHost: {4}\r\nConnection: Keep-Alive\r\nContent-Length: {5}\r\nRange: bytes={6}-\r\n\r\n"
                     , new object[] { ukey, Util.ToHex(md5, "", "{0}"), FileSize, bmd5, ServerIP, body.Length, pos });

                byte[] sendBytes = new ByteBuffer().WriteUTF8String(header).Write(body).ToArray();
                // No state object is passed because EndSend works on the socket field.
                this.socket.BeginSend(sendBytes, 0, sendBytes.Length, SocketFlags.None, new AsyncCallback(EndSend), null);
            }
        }

        private void EndSend(IAsyncResult ar)
        {
            if (this.socket != null && this.socket.Connected)
            {
                this.socket.EndSend(ar);
            }
        }
        #endregion
    }
}
