/*
 * Collects static helpers that the rest of the program calls directly: hex and byte conversions,
 * epoch-based timestamps, MD5, SHA1 and AES routines, digit and line parsers, gzip and zlib
 * compression, protobuf round trips, path mapping, and registry settings for the embedded browser
 * control. The one upload routine builds a binary package with ByteBuffer, wraps it in a multipart
 * form and posts it through an HttpPostHelper. That helper is held in a static field, created
 * lazily and discarded after every call, so the next call gets a new one. The timestamp helpers
 * share baseDateTime as their epoch, and HexStrToBytes and ToHex also feed the upload. Other
 * shared static state includes a clock-seeded Random, the punctuation pool for GetRandomChar and a
 * lookup table of strings decoded from byte sequences.
 */
using Microsoft.Win32;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Robot.Framework.Utils
{

    /// <summary>
    /// 常用工具方法
    /// </summary>
    public static class Util
    {
        #region 属性

        /// <summary>
        /// The getter returns the cached HttpPostHelper and builds one when the backing field is
        /// null. If that first construction throws, the catch block tries once more and lets a
        /// second failure propagate to the caller.
        /// </summary>
        internal static HttpPostHelper httpPostHelper
        {
            get
            {
                try
                {
                    if (mHttpPostHelper == null)
                    {
                        mHttpPostHelper = new HttpPostHelper();
                    }

                }
                catch
                {
                    mHttpPostHelper = new HttpPostHelper();
                }
                return mHttpPostHelper;
            }
            // The setter ignores the assigned value and always clears the backing field. Assigning
            // anything, usually null after Closed(), forces the next read to construct a fresh
            // helper.
            set { mHttpPostHelper = null; }
        }
        /// <summary>
        /// Backing field for httpPostHelper. It is static, so every call in the process uses the
        /// same instance until the setter clears it.
        /// </summary>
        static HttpPostHelper mHttpPostHelper = null;

        #endregion

        #region 方法
        /// <summary>
        /// Uploads image data as a multipart form and returns true only when the reply status is
        /// HTTP 200. The binary part is a ByteBuffer package. The text parts carry the account
        /// number, the client key and the sign as hex, the three type codes, and fixed locale,
        /// version and source values. Whatever the outcome, including an exception, the shared
        /// helper is closed and cleared before returning.
        /// </summary>
        internal static bool HttpClientPostData(QQClient client, byte[] sign, int usertype, int filetype, int imagetype, byte[] imageData)
        {

            bool result = false;
            // Forces a full garbage collection on every call. The package that follows is one byte
            // 0x03, then two fixed blocks parsed by HexStrToBytes (which strips the spaces and
            // CRLFs inside the literals), then the ushort 0x0403, then the image length as a uint,
            // then the image bytes. The byte order of the numbers is whatever ByteBuffer writes.
            GC.Collect();

            //创建发送数据包
            ByteBuffer package = new ByteBuffer();
            package.Write((byte)0x03);
            package.Write(Robot.Framework.Utils.Util.HexStrToBytes("01 01 \r\n00 00 00 6E \r\n89 50 4E 47 \r\n0D 0A 1A 0A 00 00 00 0D 49 48 44 52 00 00 00 28\r\n00 00 00 28 01 03 00 00 00 B6 30 2A 2E 00 00 00\r\n01 73 52 47 42 00 AE CE 1C E9 00 00 00 03 50 4C\r\n54 45 FE FE FE C8 1A 70 28 00 00 00 01 74 52 4E\r\n53 FE 1A E3 07 7D 00 00 00 0C 49 44 41 54 08 D7\r\n63 60 18 59 00 00 00 F0 00 01 D7 B7 96 A2 00 00\r\n00 00 49 45 4E 44 AE 42 60 82"));
            package.Write(Robot.Framework.Utils.Util.HexStrToBytes("04 \r\n02 \r\n00 00 00 76\r\n89 50 4E 47 0D 0A 1A 0A 00 00 00 0D 49 48 44 52\r\n00 00 00 64 00 00 00 64 01 03 00 00 00 4A 2C 07\r\n17 00 00 00 01 73 52 47 42 00 AE CE 1C E9 00 00\r\n00 03 50 4C 54 45 FE FE FE C8 1A 70 28 00 00 00\r\n01 74 52 4E 53 FE 1A E3 07 7D 00 00 00 14 49 44\r\n41 54 38 CB 63 60 18 05 A3 60 14 8C 82 51 40 4F\r\n00 00 05 78 00 01 29 71 B9 FC 00 00 00 00 49 45\r\n4E 44 AE 42 60 82"));
            package.Write((ushort)0x0403);
            package.Write((uint)imageData.Length);
            package.Write(imageData);

            // The boundary is the text ark followed by ten random digits from GenerateRandomCode,
            // for example ark0482915736. The same string is reused below when the Content-Type
            // header is rewritten.
            string boundary = string.Format("ark{0}", GenerateRandomCode(10));
            try
            {
                // Everything up to and including the post sits inside the try. Any failure, from
                // encoding to the network call, therefore still reaches the catch that closes and
                // drops the helper.
                var form = new System.Net.Http.MultipartFormDataContent(boundary);

                // Each text field is the UTF-8 bytes of its value. The account number is sent as
                // decimal text via ToString.
                var clientuin = new System.Net.Http.ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(client.User.QQ.ToString()));
                // The Name value contains literal quote characters, so the part header reads
                // name="clientuin". Every field below follows the same pattern.
                clientuin.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"clientuin\"" };
                form.Add(clientuin);

                // ToHex with an empty line break and the format "{0} " gives space-separated
                // uppercase pairs. Removing the spaces leaves one unbroken hex string, so bytes
                // 0x1A 0x2B become 1A2B. A null key gives an empty field, because ToHex returns
                // string.Empty for null.
                var clientkey = new System.Net.Http.ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(Robot.Framework.Utils.Util.ToHex(client.User.ClientKey, string.Empty, "{0} ").Replace(" ", "")));
                clientkey.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"clientkey\"" };
                form.Add(clientkey);

                // The sign argument is encoded exactly like the client key, as unbroken uppercase
                // hex.
                var _sign = new System.Net.Http.ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(Robot.Framework.Utils.Util.ToHex(sign, string.Empty, "{0} ").Replace(" ", "")));
                _sign.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"sign\"" };
                form.Add(_sign);

                // usertype, filetype and imagetype are sent as the decimal text of the caller's
                // integers, with no range check here.
                var _usertype = new System.Net.Http.ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(usertype.ToString()));
                _usertype.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"usertype\"" };
                form.Add(_usertype);
                var _filetype = new System.Net.Http.ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(filetype.ToString()));
                _filetype.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"filetype\"" };
                form.Add(_filetype);
                var _imagetype = new System.Net.Http.ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(imagetype.ToString()));
                _imagetype.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"imagetype\"" };
                form.Add(_imagetype);
                // Localeid, CldVer and sourceid do not depend on the arguments. Two are fixed
                // strings, and CldVer is the decimal text of QQGlobal.dwClientVer.
                var Localeid = new System.Net.Http.ByteArrayContent(System.Text.Encoding.UTF8.GetBytes("2052"));
                Localeid.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"Localeid\"" };
                form.Add(Localeid);
                var CldVer = new System.Net.Http.ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(QQGlobal.dwClientVer.ToString()));
                CldVer.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"CldVer\"" };
                form.Add(CldVer);
                var sourceid = new System.Net.Http.ByteArrayContent(System.Text.Encoding.UTF8.GetBytes("0"));
                sourceid.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"sourceid\"" };
                form.Add(sourceid);



                // The binary part reads from a MemoryStream over package.ToArray(). The bytes sent
                // are fixed at this point, and later writes to the ByteBuffer do not change them.
                var customfacefile = new System.Net.Http.StreamContent(new MemoryStream(package.ToArray()));
                customfacefile.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                // FileName is the same quoted literal on every upload, so no real file name is
                // sent.
                customfacefile.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"customfacefile\"", FileName = @"""filename""" };
                // Adds an explicit binary transfer-encoding header to this part only.
                customfacefile.Headers.Add("Content-Transfer-Encoding", "binary");
                form.Add(customfacefile);
                // MultipartFormDataContent has already set a Content-Type whose boundary value is
                // quoted. Removing it and adding the header by hand sends the boundary unquoted,
                // while the body keeps using the same boundary string.
                form.Headers.Remove("Content-Type");
                form.Headers.Add("Content-Type", "multipart/form-data; boundary=" + boundary);
                // Posts to the fixed upload path through the shared helper. The getter creates a
                // helper here if an earlier call cleared it.
                var res = httpPostHelper.Post(string.Concat("https://cface.qq.com", "/cgi-bin/cface/upload3"), form);
                // All three branches close the helper and clear the field. Only OK sets the
                // result, so 405, 502 and every other status return false.
                switch (res.StatusCode)
                {
                    case HttpStatusCode.OK:
                        result = true;
                        httpPostHelper.Closed();
                        httpPostHelper = null;//使用完后关闭
                        break;
                    case HttpStatusCode.MethodNotAllowed:
                    case HttpStatusCode.BadGateway:
                        httpPostHelper.Closed();
                        httpPostHelper = null;//使用完后关闭
                        break;
                    default:
                        httpPostHelper.Closed();
                        httpPostHelper = null;
                        break;
                }
            }
            catch (Exception)
            {
                // On any exception the helper is also closed and dropped, the exception itself is
                // discarded, and false is returned. If the helper had already been cleared, this
                // access builds a new one only to close it.
                httpPostHelper.Closed();
                httpPostHelper = null;
            }

            return result;
        }

        /// <summary>
        /// Builds a string of length decimal digits, with leading zeros kept, for example
        /// 0093812745 for length 10. Each digit comes from a new Random seeded by a GUID hash
        /// rather than the clock, so instances created within the same tick still get different
        /// seeds. A length of 0 or less gives an empty string.
        /// </summary>
        internal static string GenerateRandomCode(int length = 10)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < length; i++)
            {
                Random ran = new Random(Guid.NewGuid().GetHashCode());
                sb.Append(ran.Next(0, 10));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 取文件的MD5值
        /// http://msdn.microsoft.com/zh-cn/library/system.security.cryptography.md5(v=vs.110).aspx
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns>返回MD5值</returns>
        public static string GetMD5HashFromFile(string fileName)
        {
            // Reads the whole file into memory and returns its MD5 as 32 lowercase hex characters.
            // Any failure, such as a missing file, is rethrown as a plain Exception whose message
            // includes the original message. The original exception type and stack trace are not
            // kept.
            try
            {
                byte[] buffer = File.ReadAllBytes(fileName);
                System.Security.Cryptography.MD5 md5Hash = new MD5CryptoServiceProvider();
                var data = md5Hash.ComputeHash(buffer);
                System.Text.StringBuilder sBuilder = new System.Text.StringBuilder();

                for (int i = 0; i < data.Length; i++)
                {
                    // The x2 format gives two lowercase digits per byte and pads 0x0A to 0a, so
                    // the result always has 32 characters.
                    sBuilder.Append(data[i].ToString("x2"));
                }

                return sBuilder.ToString();

            }
            catch (System.Exception ex)
            {
                throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
            }

        }

        /// <summary>
        /// 获取无符号整型值
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static uint GetUInt(byte[] inData, int offset, int len)
        {

            // Reads len bytes from offset as a big-endian number: each step shifts the running
            // value left by 8 bits and ORs in the next byte. For example, {0x12, 0x34} with offset
            // 0 and len 2 gives 0x1234.
            uint result = 0;

            int end;

            // len is clamped to 8 bytes, but the result holds only 32 bits. When more than four
            // bytes are read, the earlier ones are shifted out and only the last four remain.
            // offset plus the clamped length must stay inside inData, or indexing throws.
            if (len > 8)
                end = offset + 8;
            else
                end = offset + len;

            for (int i = offset; i < end; i++)
            {
                result <<= 8; result |= inData[i];
            }
            return result;
        }

        /// <summary>
        /// 获取当前时间戳
        /// </summary>
        /// <returns></returns>
        public static int GetTimeSpan()
        {
            // Whole seconds between the current UTC time and the epoch, truncated toward zero and
            // cast to int.
            return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        /// <summary>
        /// 获取当前指定时间的时间戳
        /// </summary>
        /// <param name="time">指定时间</param>
        /// <returns></returns>
        public static uint GetTimeSpan(DateTime time)
        {
            // ToUniversalTime treats a value of Kind Unspecified as local time before the
            // subtraction. The seconds are truncated by the uint cast.
            return (uint)(time.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        /// <summary>
        /// 时间戳转时间
        /// </summary>
        /// <param name="TimeSpan"></param>
        /// <returns></returns>
        public static DateTime GetDateTime(int TimeSpan)
        {
            // Adds the seconds to baseDateTime, whose Kind is Unspecified because it is parsed
            // from text. ToLocalTime treats Unspecified as UTC, so the result is the local time
            // for that epoch count.
            return baseDateTime.AddSeconds(TimeSpan).ToLocalTime();
        }

        /// <summary>
        /// 将2位16进制转byte
        /// </summary>
        /// <param name="hexStr"></param>
        /// <returns></returns>
        public static byte[] ToBytes(string hexStr)
        {
            // Strips every 0x, then reads consecutive two-character pairs as base-16 bytes; for
            // example, 0x0AFF gives {0x0A, 0xFF}. Unlike HexStrToBytes, it keeps spaces and line
            // breaks, so the input must be bare hex. An odd length makes the last Substring throw,
            // and a non-hex pair makes Convert.ToByte throw.
            hexStr = hexStr.Replace("0x", "");
            int Len = hexStr.Length;
            byte[] result = new byte[Len / 2];
            for (int i = 0; i < Len; i += 2)
            {
                result[i / 2] = Convert.ToByte(hexStr.Substring(i, 2), 16);
            }
            return result;
        }

        /// <summary>
        /// 十六进制字符串转byte
        /// </summary>
        /// <param name="hexStr"></param>
        /// <returns></returns>
        public static byte[] HexStrToBytes(string hexStr)
        {
            // Removes 0x prefixes, spaces, CRLF pairs and lone LFs before pairing, so formatted
            // dumps like the literals in HttpClientPostData parse directly. For example, 1A, a
            // space, 2B, a CRLF and 3C collapse to 1A2B3C and then to {0x1A, 0x2B, 0x3C}. Tabs and
            // lone CR characters are left in and make the parse throw.
            hexStr = hexStr.Replace("0x", "");
            hexStr = hexStr.Replace(" ", "");
            hexStr = hexStr.Replace("\r\n", "");
            hexStr = hexStr.Replace("\n", "");
            int Len = hexStr.Length;
            byte[] result = new byte[Len / 2];
            for (int i = 0; i < Len; i += 2)
            {
                result[i / 2] = Convert.ToByte(hexStr.Substring(i, 2), 16);
            }
            return result;
        }

        /// <summary>
        /// 随机生成key数组
        /// </summary>
        /// <param name="len">长度，默认16</param>
        /// <returns></returns>
        internal static byte[] RandomKey(int len = 16)
        {
            // Fills len bytes from the platform's cryptographic random number generator. A len of
            // 0 returns an empty array, and a negative len throws when the array is allocated.
            byte[] key = new byte[len];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(key);
            return key;
        }

        internal static long GetTimeMillis(DateTime dateTime)
        {
            // Milliseconds from baseDateTime, with no time-zone conversion. The DateTime is used
            // as given, whatever its Kind, and the fractional part is truncated by the long cast.
            return (long)(dateTime - baseDateTime).TotalMilliseconds;
        }

        internal static DateTime GetDateTimeFromMillis(long millis)
        {
            // Converts milliseconds to ticks at 10,000 ticks per millisecond, then adds a fixed
            // eight hours instead of using the local zone. For example, millis 0 gives
            // baseDateTime plus 8 hours. Because GetTimeMillis applies no offset, the two methods
            // do not round-trip exactly.
            return baseDateTime.AddTicks(millis * 10000).AddHours(8);
        }

        internal static bool IsIPZero(byte[] ip)
        {
            // Returns true when every byte is zero, including for an empty array. The first
            // nonzero byte ends the scan with false.
            for (int i = 0; i < ip.Length; i++)
                if (ip[i] != 0x00)
                    return false;
            return true;
        }

        /// <summary>
        /// 返回IP格式如：127.0.0.1
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        internal static string GetIpStringFromBytes(byte[] ip)
        {
            // Uses only the first four bytes, so the array needs at least four. The & 0xFF widens
            // each byte to an int in 0–255 for formatting.
            return string.Format("{0}.{1}.{2}.{3}", ip[0] & 0xFF, ip[1] & 0xFF, ip[2] & 0xFF, ip[3] & 0xFF);
        }

        /// <summary>
        /// 字符串IP转bytes数组
        /// </summary>
        /// <param name="ip">指定IP字符串</param>
        /// <returns></returns>
        internal static byte[] IpToBytes(string ip)
        {
            // Anything other than exactly four dot-separated parts returns four zero bytes instead
            // of failing. With four parts, int.Parse throws on non-numeric text. Under default
            // unchecked arithmetic the byte cast keeps only the low 8 bits, so 300 becomes 44.
            byte[] result = new byte[4];
            string[] res = ip.Split('.');
            if (res.Length == 4) { for (int i = 0; i < 4; i++) { result[i] = (byte)int.Parse(res[i]); } }
            return result;
        }

        /// <summary>
        /// bytes转16进制字符串
        /// </summary>
        /// <param name="bs"></param>
        /// <param name="NewLine"></param>
        /// <param name="Format"></param>
        /// <returns></returns>
        public static string ToHex(byte[] bs, string NewLine = "", string Format = "{0} ")
        {
            try
            {
                // null returns an empty string. Any exception inside, for example from a malformed
                // Format string, is swallowed and also gives an empty string.
                if (bs == null)
                    return string.Empty;
                int line = 0;
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                foreach (byte b in bs)
                {
                    // NewLine is inserted before bytes 0, 16, 32 and so on, so each line holds 16
                    // formatted bytes. The first insertion comes before any byte and is removed by
                    // the final Trim when NewLine is whitespace.
                    if (line++ % 16 == 0)
                        sb.Append(NewLine);
                    sb.AppendFormat(Format, b.ToString("X2"));
                }
                // Trim drops the trailing separator left by the default format. For example,
                // {0x0A, 0xFF} with the defaults gives 0A FF.
                return sb.ToString().Trim();
            }
            catch (Exception)
            { }
            return string.Empty;
        }

        /// <summary>
        /// 根据传入字节数组返回16进制格式化字符串
        /// </summary>
        /// <param name="bs"></param>
        /// <returns></returns>
        public static string Format(byte[] bs)
        {
            // Produces a dump of 16 space-separated uppercase pairs per line, with lines separated
            // by CRLF. For example, 20 bytes give one full line and a second line of 4 pairs.
            return ToHex(bs, "\r\n", "{0} ");
        }

        /// <summary>
        /// 获取指定路径在运行路径下的绝对物理路径
        /// </summary>
        /// <param name="path"></param>
        /// <param name="CreateDirectory">如果存在目录，是否创建</param>
        /// <returns></returns>
        public static string MapPath(string path = "", bool CreateDirectory = true)
        {
            // With no path, returns the directory holding the executing assembly and creates
            // nothing.
            if (string.IsNullOrWhiteSpace(path))
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            else
            {
                // Path.Combine returns its second argument unchanged when that argument is rooted,
                // so an absolute path bypasses the assembly directory. GetFullPath then resolves
                // any .. segments.
                path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), path);
                path = Path.GetFullPath(path);
                // The whole result is treated as a directory. With CreateDirectory true, the
                // default, the path is created when missing, so passing a file name here would
                // create a directory with that name.
                if (CreateDirectory)
                    if (!Directory.Exists(path))
                        Directory.CreateDirectory(path);
            }
            return path;
        }

        /// <summary>
        /// 根据通过MapPath函数转换成物理路径，并且路径的文件名必须是完整的可用,参数为相对于应用程序所在目录的相对路径
        /// </summary>
        /// <param name="file">文件通过MapPath转换后的路径</param>
        /// <param name="CreateDirectory">如果file不在应用程序目录下,是否创建上级目录</param>
        /// <returns></returns>
        public static string MapFile(string file, bool CreateDirectory = false)
        {
            // Only when asked, creates the parent directory of the mapped file. The base comes
            // from MapPath() with no argument, so no directory is created for the base itself.
            if (CreateDirectory)
            {
                var dir = Path.GetDirectoryName(Path.Combine(MapPath(), file));
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
            }
            // Returns the full path of file relative to the assembly directory. A rooted file
            // argument resolves to its own full path.
            return Path.GetFullPath(Path.Combine(MapPath(), file));
        }

        /// <summary>
        /// 复制目录下的全部文件和子目录到目标目录，已存在的文件被覆盖
        /// </summary>
        public static void CopyFile(string srcDir, string destDir)
        {
            // Creates destDir first, with no error if it already exists, then copies each file
            // with overwrite and recurses into each subdirectory, so the whole tree is mirrored.
            // Files in destDir that are absent from srcDir are left alone.
            Directory.CreateDirectory(destDir);
            foreach (string file in Directory.GetFiles(srcDir))
                File.Copy(file, Path.Combine(destDir, Path.GetFileName(file)), true);
            foreach (string dir in Directory.GetDirectories(srcDir))
                CopyFile(dir, Path.Combine(destDir, Path.GetFileName(dir)));
        }


        /// <summary>
        /// 获取登录密码
        /// </summary>
        /// <param name="QQ">QQ号</param>
        /// <param name="Password">密码</param>
        /// <param name="VerifyCode">验证码</param>
        /// <returns></returns>
        internal static string GetPwd(uint QQ, string Password, string VerifyCode)
        {
            // The MD5 of the UTF-8 password bytes becomes the 16-byte input of the overload below.
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            return GetPwd(QQ, md5.ComputeHash(Encoding.UTF8.GetBytes(Password)), VerifyCode);
        }

        /// <summary>
        /// 获取登录密码
        /// </summary>
        /// <param name="QQ"></param>
        /// <param name="Password"></param>
        /// <param name="VerifyCode"></param>
        /// <returns></returns>
        internal static string GetPwd(uint QQ, byte[] Password, string VerifyCode)
        {
            // Hashes the password digest, a zero uint and the account number, as ByteBuffer writes
            // them, with MD5 and renders the result as 32 uppercase hex characters. It then
            // appends the verify code in upper case, hashes that UTF-8 text with MD5 again and
            // returns it as 32 uppercase hex characters. VerifyCode must not be null, because
            // ToUpper is called on it.
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            ByteBuffer buf = new ByteBuffer();
            buf.Write(Password);
            buf.Write((uint)0x00);
            buf.Write(QQ);
            byte[] data = md5.ComputeHash(buf.ToArray());
            StringBuilder sb = new StringBuilder();
            data.ToList().ForEach(b => sb.Append(b.ToString("X2")));
            sb.Append(VerifyCode.ToUpper());
            data = md5.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString()));
            sb.Clear();
            data.ToList().ForEach(b => sb.Append(b.ToString("X2")));
            //得出来的 md5值 要全部是大写,
            return sb.ToString();
        }

        /// <summary>
        /// SHA1 加密，返回大写字符串
        /// </summary>
        /// <param name="sha1_str">要加密的字符串</param>
        /// <returns></returns>
        internal static string sha1(string sha1_str)
        {
            // ASCIIEncoding replaces every non-ASCII character with a question mark before
            // hashing. Inputs that differ only in such characters therefore give the same hash.
            SHA1 sha1 = new SHA1CryptoServiceProvider();
            ASCIIEncoding ASCII_Code = new ASCIIEncoding();
            byte[] byBuffer = ASCII_Code.GetBytes(sha1_str);
            byte[] byEncry = sha1.ComputeHash(byBuffer);
            // BitConverter gives dash-separated uppercase pairs; removing the dashes leaves 40
            // uppercase hex characters.
            return BitConverter.ToString(byEncry).Replace("-", "");
        }

        /// <summary>
        /// Pool of punctuation characters used by GetRandomChar. The array is mutable and internal,
        /// so any change to it alters every later result.
        /// </summary>
        internal static char[] chars = "。.,<>/?;:'[{]}=+-_)(*&^%$#@!~`".ToArray();

        /// <summary>
        /// 获取随机字符
        /// </summary>
        /// <param name="count">数量</param>
        /// <returns></returns>
        internal static string GetRandomChar(int count)
        {
            // Shuffles a copy of chars by pairing each character with a random byte and sorting by
            // those bytes, then returns the first count characters. No pool position is picked
            // twice. A count above the pool size returns the whole shuffled pool, and zero gives
            // an empty string.
            Random random = new Random(Guid.NewGuid().GetHashCode());
            byte[] rands = new byte[chars.Length];
            random.NextBytes(rands);
            char[] shuffled = chars.ToArray();
            // Array.Sort with a keys array reorders shuffled to follow the sorted rands, and that
            // reordering is the shuffle. chars itself is untouched, because shuffled is a copy.
            Array.Sort(rands, shuffled);
            return string.Join("", shuffled.Take(count));
        }

        /// <summary>
        /// 随机生成颜色
        /// </summary>
        public static Color GetRandomColor()
        {
            // A new Random is created on every call. r and g fall in 0–255, since the upper bound
            // of Next is exclusive.
            var random = new Random();
            int r = random.Next(256);
            int g = random.Next(256);
            // Blue fills the gap up to a sum of 400 and is clamped to 0–255. For example, r=100
            // and g=50 give b=250; r=50 and g=50 give 300, clamped to 255; r=250 and g=200 give 0.
            var b = r + g > 400 ? 0 : 400 - r - g;
            b = b > 255 ? 255 : b;
            return Color.FromArgb(r, g, b);
        }

        /// <summary>
        /// 随机生成亮色
        /// </summary>
        public static Color GetRandomBrightColor()
        {
            // Red and green come from 200–254, so r+g lies in 400–508.
            var random = new Random();
            var r = random.Next(200, 255);
            var g = random.Next(200, 255);
            var b = random.Next(255);
            // Whenever r+g exceeds 400, b becomes the excess (1–108) and the random b is
            // discarded. Only r=g=200 keeps the random value.
            b = r + g > 400 ? r + g - 400 : b;//如果r,g,值都很大，则b=r+g-400;
            b = b > 255 ? 255 : b;
            // The inversion turns a small excess into a strong blue: r=220 and g=230 give an
            // excess of 50 and a final b of 205. The clamp above keeps b within 0–255 before the
            // subtraction.
            b = 255 - b;//反转颜色
            return Color.FromArgb(r, g, b);
        }

        /// <summary>
        /// 将List转换成用","连接的字符串。
        /// </summary>
        /// <typeparam name="T">TKey.GetType,String</typeparam>
        /// <param name="lists"></param>
        /// <returns></returns>
        public static string ListToString<T>(IList<T> lists)
        {
            // null returns an empty string. Otherwise the items are joined with commas using each
            // item's ToString, and null items become empty entries.
            if (lists == null)
                return string.Empty;
            return string.Join(",", lists.ToArray());
        }

        /// <summary>
        /// 将逗号隔开的字符串转换为List
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns></returns>
        public static List<uint> StrToList(string str)
        {
            // Alias of ToUintList with the same parsing rules.
            return ToUintList(str);
        }

        /// <summary>
        /// 将逗号隔开的字符串转换为List
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns></returns>
        public static List<uint> ToUintList(string str)
        {
            // Null, empty or whitespace input returns an empty list.
            var list = new List<uint>();
            try
            {
                if (!string.IsNullOrWhiteSpace(str))
                {
                    // Takes every run of decimal digits as a number, whatever separates them. For
                    // example, "12, a34;-5" gives 12, 34 and 5, because letters and the minus sign
                    // are ignored.
                    for (Match match = Regex.Match(str, @"\d+"); match.Success; match = match.NextMatch())
                    {
                        // Runs too large for uint, or digits uint.TryParse does not accept, fail
                        // TryParse and are skipped instead of throwing.
                        if (uint.TryParse(match.Value, out uint n)) list.Add(n);
                    }
                }
            }
            catch { }
            return list;
        }

        /// <summary>
        /// 将逗号隔开的字符串转换为List
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns></returns>
        public static List<long> StrToListLong(string str)
        {
            // Alias of ToLongList with the same parsing rules.
            return ToLongList(str);
        }

        /// <summary>
        /// 将逗号隔开的字符串转换为List
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns></returns>
        public static List<long> ToLongList(string str)
        {
            var list = new List<long>();
            try
            {
                if (!string.IsNullOrWhiteSpace(str))
                {
                    // Same digit-run extraction as ToUintList, but parsed as long, so values up to
                    // long.MaxValue survive. A minus sign is still ignored, so every result is
                    // non-negative.
                    for (Match match = Regex.Match(str, @"\d+"); match.Success; match = match.NextMatch())
                    {
                        if (long.TryParse(match.Value, out long n)) list.Add(n);
                    }
                }
            }
            catch { }
            return list;
        }

        /// <summary>
        /// 换行分隔数组(第一项数据作为文件名，第二项数据为URL)
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static List<string[]> ToStringArrList(string str)
        {
            // Uses two columns per block.
            return ToStringArrList(str, 2);
        }

        /// <summary>
        /// 换行分隔数组
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static List<string[]> ToStringArrList(string str, int col)
        {
            // Null or whitespace input returns an empty list.
            if (string.IsNullOrWhiteSpace(str))
                return new List<string[]>();


            var list = new List<string[]>();
            // Blocks are separated by a blank line, written as CRLF CRLF or CR CR; text using only
            // LF line endings stays one block. Each block is split on CR and LF characters into at
            // most col pieces, with empty pieces removed. When a block has more lines than col,
            // the last piece keeps the rest of the block.
            str.Split(new[] { "\r\n\r\n", "\r\r" }, StringSplitOptions.RemoveEmptyEntries).ToList().ForEach(t => list.Add(t.Split("\r\n".ToCharArray(), col, StringSplitOptions.RemoveEmptyEntries)));
            return list;
        }

        /// <summary>
        /// After the whole string is trimmed, each non-empty line, split on CRLF or CR, becomes an
        /// int array of its digit runs via ToIntList. A line without digits gives an empty array,
        /// and LF-only line breaks keep lines together.
        /// </summary>
        public static List<int[]> ToIntArrList(string str)
        {

            if (string.IsNullOrWhiteSpace(str))
                return new List<int[]>();


            var list = new List<int[]>();
            str.Trim().Split(new[] { "\r\n", "\r" }, StringSplitOptions.RemoveEmptyEntries).ToList().ForEach(t => list.Add(StrToIntList(t).ToArray()));
            return list;
        }

        public static List<string> ToStringList(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return new List<string>();

            // Splits on blank lines only; whitespace and single line breaks inside a block are
            // kept.
            return str.Split(new[] { "\r\n\r\n", "\r\r" }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        /// <summary>
        /// 将逗号隔开的字符串转换为List
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns></returns>
        public static List<int> StrToIntList(string str)
        {
            // Alias of ToIntList with the same parsing rules.
            return ToIntList(str);
        }

        /// <summary>
        /// 将逗号隔开的字符串转换为List
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns></returns>
        public static List<int> ToIntList(string str)
        {
            var list = new List<int>();
            try
            {
                if (!string.IsNullOrWhiteSpace(str))
                {
                    // Digit runs are parsed as int; runs beyond int.MaxValue are skipped.
                    for (Match match = Regex.Match(str, @"\d+"); match.Success; match = match.NextMatch())
                    {
                        if (int.TryParse(match.Value, out int n)) list.Add(n);
                    }
                }
            }
            catch { }
            return list;
        }

        public static List<double> ToDoubleList(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return new List<double>();

            var list = new List<double>();

            // Tokens are split on space, ASCII comma, full-width comma, CR and LF. double.TryParse
            // uses the current culture's number format, and tokens it rejects are dropped. Under a
            // culture using a dot decimal point, "1.5, 2，x" gives 1.5 and 2.
            str.Split(" ,，\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList().ForEach(
                t =>
                {
                    double g = 0;
                    if (double.TryParse(t, out g))
                        list.Add(g);
                }
                );
            return list;
        }

        /// <summary>
        /// 将逗号隔开的字符串转换为HashSet
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns></returns>
        public static HashSet<uint> StrToHashSet(string str)
        {
            // Duplicate numbers collapse, so "3,3,4" gives a set holding 3 and 4.
            return new HashSet<uint>(ToUintList(str));
        }

        /// <summary>
        /// 将二进制数据写入到对应的文件夹
        /// </summary>
        /// <param name="QQ">DWQQ，保存文件的文件名</param>
        /// <param name="data">二进制数据</param>
        internal static void WriteVerifyCode(uint QQ, byte[] data)
        {
            // MapPath creates the Verify directory under the assembly directory when it is
            // missing, and the file is named after the account number.
            string path = MapPath("Verify");
            string file = System.IO.Path.Combine(path, QQ.ToString() + ".png");
            // Data is appended by default. When data is longer than four bytes and starts with the
            // four bytes tested below, the file is recreated instead, so a new image replaces the
            // old one and later chunks append to it. Empty data appends nothing but still creates
            // the file if it is missing.
            FileMode mode = FileMode.Append;

            if (data.Length > 4 && data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4e && data[3] == 0x47)
                mode = FileMode.Create;

            // FileShare.ReadWrite lets other code open the file for reading or writing while this
            // write is in progress.
            using (System.IO.FileStream fs = new System.IO.FileStream(file, mode, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite))
            {
                fs.Write(data, 0, data.Length);
                fs.Close();
            }
        }

        /// <summary>
        /// 清除昵称中的HTML字符
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string ReplaceNick(string str)
        {
            // Null or whitespace is returned unchanged, without trimming.
            if (string.IsNullOrWhiteSpace(str))
                return str;
            // Decoding runs first, so the next pattern strips entities that survive one decode.
            // For example, &amp;lt;b&amp;gt;Tom decodes to &lt;b&gt;Tom and then becomes bTom.
            str = HttpUtility.HtmlDecode(str);
            str = Regex.Replace(str, "&[^;]+;", "");
            // The lazy match removes each tag on its own. A tag that spans a line break is kept,
            // because . does not match a newline.
            str = Regex.Replace(str, "<.+?>", "");
            return str.Trim();
        }

        /// <summary>
        /// AES 加密
        /// </summary>
        /// <param name="str">要加密的字符串</param>
        /// <param name="key">AES 密钥</param>
        /// <returns></returns>
        public static string Encrypt(string str, string key)
        {
            // The MD5 digest of the UTF-8 key is a 16-byte value used both as the AES-128 key and,
            // via Take(16), as the IV. Equal text and key therefore always give equal output.
            byte[] keyArray = System.Text.Encoding.UTF8.GetBytes(key);
            byte[] md5 = new System.Security.Cryptography.MD5CryptoServiceProvider().ComputeHash(keyArray);
            byte[] toEncryptArray = System.Text.Encoding.UTF8.GetBytes(str);
            var aes = new System.Security.Cryptography.AesManaged();
            var cTransform = aes.CreateEncryptor(md5, md5.Take(16).ToArray());
            // AesManaged defaults to CBC mode with PKCS7 padding, so the ciphertext length is the
            // input length rounded up to the next multiple of 16, before Base64 encoding.
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            return Convert.ToBase64String(resultArray);
        }

        /// <summary>
        /// AES 解密
        /// </summary>
        /// <param name="str">要解密的字符串</param>
        /// <param name="key">AES 密钥</param>
        /// <returns></returns>
        public static string Decrypt(string str, string key)
        {
            // Mirrors Encrypt with the same MD5-derived key and IV. Invalid Base64 makes
            // FromBase64String throw, and a wrong key usually fails padding removal with a
            // CryptographicException.
            byte[] keyArray = System.Text.Encoding.UTF8.GetBytes(key);
            byte[] md5 = new System.Security.Cryptography.MD5CryptoServiceProvider().ComputeHash(keyArray);
            byte[] toEncryptArray = Convert.FromBase64String(str);
            var aes = new System.Security.Cryptography.AesManaged();
            var cTransform = aes.CreateDecryptor(md5, md5.Take(16).ToArray());
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            return System.Text.Encoding.UTF8.GetString(resultArray);
        }

        /// <summary>
        /// 替换UBB格式的代码
        /// </summary>
        /// <param name="str">UBB代码字符串</param>
        /// <returns></returns>
        public static string EncodeUBB(this string str)
        {
            // Extension method; null or whitespace input is returned as is.
            if (string.IsNullOrWhiteSpace(str))
                return str;
            // Lazily removes every bracketed run, so [b]hi[/b] becomes hi. With nested brackets
            // the outer closing bracket is left behind, so [a[b]]x gives ]x. Brackets that span a
            // line break are kept.
            return Regex.Replace(str, @"(\[.*?\])", "", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Shape of the JSON reply read by ToDWZ: a status of 0 marks success, and tinyurl carries
        /// the short link.
        /// </summary>
        public class dwz
        {

            public string tinyurl { get; set; }

            public int status { get; set; }

            public string longurl { get; set; }
        }

        /// <summary>
        /// 返回短网址
        /// </summary>
        /// <param name="url">待缩短网址</param>
        /// <returns></returns>
        public static string ToDWZ(this string url)
        {
            if (string.IsNullOrWhiteSpace(url) || !url.Contains("http://"))
                return url;

            try
            {
                using (WebClient client = new WebClient())
                {
                    // Posts the URL-encoded long URL as a single form field and decodes the reply
                    // as UTF-8 JSON.
                    client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    //此网站接口速度比较稳定
                    string html = Encoding.UTF8.GetString(client.UploadData("http://dwz.cn/create.php", "POST", Encoding.UTF8.GetBytes("url=" + HttpUtility.UrlEncode(url, Encoding.UTF8))));
                    dwz d = JSON.Deserialize<dwz>(html);
                    // A null result or a nonzero status falls through to returning the original
                    // URL.
                    if (d != null && d.status == 0)
                        return d.tinyurl;
                }
            }
            catch (Exception ex)

            {

                // Network and parse errors are logged and swallowed, so the caller gets the
                // original URL back instead of an exception.
                QQLog.Error("短网址 ", ex);
            }

            return url;
        }

        /// <summary>
        /// 返回protobuf序列化后的字节流
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        public static byte[] PBSerialize<T>(T t)
        {
            // Serializes with protobuf-net into a MemoryStream, rewinds to position 0 and reads
            // the stream's full length back into a new array.
            using (var ms = new MemoryStream())
            {
                Serializer.Serialize(ms, t);
                BinaryReader br = new BinaryReader(ms);
                ms.Position = 0;
                return br.ReadBytes((int)ms.Length);
            }
        }

        /// <summary>
        /// Reads a T from data with protobuf-net. data must not be null, because the MemoryStream
        /// constructor needs an array.
        /// </summary>
        public static T PBDeserialize<T>(byte[] data)
        {
            using (var ms = new MemoryStream(data))
            {
                return ProtoBuf.Serializer.Deserialize<T>(ms);
            }
        }


        /// <summary>
        /// Gzip压缩
        /// </summary>
        /// <param name="inputBytes"></param>
        /// <returns></returns>
        public static byte[] Compress(byte[] inputBytes)
        {
            // leaveOpen is true, so outStream stays usable after the gzip stream is closed. Close
            // writes the final block and trailer, which is why ToArray must come after it.
            using (MemoryStream outStream = new MemoryStream())
            {
                using (GZipStream zipStream = new System.IO.Compression.GZipStream(outStream, CompressionMode.Compress, true))
                {
                    zipStream.Write(inputBytes, 0, inputBytes.Length);
                    zipStream.Close(); //很重要，必须关闭，否则无法正确解压
                    return outStream.ToArray();
                }
            }
        }
        /// <summary>
        /// zlib 压缩
        /// </summary>
        /// <param name="inputBytes"></param>
        /// <returns></returns>
        public static byte[] ZlibCompress(byte[] inputBytes)
        {
            // The zlib stream is opened without leaveOpen, so closing it also closes outStream.
            // MemoryStream.ToArray still works on a closed stream, which lets the result be read
            // after Close.
            using (MemoryStream outStream = new MemoryStream())
            {
                using (Ionic.Zlib.ZlibStream zipStream = new Ionic.Zlib.ZlibStream(outStream, Ionic.Zlib.CompressionMode.Compress))
                {
                    zipStream.Write(inputBytes, 0, inputBytes.Length);
                    zipStream.Close(); //很重要，必须关闭，否则无法正确解压
                    return outStream.ToArray();
                }
            }
        }

        /// <summary>
        /// Gzip解压缩
        /// </summary>
        /// <param name="inputBytes"></param>
        /// <returns></returns>
        public static byte[] Decompress(byte[] inputBytes)
        {
            // Decompresses the whole gzip payload into memory; malformed input throws from CopyTo.
            using (MemoryStream inStream = new MemoryStream(inputBytes))
            {
                using (MemoryStream outStream = new MemoryStream())
                {
                    using (GZipStream zipStream = new System.IO.Compression.GZipStream(inStream, CompressionMode.Decompress))
                    {
                        zipStream.CopyTo(outStream);
                        zipStream.Close();
                        return outStream.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// 截取字符串
        /// </summary>
        /// <param name="str">字符串</param>
        /// <param name="length">所要截取的长度(未知数,以字节计算)</param>
        /// <returns></returns>
        public static string CutStr(string str, int length)
        {
            // Returns the longest prefix whose GB2312 byte count is at most length, growing the
            // prefix one character at a time and stopping at the first one that overflows. For
            // example, "ab中" with length 3 counts 1, 2 and then 4 bytes, so "ab" is returned. null
            // gives an empty string, and a string that already fits is returned whole.
            if (str == null)
                return string.Empty;
            for (int i = 1; i <= str.Length; i++)
                if (System.Text.Encoding.GetEncoding("gb2312").GetByteCount(str.Substring(0, i)) > length)
                    return str.Substring(0, i - 1);
            return str;
        }

        #region 处理IE7及以上版本兼容性



        /// <summary>
        /// 处理IE7及以上版本兼容性
        /// </summary>
        /// <param name="ieVersion">IE版本号</param>
        public static void SetWebBrowserFeatures(int ieVersion)
        {
            //处理IE7及以上版本兼容性 
            if (LicenseManager.UsageMode != LicenseUsageMode.Runtime)
                return;

            // The executable's file name is the registry value name, so these settings apply only
            // to processes with that name.
            var appName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
            // Emulation mode from GeoEmulationModee; for example, version 9 gives 9000.
            uint emMode = GeoEmulationModee(ieVersion);

            // Both values are written as DWORDs under the current user's FeatureControl key.
            // Registry.SetValue creates the subkeys if they are missing.
            string keyPath = @"HKEY_CURRENT_USER\Software\Microsoft\Internet Explorer\Main\FeatureControl\";
            Registry.SetValue(keyPath + "FEATURE_BROWSER_EMULATION", appName, emMode, RegistryValueKind.DWord);
            Registry.SetValue(keyPath + "FEATURE_ENABLE_CLIPCHILDREN_OPTIMIZATION", appName, 1, RegistryValueKind.DWord);
        }

        /// <summary>
        /// Returns the installed browser's major version from HKLM, reading svcVersion first and
        /// Version only when svcVersion is absent. For example, 11.0.9600 gives 11. If both values
        /// are missing, or the major version is below 7, it throws ApplicationException; unparsable
        /// text leaves the version at 0 and so throws too.
        /// </summary>
        public static int GetBrowserVersion()
        {
            int ieVersion = 0;

            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer", RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.QueryValues))
            {

                object data = rk.GetValue("svcVersion");
                if (data == null)
                {
                    data = rk.GetValue("Version");
                    if (data == null)
                        throw new ApplicationException("Microsoft Internet Explorer is required!");
                }
                // Only the text before the first dot is parsed, and TryParse leaves 0 when that
                // text is not a number.
                int.TryParse(data.ToString().Split('.')[0], out ieVersion);


            }
            if (ieVersion < 7)
            {
                throw new ApplicationException("不支持的浏览器版本!");
            }
            return ieVersion;

        }

        /// <summary>
        /// Maps versions 7 through 11 to the version times 1000. Any other value, higher or lower,
        /// falls back to 11000, so 12 and 6 both give 11000.
        /// </summary>
        public static uint GeoEmulationModee(int browserVersion)
        {
            /*
             * <meta content="IE=EmulateIE7" http-equiv="X-UA-Compatible">         // 以IE7显示页面
                <meta content="IE=EmulateIE8" http-equiv="X-UA-Compatible">         // 以IE8显示页面
                <meta content="IE=EmulateIE9" http-equiv="X-UA-Compatible">     // 以IE9显示页面 
                <meta content="IE=EmulateIE10" http-equiv="X-UA-Compatible">     // 以IE10显示页面
                <meta content="IE=EmulateIE11" http-equiv="X-UA-Compatible">     // 以IE11显示页面  
             */
            uint ieMode = 11000;
            switch (browserVersion)
            {
                case 7:
                    ieMode = 7000;
                    break;
                case 8:
                    ieMode = 8000;
                    break;
                case 9:
                    ieMode = 9000;
                    break;
                case 10:
                    ieMode = 10000;
                    break;
                case 11:

                    ieMode = 11000;
                    break;
            }
            return ieMode;
        }

        #endregion

        #endregion

        #region 公开属性
        /// <summary> 
        /// 2100-01-01
        /// </summary>
        public static readonly DateTime Year2100 = new DateTime(2100, 1, 1);

        #endregion
        /// <summary>
        /// 360wifi定位用地及连接索引值
        /// </summary>
        internal static uint HTTPCONNIndex = 38;
        /// <summary>
        /// 获取时间差起始时间
        /// 1970-1-1 00:00:00:00
        /// </summary>
        internal static DateTime baseDateTime = DateTime.Parse("1970-1-01 00:00:00.000");

        /// <summary>
        /// 获取随机数
        /// </summary>
        public static Random Random = new Random((int)DateTime.Now.Ticks);

        /// <summary>
        /// Maps uppercase hex text to strings. Each listed key spells the UTF-8 bytes of its entry
        /// in hex, for example 226, 152, 157 as E2 98 9D, and each value is the string those bytes
        /// decode to. Hex produced by ToHex with the spaces removed has the same form. The table is
        /// a mutable static Dictionary built once, when the class is initialized.
        /// </summary>
        internal static Dictionary<string, string> SymbolFaceInfos = new Dictionary<string, string>
        {
            {"F09F98A5",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 152, 165  })},
{"F09F988F",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 152, 143 })},
{"F09F9894",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 152, 148 })},
{"F09F9881",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 152, 129 })},
{"F09F9889",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 152, 137 })},
{"F09F98B1",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 152, 177 })},
{"F09F989A",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 152, 154 })},
{"F09F9896",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 152, 150 })},
{"F09F989D",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 152, 157 })},
{"F09F988C",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 152, 140 })},
{"F09F98A8",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 152, 168 })},
{"F09F98B7",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 152, 183 })},
{"F09F98B3",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 152, 179 })},
{"F09F9892",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 152, 146 })},
{"F09F98B0",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 152, 176 })},
{"F09F98B2",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 152, 178 })},
{"F09F98AD",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 152, 173 })},
{"F09F989C",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 152, 156 })},
{"F09F9898",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 152, 152 })},
{"F09F98A1",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 152, 161 })},
{"F09F92AA",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 146, 170 })},
{"F09F918A",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 138 })},
{"F09F918D",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 141 })},
{"E2989D",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 226, 152, 157 })},
{"F09F918F",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 143 })},
{"E29C8C",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 226, 156, 140 })},
{"F09F918E",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 142 })},
{"F09F998F",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 153, 143 })},
{"F09F918C",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 140 })},
{"F09F9188",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 136 })},
{"F09F9189",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 137 })},
{"F09F9186",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 134 })},
{"F09F9187",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 135 })},
{"F09F9180",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 128 })},
{"F09F9183",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 131 })},
{"F09F9184",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 132 })},
{"F09F9182",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 130 })},
{"F09F8D9A",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 141, 154 })},
{"F09F8D9D",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 141, 157 })},
{"F09F8D9C",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 141, 156 })},
{"F09F8D99",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 141, 153 })},
{"F09F8DA7",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 141, 167 })},
{"F09F8DA3",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 141, 163 })},
{"F09F8E82",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 142, 130 })},
{"F09F8D9E",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 141, 158 })},
{"F09F8D94",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 141, 148 })},
{"F09F8DB3",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 141, 179 })},
{"F09F8D9F",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 141, 159 })},
{"F09F8DBA",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 141, 186 })},
{"F09F8DBB",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 141, 187 })},
{"F09F8DB8",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 141, 184 })},
{"E29895",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 226, 152, 149 })},
{"F09F8D8E",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 141, 142 })},
{"F09F8D8A",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 141, 138 })},
{"F09F8D93",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 141, 147 })},
{"F09F8D89",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 141, 137 })},
{"F09F928A",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 146, 138 })},
{"F09F9AAC",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 154, 172 })},
{"F09F8E84",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 142, 132 })},
{"F09F8CB9",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 140, 185 })},
{"F09F8E89",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 142, 137 })},
{"F09F8CB4",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 140, 180 })},
{"F09F929D",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 146, 157 })},
{"F09F8E80",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 142, 128 })},
{"F09F8E88",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 142, 136 })},
{"F09F909A",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 144, 154 })},
{"F09F928D",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 146, 141 })},
{"F09F92A3",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 146, 163 })},
{"F09F9191",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 145 })},
{"F09F9494",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 148, 148 })},
{"E2AD90",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 226, 173, 144 })},
{"E29CA8",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 226, 156, 168 })},
{"F09F92A8",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 146, 168 })},
{"F09F92A6",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 146, 166 })},
{"F09F94A5",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 148, 165 })},
{"F09F8F86",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 143, 134 })},
{"F09F92B0",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 146, 176 })},
{"F09F92A4",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 146, 164 })},
{"E29AA1",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 226, 154, 161 })},
{"F09F91A3",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 163 })},
{"F09F92A9",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 146, 169 })},
{"F09F9289",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 146, 137 })},
{"E299A8",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 226, 153, 168 })},
{"F09F93AB",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 147, 171 })},
{"F09F9491",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 148, 145 })},
{"F09F9492",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 148, 146 })},
{"E29C88",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 226, 156, 136})},
{"F09F9A84",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 154, 132  })},
{"F09F9A97",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 154, 151  })},
{"F09F9AA4",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 154, 164 })},
{"F09F9AB2",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 154, 178 })},
{"F09F908E",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 144, 142 })},
{"F09F9A80",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 154, 128 })},
{"F09F9A8C",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 154, 140 })},
{"E29BB5",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 226, 155, 181 })},
{"F09F91A9",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 169 })},
{"F09F91A8",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 168 })},
{"F09F91A7",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 167 })},
{"F09F91A6",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 166 })},
{"F09F90B5",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 144, 181 })},
{"F09F9099",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 144, 153 })},
{"F09F90B7",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 144, 183 })},
{"F09F90A4",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 144, 164 })},
{"F09F90A8",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 144, 168 })},
{"F09F90AE",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 144, 174 })},
{"F09F9094",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 144, 148 })},
{"F09F90B8",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 144, 184 })},
{"F09F91BB",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 187 })},
{"F09F9280",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 146, 128 })},
{"F09F909B",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 144, 155 })},
{"F09F90A0",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 144, 160 })},
{"F09F90B6",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 144, 182 })},
{"F09F90AF",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 144, 175 })},
{"F09F91BC",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 188 })},
{"F09F90A7",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 144, 167 })},
{"F09F90B3",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 144, 179 })},
{"F09F90AD",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 144, 173 })},
{"F09F9192",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 146 })},
{"F09F9197",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 151 })},
{"F09F9284",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 146, 132 })},
{"F09F91A0",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 160 })},
{"F09F91A2",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 162 })},
{"F09F8C82",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 140, 130 })},
{"F09F919C",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 156 })},
{"F09F9199",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 153 })},
{"F09F9195",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 149 })},
{"F09F919F",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 145, 159 })},
{"E29881",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 226, 152, 129 })},
{"E29880",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 226, 152, 128 })},
{"E29894",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 226, 152, 148 })},
{"F09F8C99",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 140, 153 })},
{"E29B84",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 226, 155, 132 })},
{"E2AD95",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 226, 173, 149 })},
{"E29D8C",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 226, 157, 140 })},
{"E29D94",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 226, 157, 148 })},
{"E29D95",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 226, 157, 149 })},
{"E2988E",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 226, 152, 142 })},
{"F09F93B7",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 147, 183 })},
{"F09F93B1",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 147, 177 })},
{"F09F93A0",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 147, 160 })},
{"F09F92BB",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 146, 187 })},
{"F09F8EA5",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 142, 165 })},
{"F09F8EA4",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 142, 164 })},
{"F09F94AB",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 148, 171 })},
{"F09F92BF",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 146, 191 })},
{"F09F9293",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 146, 147 })},
{"E299A3",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 226, 153, 163 })},
{"F09F8084",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 128, 132 })},
{"E380BD",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 227, 128, 189 })},
{"F09F8EB0",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 142, 176 })},
{"F09F9AA5",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 154, 165 })},
{"F09F9AA7",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 154, 167 })},
{"F09F8EB8",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 142, 184 })},
{"F09F9288",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 146, 136 })},
{"F09F9B80",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 155, 128 })},
{"F09F9ABD",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 154, 189 })},
{"F09F8FA0",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 143, 160 })},
{"E29BAA",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 226, 155, 170 })},
{"F09F8FA6",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 143, 166 })},
{"F09F8FA5",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 143, 165 })},
{"F09F8FA8",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 143, 168 })},
{"F09F8FA7",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 143, 167 })},
{"F09F8FAA",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 143, 170 })},
{"F09F9AB9",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 154, 185 })},
{"F09F9ABA",System.Text.UTF8Encoding.UTF8.GetString(new byte[]{ 240, 159, 154, 186 })}

        };
    }
}
