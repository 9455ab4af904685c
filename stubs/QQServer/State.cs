// Stand-in for the QQ protocol server: its data, read from a small JSON file (state.json).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;

namespace QQServer
{
    public partial class State
    {
        public List<Account> Accounts { get; set; } = new List<Account>();
        public List<Group> Groups { get; set; } = new List<Group>();
        public List<Subject> Subjects { get; set; } = new List<Subject>();

        public static State Load(string file)
        {
            return new JavaScriptSerializer().Deserialize<State>(File.ReadAllText(file));
        }

        public Account Account(uint qq) => Accounts.FirstOrDefault(a => a.QQ == qq);
        public Group Group(uint externalId) => Groups.FirstOrDefault(g => g.ExternalId == externalId);
        public Group GroupById(uint clusterId) => Groups.FirstOrDefault(g => g.ClusterId == clusterId);
        public Subject Subject(uint clusterId) => Subjects.FirstOrDefault(s => s.ClusterId == clusterId);

        public static byte[] FromHex(string s) => Enumerable.Range(0, s.Length / 2).Select(i => System.Convert.ToByte(s.Substring(i * 2, 2), 16)).ToArray();
    }

    public partial class Account
    {
        public uint QQ { get; set; }
        /// <summary>Hex of the 16-byte session key a successful login would have handed out.</summary>
        public string SessionKey { get; set; }
        public string Nick { get; set; }
        public string Signature { get; set; } = "";
        public byte Status { get; set; } = 10;
        public List<uint> Friends { get; set; } = new List<uint>();
        public Dictionary<string, string> Remarks { get; set; } = new Dictionary<string, string>();

        public byte[] Key => State.FromHex(SessionKey);
    }

    public partial class Group
    {
        public uint ExternalId { get; set; }
        public uint ClusterId { get; set; }
        public string Name { get; set; }
        public string Notice { get; set; } = "";
        public uint Creator { get; set; }
        public List<Member> Members { get; set; } = new List<Member>();
    }

    public partial class Member
    {
        public uint QQ { get; set; }
        /// <summary>Bit 0 set: administrator.</summary>
        public byte Role { get; set; }
        public string Card { get; set; } = "";
        public string Nick { get; set; } = "";
    }

    public partial class Subject
    {
        public uint ClusterId { get; set; }
        public string Title { get; set; }
        public uint Creator { get; set; }
        public List<uint> Members { get; set; } = new List<uint>();
    }
}
