/*
 * Turns a UTF-8 byte array into text, one character at a time, using the lead byte's range to pick
 * a sequence length of 1, 2, 3 or 4 bytes. Three- and four-byte sequences are formatted as
 * upper-case hex and looked up in the static emojis list. A match is written as a "[0x...]"
 * marker, and any other sequence is decoded as normal text.
 */
using System.Collections.Generic;

namespace Robot.Framework.Entities
{
    internal class Emoji
    {

        /// <summary>
        /// Splitting on CR and LF as separate characters with RemoveEmptyEntries drops the blank
        /// pieces around each line break, leaving only the upper-case hex entries that Parse's X2
        /// formatting can match.
        /// </summary>
        internal static List<string> emojis = new List<string>("\r\nF09F98A5\r\nF09F988F\r\nF09F9894\r\nF09F9881\r\nF09F9889\r\nF09F98B1\r\nF09F9896\r\nF09F989A\r\nF09F989D\r\nF09F988C\r\nF09F98A8\r\nF09F98B7\r\nF09F98B3\r\nF09F9892\r\nF09F98B0\r\nF09F98B2\r\nF09F98AD\r\nF09F989C\r\nF09F9898\r\nF09F98A1\r\nF09F92AA\r\nF09F918A\r\nF09F918D\r\nE2989D\r\nF09F918F\r\nE29C8C\r\nF09F918E\r\nF09F998F\r\nF09F918C\r\nF09F9188\r\nF09F9189\r\nF09F9186\r\nF09F9187\r\nF09F9180\r\nF09F9183\r\nF09F9184\r\nF09F9182\r\nF09F8D9A\r\nF09F8D9D\r\nF09F8D9C\r\nF09F8D99\r\nF09F8DA7\r\nF09F8DA3\r\nF09F8E82\r\nF09F8D9E\r\nF09F8D94\r\nF09F8DB3\r\nF09F8D9F\r\nF09F8DBA\r\nF09F8DBB\r\nF09F8DB8\r\nE29895\r\nF09F8D8E\r\nF09F8D8A\r\nF09F8D93\r\nF09F8D89\r\nF09F928A\r\nF09F9AAC\r\nF09F8E84\r\nF09F8CB9\r\nF09F8E89\r\nF09F8CB4\r\nF09F929D\r\nF09F8E80\r\nF09F8E88\r\nF09F909A\r\nF09F928D\r\nF09F92A3\r\nF09F9191\r\nF09F9494\r\nE2AD90\r\nE29CA8\r\nF09F92A8\r\nF09F92A6\r\nF09F94A5\r\nF09F8F86\r\nF09F92B0\r\nF09F92A4\r\nE29AA1\r\nF09F91A3\r\nF09F92A9\r\nF09F9289\r\nE299A8\r\nF09F93AB\r\nF09F9491\r\nF09F9492\r\nE29C88\r\nF09F9A84\r\nF09F9A97\r\nF09F9AA4\r\nF09F9AB2\r\nF09F908E\r\nF09F9A80\r\nF09F9A8C\r\nE29BB5\r\nF09F91A9\r\nF09F91A8\r\nF09F91A7\r\nF09F91A6\r\nF09F90B5\r\nF09F9099\r\nF09F90B7\r\nF09F90A4\r\nF09F90A8\r\nF09F90AE\r\nF09F9094\r\nF09F90B8\r\nF09F91BB\r\nF09F9280\r\nF09F909B\r\nF09F90A0\r\nF09F90B6\r\nF09F90AF\r\nF09F91BC\r\nF09F90A7\r\nF09F90B3\r\nF09F90AD\r\nF09F9192\r\nF09F9197\r\nF09F9284\r\nF09F91A0\r\nF09F91A2\r\nF09F8C82\r\nF09F919C\r\nF09F9199\r\nF09F9195\r\nF09F919F\r\nE29881\r\nE29880\r\nE29894\r\nF09F8C99\r\nE29B84\r\nE2AD95\r\nE29D8C\r\nE29D94\r\nE29D95\r\nE2988E\r\nF09F93B7\r\nF09F93B1\r\nF09F93A0\r\nF09F92BB\r\nF09F8EA5\r\nF09F8EA4\r\nF09F94AB\r\nF09F92BF\r\nF09F9293\r\nE299A3\r\nF09F8084\r\nE380BD\r\nF09F8EB0\r\nF09F9AA5\r\nF09F9AA7\r\nF09F8EB8\r\nF09F9288\r\nF09F9B80\r\nF09F9ABD\r\nF09F8FA0\r\nE29BAA\r\nF09F8FA6\r\nF09F8FA5\r\nF09F8FA8\r\nF09F8FA7\r\nF09F8FAA\r\nF09F9AB9\r\nF09F9ABA\r\n".Split("\r\n".ToCharArray(),System.StringSplitOptions.RemoveEmptyEntries));

        public static string Parse(byte[] data) {
            // Null or empty input returns an empty string rather than throwing.
            if (data == null || data.Length == 0)
                return string.Empty;

            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            int index = 0;
            while (index < data.Length) {
                // Bytes up to 0x7F are one-byte characters, 0x80–0xDF are taken as a two-byte
                // lead, 0xE0–0xEF as a three-byte lead and anything higher as a four-byte lead.
                // Each chunk is decoded on its own, so the index must advance by exactly the
                // chunk's length.
                if (data[index] <= 0x7f) {
                    builder.Append(System.Text.Encoding.UTF8.GetString(data, index, 1));
                    index += 1;
                }
                else if (data[index] <= 0xdf) {
                    builder.Append(System.Text.Encoding.UTF8.GetString(data, index, 2));
                    index += 2;
                }
                else if (data[index] <= 0xef) {
                    // E.g. bytes 0xE3, 0x81, 0x82 give "E38182"; the marker is written only when
                    // this exact six-character string is in the list.
                    string str = $"{data[index]:X2}{data[index + 1]:X2}{data[index + 2]:X2}";
                    if (emojis.Contains(str))
                        builder.AppendFormat("[0x{0}]", str);
                    else
                        builder.Append(System.Text.Encoding.UTF8.GetString(data, index, 3));
                    index += 3;
                }
                else {
                    // The four-byte lookup works the same way with eight hex digits, so six-digit
                    // list entries cannot match here.
                    string str = $"{data[index]:X2}{data[index + 1]:X2}{data[index + 2]:X2}{data[index + 3]:X2}";
                    if (emojis.Contains(str))
                        builder.AppendFormat("[0x{0}]", str);
                    else
                        builder.Append(System.Text.Encoding.UTF8.GetString(data, index, 4));
                    index += 4;
                }
            }
            return builder.ToString();
        }
    }
}
