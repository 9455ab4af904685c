using System.Collections.Generic;
using System.Text;
using Robot.Framework.Utils;
using im.cs.cmd0x352;

namespace Robot.Framework.Packets
{
	/// <summary>
	/// 好友图片：1上传申请，2取下载地址。Body: protobuf cmd0x352.ReqBody {1 subcmd; subcmd 1: 2 rpt_msg_tryup_img_req = [{1 src_uin = own QQ, 2 dst_uin = ReceiveQQ, 3 file_id = 0, 4 file_md5 = md5, 5 file_size = FileData length, 6 file_name = UTF-8 FileName, 9 inner_ip = 0, 14 pic_width = width, 15 pic_height = height}]; subcmd 2: 3 rpt_msg_getimg_url_req = [{1 src_uin = FromQQ, 2 dst_uin = own QQ, 3 file_resid = UTF-8 token}]}.
	/// </summary>
	internal class x0352OutPacket : OutPacket
	{
		public byte subcmd { get; set; }
		/// <summary>
		/// 接收方QQ（上传）
		/// </summary>
		public uint ReceiveQQ { get; set; }
		/// <summary>
		/// 图片路径或网址（上传）
		/// </summary>
		public string uri { get; set; }
		public bool isLongMsg { get; set; }
		/// <summary>
		/// 发送方QQ（下载）
		/// </summary>
		public uint FromQQ { get; set; }
		/// <summary>
		/// 图片消息中的res_id（下载）
		/// </summary>
		public string token { get; set; }

		public byte[] FileData { get; set; }
		public byte[] md5 { get; set; }
		public int width { get; set; }
		public int height { get; set; }
		/// <summary>
		/// {md5 Guid}.ext, as x0388OutPacket names an image
		/// </summary>
		public string FileName { get; set; }

		public x0352OutPacket(QQClient client)
			: base(client, QQCommand.Command0352)
		{
		}

		/// <summary>
		/// Reads the image exactly as a group image is read: x0388OutPacket holds that code.
		/// </summary>
		public bool ReadFile()
		{
			x0388OutPacket file = new x0388OutPacket(client) { SubCmd = 0x01, uri = uri };
			if (!file.ReadFile())
				return false;
			FileData = file.FileData;
			md5 = file.md5;
			width = file.width;
			height = file.height;
			FileName = file.FileName;
			return true;
		}

		public override byte[] PutBody()
		{
			cmd0x352.ReqBody reqBody = new cmd0x352.ReqBody() { subcmd = subcmd };
			switch (subcmd)
			{
				case 1:
					reqBody.rpt_msg_tryup_img_req = new List<cmd0x352.TryUpImgReq>();
					reqBody.rpt_msg_tryup_img_req.Add(new cmd0x352.TryUpImgReq()
					{
						src_uin = user.QQ,
						dst_uin = ReceiveQQ,
						file_md5 = md5,
						file_size = FileData.Length,
						file_name = Encoding.UTF8.GetBytes(FileName),
						pic_width = (uint)width,
						pic_height = (uint)height
					});
					break;
				case 2:
					reqBody.rpt_msg_getimg_url_req = new List<cmd0x352.GetImgUrlReq>();
					reqBody.rpt_msg_getimg_url_req.Add(new cmd0x352.GetImgUrlReq()
					{
						src_uin = FromQQ,
						dst_uin = user.QQ,
						file_resid = Encoding.UTF8.GetBytes(token)
					});
					break;
			}
			return Util.PBSerialize<cmd0x352.ReqBody>(reqBody);
		}
	}
}
