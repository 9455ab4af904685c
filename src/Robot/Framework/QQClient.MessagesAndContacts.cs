/*
 * Implements the client's outgoing operations: group audio, discussion-group and temporary-chat
 * messages, admin notices and email, and account, friend, group and discussion-group requests.
 * Many methods build an out-packet, pass it to Send with a 60000 ms timeout and cast the reply to
 * the expected in-packet type, treating null as failure. A few instead call connect.Send, wait on
 * the packet's reset event and then read its InPacket. The message senders run the same gates
 * before sending: a per-feature Config switch, the SleepTime hours, the StartSleep window after
 * User.LoginTime, and a QueueSend delay taken under lockSend. Friend and group lookups check User
 * caches before asking the server and add fetched results to the cache. JoinCluster blocks on
 * VerifyCode.reset until SendVerifyCode supplies the code the user typed in answer to the
 * VerifyImage event.
 */
#region Using directives

using Ionic.Zip;
using Robot.Framework.Entities;
using Robot.Framework.Net;
using Robot.Framework.Packets;
using Robot.Framework.SDK;
using Robot.Framework.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
#endregion

namespace Robot.Framework
{
	public sealed partial class QQClient
	{
        /// <summary>
		/// 发送群语音
		/// </summary>
		/// <param name="cluster">群</param>
		/// <param name="Uri">语音路径</param>
		/// <returns>返回发送结果</returns>
		public string SendClusterAudio(Cluster cluster, string Uri)
        {
            // The try covers the whole send. Any exception is logged with QQLog.Error and becomes
            // the failure string at the end, while each check below returns its own refusal text.
            try
            {

                //============================
                //参数验证
                //============================
                if (cluster == null || cluster.ExternalId == 0 || string.IsNullOrWhiteSpace(Uri))
                {
                    // A cluster whose ExternalId is 0 counts as missing, just like a null cluster
                    // or a blank path.
                    return "禁止发送空消息";
                }

                //============================
                //状态检测
                //============================
                if (!Config.SendClusterMessage)
                {
                    return "禁止发送群消息";
                }

                //============================
                //状态检测
                //============================
                if (Config.SleepTime.Contains(DateTime.Now.Hour))
                {
                    // DateTime.Now.Hour runs from 0 to 23, so each entry blocks a whole hour. With
                    // SleepTime holding 2, any call from 02:00:00 to 02:59:59 is refused.
                    return "当前设置为不发消息时间，如需发送消息，请进入机器人设置页修改“不发消息时间”";
                }

                //============================
                //启动休眠
                //============================
                if (Config.StartSleep > 0 && User.LoginTime.AddSeconds(Config.StartSleep) > DateTime.Now)
                {
                    // StartSleep counts seconds after User.LoginTime. With a login at 10:00:00 and
                    // StartSleep 30, a call at 10:00:20 is refused and one at 10:00:31 goes on.
                    return string.Format("启动休眠{0}秒", Config.StartSleep);
                }

                //============================
                //发送前休眠
                //============================
                if (Config.QueueSend > 0)
                {
                    // The sleep happens while lockSend is held, so concurrent senders wait their
                    // turn. With QueueSend 500 and three threads arriving together, the third
                    // leaves the lock after about 1500 ms, since Thread.Sleep takes milliseconds.
                    lock (lockSend)
                    {
                        Thread.Sleep(Config.QueueSend);
                    }
                }

                // Stays null until one of the two upload paths returns the audio element that
                // becomes the message body.
                byte[] element = null;

                //============================
                //数据包
                //============================
                x0388OutPacket p = new x0388OutPacket(this)
                {
                    SubCmd = 0x03,
                    ExternalId = cluster.ExternalId,
                    uri = Uri
                };

                // When ReadFile returns false, FileData is never inspected and the path goes
                // straight to the GroupAudio fallback.
                if (p.ReadFile())
                {
                    if (p.FileData.Length > 16)
                    {
                        // Only a file longer than 16 bytes goes through this upload path; a
                        // shorter one, a failed read, or a reply without Element leaves element
                        // null, and the GroupAudio upload below is tried instead.
                        x0388InPacket InPacket = Send(p, 60000) as x0388InPacket;
                        if (InPacket != null)
                        {
                            if (InPacket.Element != null) element = InPacket.Element;
                        }
                    }
                }

                // The fallback upload is keyed by the internal ClusterId rather than ExternalId,
                // and it waits 30000 ms instead of 60000.
                if (element == null)
                {
                    GroupAudio gAudio = new GroupAudio(this, cluster.ClusterId, Uri);
                    element = gAudio.Upload(30000);
                }

                if (element != null)
                {
                    // Audio always goes out as a single fragment: TotalFragments 1, sequence 0,
                    // the whole element as the bytes, and a null FontStyle.
                    uint uMessageId = User.MessageId;
                    ClusterIM Msg = new ClusterIM(this)
                    {
                        TotalFragments = 1,
                        FragmentSequence = 0,
                        MessageBytes = element
                    };

                    GroupMessageOutPacket OutPacket = new GroupMessageOutPacket(this)
                    {
                        ClusterId = cluster.ClusterId,
                        ClusterMessage = Msg,
                        MessageId = uMessageId,
                        FontStyle = null
                    };

                    // The packet is handed to connect.Send without waiting for a reply, so the
                    // success string only means the packet was passed to the connection.
                    connect.Send(OutPacket);
                    Thread.Sleep(50);
                }
                else
                {
                    // Reached when neither upload path produced an element.
                    return "无效的声音文件";
                }

                return "发送成功";
            }
            catch (Exception e)
            {
                QQLog.Error("发QQ群送消息", e);
            }
            return "发送失败";

        }

