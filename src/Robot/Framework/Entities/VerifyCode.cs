/*
 * Downloads a verification image in its constructor and saves it in the Verify folder, named after
 * the reply's getqqsession header. reset is created unsignaled, so a wait on it blocks until Set
 * is called. Download or save errors are logged and swallowed, so the object is still returned,
 * possibly with a null Session and no file written.
 */
using System;
using System.IO;
using Robot.Framework.Utils;
using System.Threading;

namespace Robot.Framework.Entities
{
    /// <summary>
    /// 验证码
    /// </summary>
    class VerifyCode
    {
        public VerifyCode(string Url, ushort Type, uint QQ)
        {
            reset = new AutoResetEvent(false);
            this.Url = Url;
            this.Type = Type;
            this.QQ = QQ;
            try
            {
                using (var hwc = new HttpWebClient())
                {
                    var data = hwc.DownloadData(Url);

                    Session = hwc.ResponseHeaders["getqqsession"];
                    var path = Util.MapPath("Verify", true);
                    var file = Path.Combine(path, Session + ".jpg");
                    // Stops a header value that would resolve outside the Verify folder, for
                    // example one containing ..\ segments.
                    if (!IsInFolder(path, file))
                        throw new InvalidDataException("验证码会话标识无效");
                    File.Delete(file);
                    File.WriteAllBytes(file, data);
                }
            }
            catch (Exception e)
            {
                QQLog.Error("验证码获取失败", e);
            }
        }

        private static bool IsInFolder(string folder, string file)
        {
            // Appending a separator makes the prefix test match whole folder names, so a sibling
            // such as Verify2 does not pass as inside Verify.
            var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(file).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 地址
        /// </summary>
        public string Url { get; set; }

        public string Session { get; set; }

        /// <summary>
        /// 验证码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 验证时间
        /// </summary>
        public DateTime AddTime { get; set; }

        public AutoResetEvent reset { get; set; }

        /// <summary>
        /// 操作对象类型：0：表示群帐号，1：表示QQ帐号
        /// </summary>
        public ushort Type { get; set; }

        /// <summary>
        /// 操作对象
        /// </summary>
        public uint QQ { get; set; }
    }
}
