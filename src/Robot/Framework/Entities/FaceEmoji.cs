/*
 * Maps numeric face ids to text labels, which the static constructor parses once from "id,label"
 * lines. GetText reads the dictionary by indexer, so an id not in the table throws
 * KeyNotFoundException.
 */
using System.Collections.Generic;
using System.Linq;

namespace Robot.Framework.Entities
{
    class FaceEmoji
    {
        static string data { get; set; } = "260,/搬砖中\r\n261,/忙到飞起\r\n262,/脑阔疼\r\n263,/沧桑\r\n264,/捂脸\r\n265,/辣眼睛\r\n266,/哦哟\r\n267,/头秃\r\n268,/问号脸\r\n269,/暗中观察\r\n270,/emm\r\n271,/吃瓜\r\n272,/呵呵哒\r\n277,/汪汪\r\n281,/无眼笑\r\n282,/敬礼\r\n283,/狂笑\r\n284,/面无表情\r\n285,/摸鱼\r\n286,/魔鬼笑\r\n287,/哦\r\n288,/请\r\n289,/睁眼\r\n273,/我酸了\r\n274,/太南了\r\n278,/汗\r\n279,/打脸\r\n280,/击掌";

        static Dictionary<int, string> dic;
        static FaceEmoji()
        {
            dic = new Dictionary<int, string>();
            data.Split("\r\n".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries).ToList().ForEach(t =>
            {
                string[] kv = t.Split(',');
                // Assigning through the indexer rather than calling Add lets a repeated id
                // overwrite the earlier label instead of throwing.
                dic[int.Parse(kv[0])] = kv[1].Trim();
            });
        }

        internal static string GetText(int Id)
        {
            return dic[Id];
        }
    }
}
