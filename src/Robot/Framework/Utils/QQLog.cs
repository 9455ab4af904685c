/*
 * Writes timestamped log lines to one file per day under a folder built from QQ. When LogEvent has
 * a handler, lines go to that handler instead. The lock serializes the day check and the file
 * writes, and the file name is cached until the day of month changes. Errors while writing the
 * file are swallowed.
 */
using System;
using System.IO;

namespace Robot.Framework.Utils
{
    public static class QQLog
    {
        private static readonly object obj = new object();
        /// <summary>
        /// No day of month equals 0, so the first write always computes the file name.
        /// </summary>
        private static int lastDay = 0;

        /// <summary>
        /// Set this before the first write of a day, because the path built from it is cached and a
        /// later change only takes effect once the day changes.
        /// </summary>
        public static uint QQ;

        private static string filename = null;

        public delegate void Log(string format, params object[] args);
        public static Log LogEvent = null;

        /// <summary>
        /// 写入日志格式化
        /// </summary>
        public static void Write(string format, params object[] p)
        {
            if (LogEvent != null)
            {
                LogEvent(format, p);
                return;
            }

            try {
                lock (obj) {
                    DateTime t = DateTime.Now;
                    //过了零点新建日志   
                    if (t.Day != lastDay)
                    {
                        filename = Path.Combine(Util.MapPath(String.Format("QQ/{0}/Log", QQ), true), t.ToString("yyyyMMdd") + ".log");
                        lastDay = t.Day;
                        if (!File.Exists(filename))
                            File.AppendAllText(filename, t.ToString() + " 本文档仅供技术人员改进程序和查找bug所用，对于显示的异常等信息不必过于担心。\r\n");
                    }

                    // With no arguments the format is written literally, so braces in a plain
                    // message are not parsed.
                    if (p != null && p.Length > 0)
                    {
                        File.AppendAllText(filename, t.ToString() + " " + string.Format(format, p) + "\r\n");
                    }
                    else
                    {
                        File.AppendAllText(filename, t.ToString() + " " + format + "\r\n");
                    }
                }
            } catch (Exception) { 
            }
        }

        /// <summary>
        /// 写入日志格式化
        /// </summary>
        public static void Error(System.Exception ex, string format, params object[] args)
        {
            // Arguments are applied only when there are some, and both paths end in the object
            // overload below.
            if (args.Length > 0)
                Error(string.Format(format, args), ex);
            else
                Error(format, ex);
        }

        /// <summary>
        /// 写入日志自动格式化数组或对象
        /// </summary>
        public static void Error(object source, System.Exception ex)
        {
            // Text, message and stack trace each take their own line, and the trailing break plus
            // Write's own leaves a blank line after each entry.
            Write("{0}\r\n{1}\r\n{2}\r\n", source, ex.Message, ex.StackTrace);
        }
    }
}
