/*
 * Parses a 0x001D reply: a sub-command byte, one skipped byte, then a layout chosen by that byte.
 * Most layouts store keys, tokens, an HTTP endpoint or cookies straight onto user, so the result
 * lives in shared user state rather than on the packet. Some layouts are read and dropped, and
 * others read nothing at all.
 */
using System.Collections.Generic;
using System.Text;
using Robot.Framework.Utils;
using System.Collections.Concurrent;
using Robot.Framework.Entities;
using Ionic.Zlib;
using System.Net;
namespace Robot.Framework.Packets
{
	class x001dInPacket : InPacket
	{
        public byte SubCommand { get; set; }
		public x001dInPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer) { }
		public override void ParseBody()
		{
			ByteBuffer bodyBuffer = new ByteBuffer(this.Data);
            this.SubCommand = bodyBuffer.ReadByte();
            bodyBuffer.ReadByte();
            switch (SubCommand)
            {
                case 0x11:
                    // ClientKey takes every remaining byte.
                    this.user.ClientKey = bodyBuffer.ReadBytes(bodyBuffer.Remaining);
                    break;
                case 0x12:
                    this.user.x001dkey1 = bodyBuffer.ReadBytes(16);
                    this.user.x001dtoken1 = bodyBuffer.ReadToken();
                    break;
                case 32:
                case 33:
                case 34:
                    // Sub-commands 32 to 34 share one layout that is read and dropped: a 16-byte
                    // key, 12 bytes, a length-prefixed block and 4 bytes.
                    byte[] key1 = bodyBuffer.ReadBytes(16);
                    bodyBuffer.ReadBytes(12);
                    byte len = bodyBuffer.ReadByte();
                    bodyBuffer.ReadBytes(len);
                    bodyBuffer.ReadBytes(4);
                    break;
                case 0x25:
                    {
                        var unknown = bodyBuffer.ReadToken();
                        break;
                    }
                case 0x26:
                    {
                        this.user.HttpConnKey = bodyBuffer.ReadBytes(16);
                        bodyBuffer.ReadBytes(12);
                        byte tlen = bodyBuffer.ReadByte();
                        this.user.HttpConnToken = bodyBuffer.ReadBytes(tlen);
                        // The four bytes after the token form an IPv4 address paired with port 80.
                        // The endpoint is added to httpconnIP only when an equal one is not
                        // already listed.
                        IPEndPoint httpconn = new IPEndPoint(new IPAddress(bodyBuffer.ReadBytes(4)), 80);
                        if (!this.user.httpconnIP.Contains(httpconn)) this.user.httpconnIP.Add(httpconn);
                    }
                    break;
                case 0x31:
                    break;
                case 0x33://51
                    this.user.Cookie0x1d.Remove("skey");
                    this.user.Cookie0x1d.Add("skey", Encoding.UTF8.GetString(bodyBuffer.ReadToken()));
                    this.user.Cookie0x1d.Remove("p_skey");
                    this.user.Cookie0x1d.Add("p_skey", Encoding.UTF8.GetString(bodyBuffer.ReadToken()));
                    // After skey and p_skey, a two-byte count gives the number of name and value
                    // token pairs. Each name is removed before it is added, so the value from this
                    // packet takes the place of any earlier one.
                    ushort count = bodyBuffer.ReadUInt16();
                    for (int i = 0; i < count; i++)
                    { 
                        string name=Encoding.UTF8.GetString(bodyBuffer.ReadToken());
                        string value=Encoding.UTF8.GetString(bodyBuffer.ReadToken());
                        this.user.Cookie0x1d.Remove(name);
                        this.user.Cookie0x1d.Add(name,value);
                    }
                    break;
                case 0x34://52
                    break;
                default:
                    break;
            }
		}
	}
}
