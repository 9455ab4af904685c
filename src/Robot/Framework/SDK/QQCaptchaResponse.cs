/*
 * Two settable strings, randstr and ticket, both null until assigned.
 */
namespace Robot.Framework.SDK
{
    /// <summary>
    /// 滑块验证码的结果
    /// </summary>
    public class QQCaptchaResponse
    {
        public string randstr { get; set; }
        public string ticket { get; set; }
    }
}