		/// <summary>
		/// Passes 0 as the QQ value that ReplaceVAL and NormalIM.GetFragments receive.
		/// </summary>
		public string SendSubjectMessage(uint ClusterId, string Message, FontStyle FontStyle = null)
		{
			return SendSubjectMessage(ClusterId, 0, Message, FontStyle);
		}

		/// <summary>
		/// 发送讨论组消息
		/// </summary>
		/// <param name="ClusterId">讨论组标识</param>
		/// <param name="Message">待发送的消息</param>
		/// <param name="FontStyle">字体样式,传null使用默认的字体样式</param>
		/// <returns>返回发送结果</returns>
		public string SendSubjectMessage(uint ClusterId, uint QQ, string Message, FontStyle FontStyle = null)
		{
			try
			{
				//============================
				//参数验证
				//============================
				if(ClusterId == 0 || string.IsNullOrWhiteSpace(Message))
				{
					// A ClusterId of 0 or a blank message is refused before any Config check.
					return "禁止发送空消息";
				}

				//============================
				//状态检测
				//============================
				if(!Config.SendSubjectMessage)
				{
					return "禁止发送讨论组消息";
				}

				//============================
				//状态检测
				//============================
				if(Config.SleepTime.Contains(DateTime.Now.Hour))
				{
					return "当前设置为不发消息时间，如需发送消息，请进入机器人设置页修改“不发消息时间”";
				}

				//============================
				//启动休眠
				//============================
				if(Config.StartSleep > 0 && DateTime.Now < User.LoginTime.AddSeconds(Config.StartSleep))
				{
					return string.Format("启动休眠{0}秒", Config.StartSleep);
				}

				//============================
				//发送前休眠
				//============================
				if(Config.QueueSend > 0)
				{
					// Shares lockSend with the other senders, so group, audio and temp sends all
					// queue behind one another.
					lock(lockSend)
					{
						Thread.Sleep(Config.QueueSend);
					}
				}

				bool IsGBK = false;

				//============================
				//替换特殊变量
				//============================
				Message = ReplaceVAL(Message, QQ);

				List<byte[]> Fragments;

				// Payloads that look like an XML <msg> document or a JSON object are framed as
				// they are. Only plain text goes through TallenorAd and the UBB splitting.
				if(Message.TrimStart().StartsWith("<?xml") && Message.TrimEnd().EndsWith("</msg>"))
				{
					// Both tests must hold after trimming. A string that starts with "<?xml" but
					// does not end with "</msg>" falls through to the plain-text branch.
					Fragments = ClusterIM.GetXMLFragments(Message);
				}
				else if(Message.TrimStart().StartsWith("{") && Message.TrimEnd().EndsWith("}"))
				{
					// Only the first and last non-whitespace characters are checked, so plain text
					// such as "{hi}" is also framed as JSON.
					Fragments = ClusterIM.GetJSONFragments(Message);
				}
				else
				{
					// TallenorAd runs before SplitUBB, so its output is what gets split into UBB
					// parts.
					Message = TallenorAd(Message);
					string[] Message_Split = SplitUBB(Message);
					Fragments = NormalIM.GetFragments(this, Message_Split, QQ, out IsGBK);
				}

				//============================
				uint MessageId = User.MessageId;

				//============================
				//发送
				//============================
				for(byte i = 0; i < Fragments.Count; i++)
				{
					// Every fragment carries the same MessageId, read once before the loop, and
					// differs only by sequence. For example, 3 fragments go out with
					// FragmentSequence 0, 1 and 2, each with TotalFragments 3. Both the index and
					// TotalFragments are bytes.
					ClusterIM Msg = new ClusterIM(this)
					{
						TotalFragments = (byte)Fragments.Count,
						FragmentSequence = i,
						MessageBytes = Fragments[i]
					};

					ClusterMessageOutPacket OutPacket = new ClusterMessageOutPacket(this)
					{
						ClusterId = ClusterId,
						ClusterMessage = Msg,
						MessageId = MessageId,
						FontStyle = FontStyle
					};

					//============================
					//发送
					//============================
					connect.Send(OutPacket);
				}

				// Reached once every fragment has been handed to connect.Send; no reply is
				// awaited.
				Thread.Sleep(50);
				return "发送成功";
			}
			catch(Exception e)
			{
				QQLog.Error("发送讨论组消息", e);
			}
			return "发送失败";
		}

