/*
 * EventArgs carrier for a captcha prompt: the image file path, a message, a QQ number, a Session
 * string and an int Type.
 */
using System;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 需要输入验证码
    /// </summary>
    public class VerifyImageQQEventArgs : EventArgs
    {
        public string ImageFile { get; set; }
        public string Message { get; set; }
        public uint QQ { get; set; }
        public string Session { get; set; }
        public int Type { get; set; }
    }
}
