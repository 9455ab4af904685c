// Stand-in for the QQ protocol server: lines typed on its console act for accounts that are not
// connected, as a server relays what other users do.
using System;

namespace QQServer
{
    public partial class Server
    {
        /// <summary>
        /// group ExternalId QQ text | friend QQ To text | auto QQ To text (an automatic reply) | shake QQ To |
        /// redbag Id QQ memo (Id: a group's ExternalId or a discussion group's ClusterId). Returns what was done.
        /// </summary>
        public string Command(string line)
        {
            string[] w = line.Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
            uint a, b;
            if (w.Length < 3 || !uint.TryParse(w[1], out a) || !uint.TryParse(w[2], out b)) return "group|friend|auto|shake|redbag <id> <QQ> [text]";
            string text = w.Length > 3 ? w[3] : "";
            switch (w[0])
            {
                case "group": return SayInGroup(a, b, text) ? "ok" : "no such group member";
                case "redbag": return RedBag(a, b, text) ? "ok" : "no such group member";
                case "friend": SayToFriend(a, b, text); return IsOnline(b) ? "ok" : "not online";
                case "auto": SayToFriend(a, b, text, true); return IsOnline(b) ? "ok" : "not online";
                case "shake": Vibrate(a, b); return IsOnline(b) ? "ok" : "not online";
            }
            return "unknown command " + w[0];
        }
    }
}