		/// <summary>
		/// 发送临时消息
		/// </summary>
		/// <param name="ExternalId">稙号</param>
		/// <param name="Receive">临时对话对象QQ号</param>
		/// <param name="Message">消息</param>
		/// <param name="FontStyle">字体样式</param>
		/// <returns></returns>
		public string SendTempMessage(uint ExternalId, uint Receive, string Message, FontStyle FontStyle = null)
		{
			// ExternalId 0 delegates to the overload without group context, where the admin
			// exemption below does not apply. Unlike the group senders, neither temp overload has
			// a try/catch, so exceptions reach the caller.
			if(ExternalId == 0) return SendTempMessage(Receive, Message, FontStyle);

            // Numbers in Config.AdminQQs may still receive temp messages when SendTempMessage is
            // off.
            if(!Config.SendTempMessage && !Config.AdminQQs.Contains(Receive)) return "禁止发送临时对话消息";
			
			if(Config.SleepTime.Contains(DateTime.Now.Hour))
			{
				return "当前设置为不发消息时间，如需发送消息，请进入机器人设置页修改“不发消息时间”";
			}
			
			if(Config.StartSleep > 0 && User.LoginTime.AddSeconds(Config.StartSleep) > DateTime.Now)
			{
				return string.Format("启动休眠{0}秒", Config.StartSleep);
			}

			//============================
			//发送前休眠
			//============================
			if(Config.QueueSend > 0)
			{
				lock(lockSend)
				{
					Thread.Sleep(Config.QueueSend);
				}
			}

			// ExternalId is mapped to the internal ClusterId only through User.Clusters, so a
			// group the account has not joined gives the invalid-group string.
			Cluster cluster = User.Clusters.FirstOrDefault(c => c.ExternalId == ExternalId);
			if(cluster == null) return "群号无效";
			
			// A stored session is reused only when it has TokenType 512 and matches both this
			// cluster and this receiver. Otherwise a new one is requested.
			TempSession session = User.TempSessions.FirstOrDefault(t => t.TokenType == 512 && t.ClusterId == cluster.ClusterId && t.Receive == Receive);

			if(session == null)
			{
				//============================
				//创建临时会话
				//============================
				TempSessionOutPacket p1 = new TempSessionOutPacket(this)
				{
					ClusterId = cluster.ClusterId,
					Receive = Receive
				};

				// A timeout, a reply of another type or a nonzero ReplyCode ends with the
				// session-failure string. On success, InPacket.TempSession supplies the Token
				// placed in each x00e2OutPacket.
				TempSessionInPacket InPacket = Send(p1, 60000) as TempSessionInPacket;
				if(InPacket == null || InPacket.ReplyCode != 0)
				{
					return "会话创建失败";
				}

				session = InPacket.TempSession;
			}

			bool IsGBK = false;

			//============================
			//设置临时会话
			//============================
			x00aeOutPacket p2 = new x00aeOutPacket(this)
			{
				QQ = Receive,
				Type = 0x4200
			};

			// A fresh x00ae token is requested on every send, even when the session came from
			// TempSessions. Its Token becomes TokenAE. This overload uses Type 0x4200; the other
			// uses 0x41C9.
			x00aeInPacket InPacket2 = Send(p2, 60000) as x00aeInPacket;
			// If this token request fails, no fragment is sent and the failure string is returned.
			if(InPacket2 != null && InPacket2.ReplyCode == 0)
			{
				//============================
				//替换特殊变量
				//============================
				Message = ReplaceVAL(Message, Receive);

				List<byte[]> Fragments;

				if(Message.TrimStart().StartsWith("<?xml") && Message.TrimEnd().EndsWith("</msg>"))
				{
					Fragments = ClusterIM.GetXMLFragments(Message);
				}
				else if(Message.TrimStart().StartsWith("{") && Message.TrimEnd().EndsWith("}"))
				{
					Fragments = ClusterIM.GetJSONFragments(Message);
				}
				else
				{
					Message = TallenorAd(Message);
					string[] Message_Split = SplitUBB(Message);
					Fragments = NormalIM.GetFragments(this, Message_Split, Receive, out IsGBK);
				}

				//============================
				//发送
				//============================
				for(byte i = 0; i < Fragments.Count; i++)
				{
					NormalIM Msg = new NormalIM(this)
					{
						TotalFragments = (byte)Fragments.Count,
						FragmentSequence = i,
						MessageBytes = Fragments[i]
					};

					// Each fragment is wrapped in a NormalIM inside its own x00e2OutPacket,
					// carrying ExternalId, both tokens and the receiver.
					x00e2OutPacket OutPacket = new x00e2OutPacket(this)
					{
						ExternalId = ExternalId,
						MsgType = NormalIMType.TEXT,
						TokenAE = InPacket2.Token,
						Token = session.Token,
						FontStyle = FontStyle,
						Receive = Receive,
						Message = Msg
					};
					
					connect.Send(OutPacket);
				}
				
				// Both temp overloads return "操作成功" here, not the "发送成功" text of the group
				// senders, so callers comparing strings must accept both.
				return "操作成功";
			}

			return "发送失败";
		}

