/*
 * Base for request/response exchanges over HTTP. A subclass sets cmd in its constructor and
 * overrides BuildBody and ParseBody; Post is the only entry point. Post encrypts the body with
 * User.HttpConnKey and frames it between 0x28 and 0x29 with both block lengths and a plain
 * protobuf head from BuildHead. It posts the frame to each address in User.httpconnIP in turn,
 * then unpacks the reply in the same layout, decrypts its body into RespData and lets ParseBody
 * read it. The static HTTPCONNIndex is shared by every instance and every user.
 */
using Robot.Framework.Utils;
using ProtoBuf;
using System;
using System.Linq;
using System.Text;
using System.Net;

namespace Robot.Framework.HTTPCONN
{
    class HttpConn
    {
        /// <summary>
        /// Request counter shared across all instances; each BuildHead takes the current value and
        /// then increments it, so the first head carries 0.
        /// </summary>
        static uint HTTPCONNIndex;

        public uint cmd { get; set; }
        public byte[] ReqData { get; set; }
        public byte[] RespData { get; set; }
        public QQUser User { get; set; }

        public HttpConn(QQUser User)
        {
            this.User = User;
        }

        /// <summary>
        /// Each call uses up one index value, so Post calls it once per request, after the body has
        /// been encrypted.
        /// </summary>
        internal byte[] BuildHead()
        {
            var PB = new HeadRequest
            {
                Version = 0x04,
                Info = new HeadInfo
                {
                    QQ = User.QQ,
                    AppId = 0x6FF,
                    Cmd = cmd,
                    Index = HTTPCONNIndex++,
                    ClientVersion = 0x15BB,
                    Flag7 = 0x10101,
                    Flag8 = 0x68A1,
                    Flag17 = 0x0001,
                    token = User.HttpConnToken,
                    Flag19 = 0x00,
                    Flag24 = 0x00,
                    Device = new HeadDeviceInfo
                    {
                        DeviceType = 0x58A,
                        Flag2 = 0x00,
                    },

                },
                Cookie = new HeadCookie
                {
                    Type = 0x01,
                    Skey = User.Cookie0x1d["skey"],
                },
            };
            return Util.PBSerialize(PB);
        }

        [ProtoContract]
        internal class HeadRequest
        {
            [ProtoMember(1)]
            public byte Version { get; set; }

            [ProtoMember(4)]
            public HeadInfo Info { get; set; }

            [ProtoMember(6)]
            public HeadCookie Cookie { get; set; }
        }

        [ProtoContract]
        internal class HeadInfo
        {
            [ProtoMember(1)]
            public uint QQ { get; set; }
            [ProtoMember(2)]
            public uint AppId { get; set; }
            [ProtoMember(3)]
            public uint Cmd { get; set; }
            /// <summary>
            /// IsRequired makes protobuf-net write the field even when it holds 0, as it does for
            /// the first request; default values are otherwise left out.
            /// </summary>
            [ProtoMember(4, IsRequired = true)]
            public uint Index { get; set; }
            [ProtoMember(5)]
            public uint ClientVersion { get; set; }
            [ProtoMember(7)]
            public uint Flag7 { get; set; }
            [ProtoMember(8)]
            public uint Flag8 { get; set; }
            [ProtoMember(17)]
            public uint Flag17 { get; set; }
            [ProtoMember(18)]
            public byte[] token { get; set; }
            [ProtoMember(19, IsRequired = true)]
            public uint Flag19 { get; set; }
            [ProtoMember(24, IsRequired = true)]
            public uint Flag24 { get; set; }

            [ProtoMember(25, IsRequired = true)]
            public HeadDeviceInfo Device { get; set; }

        }

        [ProtoContract]
        internal class HeadDeviceInfo
        {
            [ProtoMember(1)]
            public uint DeviceType { get; set; }

            [ProtoMember(2, IsRequired = true)]
            public uint Flag2 { get; set; }
        }

        [ProtoContract]
        internal class HeadCookie
        {
            [ProtoMember(1)]
            public uint Type { get; set; }
            [ProtoMember(2)]
            public string Skey { get; set; }
        }


        /// <summary>
        /// The base returns null, which makes Post return false before anything is sent; every
        /// subclass must override this.
        /// </summary>
        internal virtual byte[] BuildBody()
        {
            return null;
        }

        internal virtual bool ParseBody()
        {
            return false;
        }

        /// <summary>
        /// Returns true only if a server replied, the reply body decrypted, and the subclass's
        /// ParseBody accepted it; any earlier failure returns false and leaves ParseBody uncalled.
        /// </summary>
        internal bool Post()
        {
            var DataBlock = BuildBody();
            if(DataBlock == null) return false;

            var BodyBlock = new Crypter().Encrypt(DataBlock, User.HttpConnKey);

            var HeadBlock = BuildHead();
            var RequestData = new ByteBuffer();
            // Frame layout is 0x28, head length, body length, head, body, 0x29. Example: a 30-byte
            // head and a 48-byte body give 1 + 4 + 4 + 30 + 48 + 1 = 88 bytes.
            RequestData.wb(0x28);
            RequestData.Write((UInt32)HeadBlock.Length);
            RequestData.Write((UInt32)BodyBlock.Length);
            RequestData.Write(HeadBlock);
            RequestData.Write(BodyBlock);
            RequestData.wb(0x29);
            byte[] Response = null;
            // Addresses are tried in order; an exception from one is swallowed so the next is
            // tried, and the loop stops at the first non-null response.
            foreach(var ip in User.httpconnIP)
            {
                try
                {
                    var url = string.Format("http://{0}/cgi-bin/httpconn", ip.Address);
                    using(var wc = new HttpWebClient())
                    {
                        wc.Headers.Add("Accept", "*/*");
                        wc.Headers.Add("User-Agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1)");
                        wc.Headers.Add("Accept-Encoding", "gzip, deflate");
                        wc.Headers.Add("Cache-Control", "no-cache");

                        wc.Headers.Add("Content-Type", "application/octet-stream");
                        Response = wc.UploadData(url, RequestData.ToArray());
                        if(Response != null)
                        {
                            break;
                        }
                    }

                }
                catch
                {

                }
            }
            // Reached when every address failed or the list was empty.
            if(Response == null) return false;

            RequestData = new ByteBuffer(Response);
            // The leading flag and the head block are read only to move past them; only the body
            // is used.
            var flag = RequestData.ReadByte();
            var HeadBlockLen = RequestData.ReadUInt32();
            var BodyBlockLen = RequestData.ReadUInt32();
            RequestData.ReadBytes(HeadBlockLen);
            BodyBlock = RequestData.ReadBytes(BodyBlockLen);
            // If ReadBytes gives back null for the body, the request fails without a decrypt
            // attempt.
            if(BodyBlock == null) return false;


            // The reply body is decrypted with the same key that encrypted the request.
            RespData = new Crypter().Decrypt(BodyBlock, User.HttpConnKey);
            if(RespData == null) return false;

            return ParseBody();
        }
    }
}
