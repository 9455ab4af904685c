using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Robot.Framework.Utils;
using im.cs.cmd0x352;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 好友图片的回复。Body: protobuf cmd0x352.RspBody {1 subcmd; subcmd 1: 2 rpt_msg_tryup_img_rsp = [{5 file_exit, 7 rpt_up_ip (uint, as new IPAddress(uint) reads it), 9 up_ukey, 10 up_resid}]; subcmd 2: 3 rpt_msg_getimg_url_rsp = [{6 rpt_original_down_url = UTF-8 download URLs}]}. When subcmd 1 says the file is not there yet, the image is POSTed to http://{up_ip}/cgi-bin/httpconn?htcmd=0x6ff0070&ver=5449&term=pc&ukey={HEX(up_ukey)}&filesize={n}&range=0&uin={own QQ} (first address that takes it).
	/// </summary>
	internal class x0352InPacket : InPacket
	{
		/// <summary>
		/// 图片消息元素：06 | token(02 | token(UTF-8 FileName) | 04 | token(up_resid))
		/// </summary>
		public byte[] ImageCode { get; set; }
		/// <summary>
		/// 下载地址（2）
		/// </summary>
		public List<string> Urls { get; set; }
		public global::im.cs.cmd0x352.cmd0x352.RspBody cmd0x352_RspBody { get; set; }

		public x0352InPacket(QQClient client, OutPacket outPacket, byte[] data)
			: base(client, outPacket, data)
		{
		}

		public override void ParseBody()
		{
			x0352OutPacket outPacket = OutPacket as x0352OutPacket;
			cmd0x352_RspBody = Util.PBDeserialize<cmd0x352.RspBody>(Data);
			if (cmd0x352_RspBody == null) return;
			switch (cmd0x352_RspBody.subcmd)
			{
				case 1:
					{
						cmd0x352.TryUpImgRsp rsp = cmd0x352_RspBody.rpt_msg_tryup_img_rsp[0];
						// Uploaded over HTTP as x0388InPacket uploads a group image.
						if (rsp.file_exit == false && rsp.up_ukey != null)
						{
							string ukey = Util.ToHex(rsp.up_ukey, string.Empty, "{0}");
							for (int i = 0; i < rsp.rpt_up_ip.Count; i++)
							{
								try
								{
									string url = string.Format("http://{0}/cgi-bin/httpconn?htcmd=0x6ff0070&ver=5449&term=pc&ukey={1}&filesize={2}&range=0&uin={3}", new IPAddress(rsp.rpt_up_ip[i]), ukey.ToUpper(), outPacket.FileData.Length, client.User.QQ);
									using (WebClient request = new HttpWebClient() { Timeout = 60 * 1000 })
									{
										request.Headers.Add("User-Agent", "QQClient");
										request.UploadData(new Uri(url), "POST", outPacket.FileData);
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
						if (!outPacket.isLongMsg)
						{
							byte[] image = new ByteBuffer()
								.Write((byte)0x02).WriteToken(Encoding.UTF8.GetBytes(outPacket.FileName))
								.Write((byte)0x04).WriteToken(rsp.up_resid)
								.ToArray();
							ImageCode = new ByteBuffer().Write((byte)0x06).WriteToken(image).ToArray();
						}
					}
					break;
				case 2:
					Urls = cmd0x352_RspBody.rpt_msg_getimg_url_rsp[0].rpt_original_down_url.Select(u => Encoding.UTF8.GetString(u)).ToList();
					break;
			}
		}
	}
}