		/// <summary>
		/// 发送临时消息
		/// </summary>
		/// <param name="Receive">接收方(对象QQ)</param>
		/// <param name="Message">消息</param>
		/// <returns>返回发送结果</returns>
		public string SendTempMessage(uint Receive, string Message, FontStyle FontStyle = null)
		{
			// This overload has no admin exemption: the switch alone decides.
			if(!Config.SendTempMessage) return "禁止发送临时对话消息";

			if(Config.SleepTime.Contains(DateTime.Now.Hour))
			{
				return "当前设置为不发消息时间，如需发送消息，请进入机器人设置页修改“不发消息时间”";
			}

			if(Config.StartSleep > 0 && User.LoginTime.AddSeconds(Config.StartSleep) > DateTime.Now)
			{
				return string.Format("启动休眠{0}秒", Config.StartSleep);
			}

			//============================
			//发送前休眠
			//============================
			if(Config.QueueSend > 0)
			{
				lock(lockSend)
				{
					Thread.Sleep(Config.QueueSend);
				}
			}

			// Sessions of TokenType 457 are matched by receiver alone, with no cluster.
			TempSession session = User.TempSessions.FirstOrDefault(t => t.TokenType == 457 && t.Receive == Receive);

			if(session == null)
			{
				//============================
				//获取sigT
				//============================
				string sigT = GetSigT(Receive);
				// A blank sigT stops the send before any session packet goes out. A non-blank one
				// becomes SignatureText of the x00e0 request.
				if(string.IsNullOrWhiteSpace(sigT))
				{
					return "sigT获取失败";
				}

				x00e0OutPacket p1 = new x00e0OutPacket(this)
				{
					SignatureText = sigT
				};

				//============================
				//创建临时会话
				//============================
				x00e0InPacket p1_InPacket = Send(p1, 60000) as x00e0InPacket;
				if(p1_InPacket != null && p1_InPacket.ReplyCode == 0)
				{
					session = p1_InPacket.TempSession;
				}
				else
				{
					// A reply with a nonzero ReplyCode returns the server's own Message text. Only
					// a timeout or a reply of another type gives the generic session-failure
					// string.
					return p1_InPacket != null ? p1_InPacket.Message : "会话创建失败";
				}
			}


			bool IsGBK = false;

			//============================
			//设置临时会话
			//============================
			x00aeOutPacket p2 = new x00aeOutPacket(this)
			{
				QQ = Receive,
				Type = 0x41C9
			};

			x00aeInPacket p2_InPacket = Send(p2, 60000) as x00aeInPacket;
			if(p2_InPacket != null && p2_InPacket.ReplyCode == 0)
			{
				//============================
				//替换特殊变量
				//============================
				Message = ReplaceVAL(Message, Receive);

				List<byte[]> Fragments;

				if(Message.TrimStart().StartsWith("<?xml") && Message.TrimEnd().EndsWith("</msg>"))
				{
					Fragments = ClusterIM.GetXMLFragments(Message);
				}
				else if(Message.TrimStart().StartsWith("{") && Message.TrimEnd().EndsWith("}"))
				{
					Fragments = ClusterIM.GetJSONFragments(Message);
				}
				else
				{
					Message = TallenorAd(Message);
					string[] Message_Split = SplitUBB(Message);
					Fragments = NormalIM.GetFragments(this, Message_Split, Receive, out IsGBK);
				}

				//============================
				//发送
				//============================
				for(byte i = 0; i < Fragments.Count; i++)
				{
					NormalIM Msg = new NormalIM(this)
					{
						TotalFragments = (byte)Fragments.Count,
						FragmentSequence = i,
						MessageBytes = Fragments[i]
					};

					// Unlike the group-context overload, this packet sets no ExternalId.
					x00e2OutPacket p3 = new x00e2OutPacket(this)
					{
						MsgType = NormalIMType.TEXT,
						TokenAE = p2_InPacket.Token,
						Token = session.Token,
						FontStyle = FontStyle,
						Receive = Receive,
						Message = Msg
					};
					
					connect.Send(p3);
				}
				
				return "操作成功";
			}

			return "发送失败";
		}

		/// <summary>
		/// 发送管理信息
		/// </summary>
		/// <param name="Message">消息</param>
		public void SendAdminQQMessage(string Message, params object[] args)
		{
			// The try wraps the whole ForEach, so if SendMessage throws for one admin, every later
			// admin is skipped. With admins A, B and C and a throw on B, C receives nothing.
			try
			{
				Config.AdminQQs.ForEach(qq =>
				{
					// string.Format runs only when args are given, so a message with literal
					// braces and no args is sent untouched. When args are given, Message must be a
					// valid format string or Format throws.
					if(args != null && args.Length > 0)
                        this.SendMessage(qq, string.Format(Message, args), null, false);
					else
                        this.SendMessage(qq, Message, null,false);
				});
			}
			catch(Exception e)
			{
				QQLog.Write("给管理员发送信息失败：{0}\r\n{1}", e.Message, e.StackTrace);
			}
		}

		/// <summary>
		/// 发送邮件到管理员
		/// </summary>
		/// <param name="Subject">主题</param>
		/// <param name="Body">正文</param>
		/// <returns></returns>
		public string SendAdminEmail(string Subject, string Body = "")
		{
			// The recipient is Config.EmailAccount, the same account SendEmail logs in with, so
			// the mail goes to the sender's own mailbox.
			return this.SendEmail(Config.EmailAccount, Subject, Body);
		}

