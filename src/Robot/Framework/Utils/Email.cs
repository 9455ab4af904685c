/*
 * Sends HTML mail over SMTP in two ways. The string-returning Send builds a System.Net.Mail
 * message, queues it asynchronously and reports only whether the send was started. The
 * bool-returning Send tries the synchronous SendSmtpClient first. On that method's first failure
 * it sets the static IsCDO flag, so this call and every later call in the process go through
 * SendCDO, which uses the System.Web.Mail (CDO) API. Each path catches its own exceptions and
 * turns them into a return value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Mail;

namespace Robot.Framework.Utils
{
    public class Email
    {
        /// <summary>
        /// 发送邮件
        /// </summary>
        public static String Send(string smtp, int port, string username, string password, bool ssl, string nick, string to, string subject, string body, IList<string> files = null)
        {
            try {
                // A blank username, password or recipient is rejected before anything is built.
                // Nick, subject and body may be empty.
                if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password) || string.IsNullOrWhiteSpace(to))
                    return "参数错误";

                if (string.IsNullOrWhiteSpace(smtp)) {
                    var u = username.Split("@".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    smtp = "smtp." + u[1];
                }
                SmtpClient smtpclient = new SmtpClient(smtp, port);
                //标智用户名|密码 
                smtpclient.Credentials = new NetworkCredential(username, password);
                //是否使用安全加密连接发送电子邮件 QQ邮箱和gmail要设为true
                smtpclient.EnableSsl = ssl;
                //邮件消息类(发送、接收) 
                MailMessage message = new MailMessage();
                //发件人地址|设置显示昵称 
                message.From = new MailAddress(String.Format("{0}<{1}>", nick, username));
                //收件人地址
                message.To.Add(to);
                //邮件标题 
                message.Subject = subject;
                //邮件正文 
                message.Body = body;
                //正文是否支持HTML
                message.IsBodyHtml = true;
                //定义邮件正文的编码 
                message.BodyEncoding = Encoding.Default;
                // Each path becomes a file attachment. A missing or unreadable file throws here,
                // before any send starts, and ends in the catch.
                if (files != null)
                {
                    files.ToList().ForEach(f =>
                        {
                            message.Attachments.Add(new Attachment(f));
                        });
                }

                //发送邮件 没有返回任何值 只返回已完成 
                smtpclient.SendCompleted += (s, e) => { message.Dispose(); smtpclient.Dispose(); };
                // SendAsync returns at once, so the message and client must stay alive until
                // SendCompleted fires. The handler above disposes both at that point, which is why
                // neither sits in a using block. The handler does not inspect the completion
                // result.
                smtpclient.SendAsync(message, null);
                // This only means the send was started, not that the mail was delivered.
                return "发送完成";
            }
            catch (Exception ex) {
                // Resolves to QQLog.Error(object, Exception), which logs this text with the
                // exception's message and stack trace.
                QQLog.Error("发送邮件异常", ex);
            }
            return "发送失败";
        }

        /// <summary>
        /// Process-wide and never reset here. Once set, every later call of the bool Send skips
        /// SmtpClient and goes straight to CDO.
        /// </summary>
        public static bool IsCDO;

        /// <summary>
        /// 发送电子邮件
        /// </summary>
        /// <param name="Host">SMTP服务器</param>
        /// <param name="port">端口</param>
        /// <param name="EnableSsl">启用SSL</param>
        /// <param name="nick">昵称</param>
        /// <param name="from">发件人</param>
        /// <param name="password">密码</param>
        /// <param name="to">接收者</param>
        /// <param name="subject">主题</param>
        /// <param name="body">内容</param>
        /// <returns>是否发送成功</returns>
        public static bool Send(string Host, int port, bool EnableSsl, string nick, string from, string password, string to, string subject, string body,IList<string> files = null)
        {         
            // The call that fails with SmtpClient still gets a CDO attempt through the return
            // below, so a single call may try both transports.
            if (!IsCDO)//如果第一次发送不是CDO，第二次用CDO
            {
                bool isSend = SendSmtpClient(Host,port,EnableSsl,nick,from,password,to,subject,body,files);
                if (isSend) return true;
                else //SmtpClient方式发送失败则采用CDO方式发送（win7下SmtpClient方式发送有时候会失败)                
                    IsCDO = true;
            }

            // Reached either when IsCDO was already set or right after SmtpClient failed. Its
            // result is returned unchanged.
            return SendCDO(Host, port, EnableSsl, nick, from, password, to, subject, body, files);
        }

        /// <summary>
        /// 发送电子邮件（SmtpClient方式）
        /// </summary>
        /// <param name="Host">SMTP服务器</param>
        /// <param name="port">端口</param>
        /// <param name="EnableSsl">启用SSL</param>
        /// <param name="nick">昵称</param>
        /// <param name="from">发件人</param>
        /// <param name="password">密码</param>
        /// <param name="to">接收者</param>
        /// <param name="subject">主题</param>
        /// <param name="body">内容</param>
        /// <returns>是否发送成功</returns>
        public static bool SendSmtpClient(string Host, int port, bool EnableSsl, string nick, string from, string password, string to, string subject, string body, IList<string> files = null)
        {
            // Any exception, from a malformed address to an authentication or network error,
            // becomes false, so the fallback above cannot tell causes apart.
            try {
                SmtpClient client = new SmtpClient(Host, port);//端口25或者587
                client.EnableSsl = EnableSsl;
                client.DeliveryMethod = SmtpDeliveryMethod.Network;
                //以邮箱帐号！发送，而不是分公司帐号
                client.Credentials = new NetworkCredential(from, password);
                MailMessage message = new MailMessage();
                message.From = new MailAddress(String.Format("{0}<{1}>", nick, from));
                message.To.Add(to);
                message.Subject = subject;
                message.Body = body;
                message.IsBodyHtml = true;//设置为Html邮件
                // This path uses Encoding.Default while SendCDO uses UTF-8, so the body's charset
                // depends on which path sends it.
                message.BodyEncoding = Encoding.Default;
                if (files != null)
                {
                    files.ToList().ForEach(f =>
                    {
                        message.Attachments.Add(new Attachment(f));
                    });
                }
                // Send is synchronous, so both objects can be disposed right after it returns.
                using (client) using (message) client.Send(message);
                return true;
            } catch {
            }
            return false;
        }

        /// <summary>
        /// 发送电子邮件（CDO方式）
        /// </summary>
        /// <param name="Host">SMTP服务器</param>
        /// <param name="port">端口</param>
        /// <param name="EnableSsl">启用SSL</param>
        /// <param name="nick">昵称</param>
        /// <param name="from">发件人</param>
        /// <param name="password">密码</param>
        /// <param name="to">接收者</param>
        /// <param name="subject">主题</param>
        /// <param name="body">内容</param>
        /// <returns>是否发送成功</returns>
        public static bool SendCDO(string Host, int port, bool EnableSsl, string nick, string from, string password, string to, string subject, string body, IList<string> files = null)
        {
            try {
                System.Web.Mail.MailMessage mail = new System.Web.Mail.MailMessage();
                mail.Subject = subject;
                mail.Body = body;
                mail.BodyEncoding = System.Text.Encoding.UTF8;
                mail.BodyFormat = System.Web.Mail.MailFormat.Html;
                // Only CDO mails are marked High priority.
                mail.Priority = System.Web.Mail.MailPriority.High;
                mail.From = String.Format("{0}<{1}>", nick, from);
                mail.To = to;
                if (files != null)
                {
                    files.ToList().ForEach(f =>
                    {
                        mail.Attachments.Add(new System.Web.Mail.MailAttachment(f));
                    });
                }
                //认证
                mail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpauthenticate", "1");
                //发送邮件的用户名
                mail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendusername", from);
                //发送邮件的密码
                mail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendpassword", password);
                //端口
                mail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpserverport", port);
                //smptp SSL验证 true or false
                mail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpusessl", EnableSsl.ToString());
                // SmtpServer is a static property of SmtpMail, so this host setting applies
                // process-wide and is assigned again before each CDO send.
                System.Web.Mail.SmtpMail.SmtpServer = Host;
                System.Web.Mail.SmtpMail.Send(mail);
                return true;
            } catch {
            }
            return false;
        }  
    }
}