		/// <summary>
		/// 发送邮件
		/// </summary>
		/// <param name="To">收件人</param>
		/// <param name="Subject">主题</param>
		/// <param name="Body">正文</param>
		/// <returns>发送成功或者失败信息</returns>
		public string SendEmail(string To, string Subject, string Body = "", IList<string> files = null)
		{
			try
			{
				// A missing account or password stops here, before any markup conversion.
				if(string.IsNullOrWhiteSpace(Config.EmailAccount) || string.IsNullOrWhiteSpace(Config.EmailPassword))
				{
					return "请设置邮件服务器";
				}
				// The image and line-break markup is turned into HTML before TallenorAd runs. A
				// null Body throws inside Regex.Replace and is caught below as a failure.
				Body = Regex.Replace(Body, @"\[图片\=(.*?)/\]", "<img src=$1 border=0 />");
				// After the regex above, "[图片=a.jpg/]" has become "<img src=a.jpg border=0 />".
				// The lazy (.*?) stops at the first "/]", so two image tags on one line convert
				// separately. Here "a[换行]b" becomes "a<br />b".
				Body = Body.Replace("[换行]", "<br />");
				Body = TallenorAd(Body);
				// Email.Send's result reaches the caller only as its ToString text.
				return Email.Send(
					Config.SMTP,
					Config.EmailPort,
					Config.SSL,
					Config.EmailNick,
					Config.EmailAccount,
					Config.EmailPassword,
                    To,
					Subject,
					Body,
					files
				).ToString();
			}
			catch(Exception e)
			{
				QQLog.Write("给管理员发送信息失败：{0}\r\n{1}", e.Message, e.StackTrace);
			}
			return "发送失败";
		}

		/// <summary>
		/// 转QQ状态
		/// </summary>
		/// <param name="QQStatus">QQ状态</param>
		/// <param name="StatusInfo">状态信息</param>
		/// <returns>操作成功返回True,操作失败返回False</returns>
		public bool ChangeQQStatus(QQStatus QQStatus, string StatusInfo = "")
		{
			// User.Status and StatusInfo change only on CHANGE_STATUS_OK. Any other code or a
			// timeout leaves the local state as it was and returns false.
			x000dOutPacket p = new x000dOutPacket(this)
			{
				QQStatus = QQStatus,
				StatusInfo = StatusInfo
			};

			//============================
			//发送并等待回复
			//============================
			x000dInPacket InPacket = Send(p, 60000) as x000dInPacket;
			if(InPacket != null && InPacket.ReplyCode == ReplyCode.CHANGE_STATUS_OK)
			{
				User.Status = QQStatus;
				User.StatusInfo = StatusInfo;
				return true;
			}

			return false;
		}

		/// <summary>
		/// 批量获取QQ等级
		/// </summary>
		/// <param name="QQ">QQ号码列表</param>
		/// <param name="Cmd">命令 137用户等级 138我的等级 149提高排名等级</param>
		/// <returns>操作成功返回QQ等级列表,操作失败返回null</returns>
		private List<Friend> GetLevel(List<uint> QQ, byte Cmd = 0x89)
		{
			// The default Cmd 0x89 equals 137, the first value listed in the docs.
			// InPacket.Friends is returned as is; null also means the request timed out.
			x005cOutPacket p = new x005cOutPacket(this)
			{
				Cmd = Cmd,
				QQ = QQ
			};
			
			x005cInPacket InPacket = Send(p, 60000) as x005cInPacket;
			if(InPacket != null)
			{
				return InPacket.Friends;
			}

			return null;
		}

		/// <summary>
		/// 修改个性签名
		/// </summary>
		/// <param name="Sig">个性签名</param>
		public bool ModifySignature(string Sig)
		{
			// A blank or whitespace signature sends DELETE rather than MODIFY with empty text. The
			// replies to both are not read.
			if(string.IsNullOrWhiteSpace(Sig))
				Send(new x0067OutPacket(this) { SubCommand = SignatureSubCmd.DELETE }, 60000);
			else
				Send(new x0067OutPacket(this) { SubCommand = SignatureSubCmd.MODIFY, Signature = Sig }, 60000);

			// Re-reads the account's own signature after the change and discards the result. The
			// method returns true whatever the server answered.
			GetSignature(new List<uint> { User.QQ });
			return true;
		}

		/// <summary>
		/// 修改头像
		/// </summary>
		/// <param name="imagePath">头像图片</param>
		public bool ModifyProfilePic(string imagePath)
		{
			if(string.IsNullOrWhiteSpace(imagePath))
				return false;

			// The path must be wrapped in image markup, matched case-insensitively, so a bare path
			// returns false. For example, "[图片=head.png/]" yields "head.png", which is then read
			// from the Temp folder.
			var m = Regex.Match(imagePath, @"\[图片\=(.*?)/\]", RegexOptions.IgnoreCase);
			if(!m.Success)
				return false;

			var imgFile = m.Groups[1].Value.Trim();
			Byte[] imageData = null;

			if(imgFile.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase)
				|| imgFile.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase))
			{
				// http and https URLs are downloaded, rooted paths are read directly, and anything
				// else is taken as relative to the folder Util.MapPath gives for "Temp".
				imageData = new HttpWebClient().DownloadData(imgFile);
			}
			else if(Path.IsPathRooted(imgFile))
				imageData = File.ReadAllBytes(imgFile);
			else
			{
				string path = Util.MapPath("Temp", true);
				imageData = File.ReadAllBytes(Path.Combine(path, imgFile));
			}

			if(imageData == null || imageData.Length == 0)
				return false;

			// The request goes through connect.Send and waits only 2000 ms for the reply. A
			// timeout returns false before any upload.
			var p = new x006DOutPacket(this);
			connect.Send(p);

			if(!p.reset.WaitOne(2000))
				return false;

			var ip = p.InPacket as x006DInPacket;
			if(ip.sign == null)
				return false;
			// The reply's sign value is passed to Util.HttpClientPostData along with the image
			// bytes, and that call's result is returned.
			return Util.HttpClientPostData(this, ip.sign, 1, 5, 1, imageData);
		}

		/// <summary>
		/// 批量取用户签名
		/// </summary>
		/// <param name="QQ">QQ号码列表</param>
		/// <param name="Timeout">网络超时时间</param>
		/// <returns>返回指定QQ号码列表的签名列表</returns>
		public List<Friend> GetSignature(List<uint> QQ, int Timeout = 60000)
		{
			// A Timeout of 0 or less sends the request and returns null at once, without reading
			// any reply.
			x0067OutPacket p = new x0067OutPacket(this)
			{
				SubCommand = SignatureSubCmd.GET,
				QQ = QQ
			};

			connect.Send(p);
			if(Timeout > 0)
			{
				if(p.reset.WaitOne(Timeout))
				{
					x0067InPacket InPacket = p.InPacket as x0067InPacket;
					if(InPacket != null)
					{
						return InPacket.Friends;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// 获取好友做简介资料
		/// </summary>
		/// <param name="QQ">QQ号码</param>
		/// <returns>操作成功返回指定用户的简介资料,操作失败返回仅含QQ号码的资料</returns>
		public Friend GetFriend(uint QQ)
		{
			// A cache hit returns with no network traffic.
			Friend user = User.FriendCache.FirstOrDefault(f => f.QQ == QQ);
			if(user != null) return user;

			x003cOutPacket p = new x003cOutPacket(this)
			{
				QQ = QQ
			};

			//============================
			//完成读取则返回数据包
			//============================
			x003cInPacket InPacket = Send(p, 60000) as x003cInPacket;
			if(InPacket != null)
			{
				user = InPacket.Friend;
				if(user != null)
					User.FriendCache.Add(user);
			}


			// The method never returns null. On a timeout or an empty reply the caller gets a
			// Friend holding only QQ. That placeholder is not cached, so a later call asks the
			// server again.
			if(user == null) return new Friend { QQ = QQ };
			else return user;

		}

		/// <summary>
		/// 回复加好友对话框
		/// </summary>
		/// <param name="QQ">QQ号码</param>
		/// <param name="Agree">操作类型,3同意并添加好友,4同意,5拒绝</param>
		/// <param name="Message">拒绝添加才需要填写，用于填写拒绝理由</param>
		/// <returns>返回True</returns>
		public bool AgreeFriendInvite(uint QQ, byte Agree = 4, string Message = "")
		{
			// Values other than 3, 4 and 5 send nothing. The result is true in every case, and no
			// reply is checked.
			switch(Agree)
			{
				case 3:
					this.Send(new x00a8OutPacket(this){QQ = QQ,Agree = AddFriendAuthSubCmd.ApproveAndAdd},60000);
					// A Friend holding only QQ is added to User.Friends straight after sending,
					// whatever the server replies.
					User.Friends.Add(new Friend { QQ = QQ });
					break;
				case 4:
					this.Send(new x00a8OutPacket(this){QQ=QQ,Agree = AddFriendAuthSubCmd.Approve},60000);
					break;
				case 5:
					this.Send(new x00a8OutPacket(this){QQ=QQ,Agree=AddFriendAuthSubCmd.Reject,Message = Message},60000);
					break;
			}

			return true;
		}

		/// <summary>
		/// 提交验证码
		/// </summary>
		/// <param name="Code">验证码</param>
		/// <returns>返回提交结果</returns>
		public string SendVerifyCode(string QQSession, string Code)
		{
			// Session must equal the Session of a pending entry in User.VerifyCodes.
			VerifyCode vc = User.VerifyCodes.FirstOrDefault(t => t.Session == QQSession);
			if(vc != null)
			{
				// Code is set before reset.Set so that the thread waiting on reset, such as
				// JoinCluster, reads the new code when it wakes.
				vc.Code = Code;
				vc.reset.Set();
				return "发送完成";
			}
			return "没有找到对应的验证码";
		}

		/// <summary>
		/// 设置好友验证方式
		/// </summary>
		/// <param name="Type">AddMeType</param>
		/// <param name="question">问题</param>
		/// <returns>返回执行结果</returns>
		public string SetAddMeFriend(byte Type, params string[] question)
		{
			// Only types 3 and 4 send question texts first; every type then goes on to the token
			// and x0004 steps. question.ToArray gives the packet its own copy of the array.
			if(Type == 3 || Type == 4)
			{
				x00b7OutPacket p = new x00b7OutPacket(this)
				{
					Type = Type,
					Text = question.ToArray()
				};
				Send(p, 60000);
			}
			//============================
			//请求token
			//============================
			x00aeOutPacket p2 = new x00aeOutPacket(this)
			{
				Type = 7
			};

			// Without a token from the Type 7 request, the x0004 packet is never sent and the
			// failure string is returned.
			x00aeInPacket InPacket2 = Send(p2, 60000) as x00aeInPacket;
			if(InPacket2 != null && InPacket2.Token != null)
			{
				//============================
				//设置验证方式
				//============================
				x0004OutPacket p3 = new x0004OutPacket(this)
				{
					Token = InPacket2.Token,
					AddMe = Type
				};

				x0004InPacket InPacket3 = Send(p3, 60000) as x0004InPacket;
				if(InPacket3 != null && InPacket3.ReplyCode == ReplyCode.OK)
				{
					return "设置成功";
				}
			}
			return "设置失败";
		}

		/// <summary>
		/// 获取群资料
		/// </summary>
		/// <param name="ExternalId">群稙号</param>
		/// <returns>操作成功返回群资料,否则返回null</returns>
		public Cluster GetCluster(uint ExternalId)
		{
			Cluster cluster = null;
			// Joined groups are searched under a lock on User.Clusters, then ClusterCache without
			// a lock, then the server. Only server results are added to ClusterCache, so each
			// unknown group is fetched once.
			lock(User.Clusters)
			{
				cluster = User.Clusters.FirstOrDefault(c => c.ExternalId == ExternalId);
			}
			if(cluster != null) return cluster;

			cluster = User.ClusterCache.FirstOrDefault(c => c.ExternalId == ExternalId);
			if(cluster != null) return cluster;
			
			ClusterInfoOutPacket p = new ClusterInfoOutPacket(this)
			{
				ExternalId = ExternalId
			};
			
			ClusterInfoInPacket InPacket = Send(p, 60000) as ClusterInfoInPacket;
			if(InPacket != null)
			{
				cluster = InPacket.Cluster;
				if(cluster != null)
					User.ClusterCache.Add(cluster);
			}
			// Null when the request timed out or the reply held no Cluster.
			return cluster;
		}
		
		/// <summary>
		/// 加入群
		/// </summary>
		/// <param name="ExternalId">群稙号</param>
		/// <param name="Message">理由</param>
		/// <returns>操作成功或失败</returns>
		public string JoinCluster(uint ExternalId, string Message)
		{
			// Null here means neither the joined list, the cache nor the server knew the group.
			Cluster cluster = this.GetCluster(ExternalId);
			if(cluster == null) return "找不到您添加的群号码";

			OutPacket OutPacket = null;
			byte[] token = null;
			int cnt = 0;
			// The condition cnt++ < 3 passes with cnt 0, 1 and 2, so there are at most three token
			// rounds, each waiting 5000 ms.
			while(cnt++ < 3)
			{
				//============================
				//请求token
				//============================
				OutPacket = new x00aeOutPacket(this)
				{
					Type = 0x02,
					QQ = ExternalId
				};

				connect.Send(OutPacket);
				if(OutPacket.reset.WaitOne(5000))
				{
					x00aeInPacket p = OutPacket.InPacket as x00aeInPacket;

					if(p.ReplyCode == 0)
					{
						token = p.Token;
						break;
					}
					// When the reply is nonzero and has no VerifyCode, the loop simply asks again.
					// With a VerifyCode, the VerifyImage event is raised with an image path in the
					// Verify folder named after the session.
					if(p.VerifyCode != null)
					{
						if(this.VerifyImage != null)
						{
							string verPath = Util.MapPath("Verify", true);
							string target = Path.Combine(verPath, p.VerifyCode.Session + ".jpg");
							this.VerifyImage(this, new VerifyImageQQEventArgs
							{
								ImageFile = target,
								Type = 2,
								QQ = ExternalId,
								Message = string.Format("加群“{0}”需要验证码", ExternalId),
								Session = p.VerifyCode.Session
							});

							// Waits up to 60000 ms for SendVerifyCode with the same Session to
							// fill Code, then resends with Code and QQSession. If the wait or the
							// retry fails, the loop starts a fresh round.
							if(p.VerifyCode.reset.WaitOne(60000))
							{
								OutPacket = new x00aeOutPacket(this)
								{
									Type = 0x02,
									QQ = ExternalId,
									Code = p.VerifyCode.Code,
									QQSession = p.VerifyCode.Session
								};

								connect.Send(OutPacket);
								if(OutPacket.reset.WaitOne(5000))
								{
									p = OutPacket.InPacket as x00aeInPacket;
									if(p.ReplyCode == 0)
									{
										token = p.Token;
										break;
									}
								}
							}
						}
						else
						{
							// With no VerifyImage subscriber, nobody can supply the code, so the
							// method returns at once instead of retrying.
							return string.Format("加群“{0}”需要验证码", ExternalId);
						}
					}
				}
			}
			// Reached when all three rounds ended without ReplyCode 0.
			if(token == null) return "令牌获取失败";

			OutPacket = new ClusterUpdateOutPacket(this)
			{
				x08SubCommand = x0002x08SubCommand.RequestJoin,
				ClusterId = cluster.ClusterId,
				token = token,
				Message = Message
			};

			connect.Send(OutPacket);
			// Success needs both a reply within 5000 ms and ReplyCode OK.
			if(OutPacket.reset.WaitOne(5000) && (OutPacket.InPacket as ClusterUpdateInPacket).ReplyCode == ReplyCode.OK)
				return "操作成功";
			return "操作失败";

		}

		/// <summary>
		/// 退出群
		/// </summary>
		/// <param name="ExternalId">QQ群稙号</param>
		/// <returns>返回操作结果</returns>
		public string ExitCluster(uint ExternalId)
		{
			// Only groups in User.Clusters can be left. Any ClusterQuitInPacket reply counts as
			// success whatever its code, and User.Clusters is not changed here.
			Cluster cluster = User.Clusters.FirstOrDefault(c => c.ExternalId == ExternalId);
			if(cluster == null) return "没有找到群";
			ClusterMember member = cluster.members.FirstOrDefault(m => m.QQ == User.QQ);

			//============================
			//退出群
			//============================
			ClusterQuitOutPacket p = new ClusterQuitOutPacket(this)
			{
				ClusterId = cluster.ClusterId
			};

			//============================
			//发送并等待回复
			//============================
			ClusterQuitInPacket InPacket = Send(p, 60000) as ClusterQuitInPacket;
			if(InPacket != null)
			{
				return "操作成功";
			}

			return "操作失败";
		}

		/// <summary>
		/// 取得讨论组请求暗码
		/// </summary>
		/// <param name="ClusterId">讨论组标识</param>
		/// <returns>成功返回暗码,否则返回null</returns>
		public string GetSubjectRequestCode(uint ClusterId)
		{
			x039bOutPacket p = new x039bOutPacket(this)
			{
				ClusterId = ClusterId
			};

			// Returns InPacket.Code as is; null means the request timed out.
			x039bInPacket InPacket = Send(p, 60000) as x039bInPacket;
			if(InPacket != null)
			{
				return InPacket.Code;
			}

			return null;
		}

		/// <summary>
		/// 创建讨论组
		/// </summary>
		/// <param name="Title">名称</param>
		/// <param name="members">成员</param>
		/// <returns>如果创建成功则返回创建的讨论组资料</returns>
		public Subject CreateSubject(string Title, List<uint> members)
		{
			ClusterCreateOutPacket p = new ClusterCreateOutPacket(this)
			{
				Title = Title,
				members = members
			};
			// After creation, the new group is read back with GetSubject. If that second request
			// fails, the method returns null even though creation succeeded.
			ClusterCreateInPacket InPacket = Send(p, 60000) as ClusterCreateInPacket;
			if(InPacket != null && InPacket.ReplyCode == 0)
			{
				return GetSubject(InPacket.ClusterId);
			}

			return null;
		}

		/// <summary>
		/// 修改讨论组成员
		/// </summary>
		/// <param name="ClusterId">讨论组标识</param>
		/// <param name="cmd">命令 添加,移除</param>
		/// <param name="members">成员</param>
		/// <returns>操作成功返回True,否则返回False</returns>
		public bool ModifySubjectMember(uint ClusterId, byte cmd, List<uint> members)
		{
			ClusterMemberChangeOutPacket p = new ClusterMemberChangeOutPacket(this)
			{
				ClusterId = ClusterId,
				cmd = cmd,
				members = members
			};
			// cmd is passed through unchanged; only ReplyCode 0 counts as success.
			ClusterMemberChangeInPacket InPacket = Send(p, 60000) as ClusterMemberChangeInPacket;
			if(InPacket != null && InPacket.ReplyCode == 0)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// 修改讨论组名称
		/// </summary>
		/// <param name="ClusterId">讨论组标识</param>
		/// <param name="Title">新名称</param>
		/// <returns>操作成功返回True,否则返回False</returns>
		public bool ModifySubjectTitle(uint ClusterId, string Title)
		{
			ClusterTitleOutPacket p = new ClusterTitleOutPacket(this)
			{
				ClusterId = ClusterId,
				Title = Title
			};

			ClusterTitleInPacket InPacket = Send(p, 60000) as ClusterTitleInPacket;
			if(InPacket != null && InPacket.ReplyCode == 0)
			{
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// 获取讨论组id列表
		/// </summary>
		public void GetAllSubjects()
		{
			// GetSubjectId lists the ids over HTTP using User. Each id is then fetched in turn
			// with GetSubject, taking up to 60000 ms apiece, and the returned Subject objects are
			// not kept here.
			Robot.Framework.HTTPCONN.GetSubjectId gsi = new Robot.Framework.HTTPCONN.GetSubjectId(User);
			if(gsi.Post())
				gsi.ClusterIds.ForEach(t=>GetSubject(t));
		}

		/// <summary>
		/// 获取讨论组成员
		/// </summary>
		/// <param name="ClusterId">讨论组标识</param>
		/// <returns>成功返回讨论组成员,否则返回null</returns>
		public Subject GetSubject(uint ClusterId)
		{
			ClusterSubjectOutPacket p = new ClusterSubjectOutPacket(this)
			{
				ClusterId = ClusterId
			};

			ClusterSubjectInPacket InPacket = Send(p, 60000) as ClusterSubjectInPacket;
			// A reply with a nonzero ReplyCode is treated the same as no reply.
			if(InPacket != null && InPacket.ReplyCode == 0)
			{
				return InPacket.subject;
			}

			return null;
		}

		/// <summary>
		/// 退出讨论组
		/// </summary>
		/// <param name="ClusterId">讨论组标识</param>
		/// <returns>返回操作结果</returns>
		public string ExitSubject(uint ClusterId)
		{
			// Any non-null reply, whatever its code, removes every Subject with this ClusterId
			// from User.Subjects.
			ClusterQueryOutPacket p = new ClusterQueryOutPacket(this)
			{
				ClusterId = ClusterId
			};

			if(Send(p, 60000) != null)
			{
				User.Subjects.RemoveAll(t=>t.ClusterId == ClusterId);
				return "操作成功";
			}

			return "操作失败";
		}
	}
}
