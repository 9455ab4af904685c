/*
 * Holds a group's id, creation time, admin, title and member numbers. ReadInfo reads the admin
 * number, skips four bytes, reads the time, skips twelve bytes and reads a length-prefixed UTF-8
 * title. It then takes five-byte member records, each a number plus one skipped byte, until fewer
 * than five bytes remain. ToString lists the values one per line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Robot.Framework.Utils;

namespace Robot.Framework.Entities
{
    public class Subject
    {
        public uint ClusterId { get; set; }

        public DateTime CreateTime { get; set; }

        public uint AdminQQ { get; set; }

        public string Title { get; set; }

        public List<uint> Members { get; set; }

        public Subject()
        {
            Members = new List<uint>();
        }

        public void ReadInfo(ByteBuffer buf)
        {
            AdminQQ = buf.ReadUInt32();
            buf.ReadUInt32();
            CreateTime = buf.ReadDateTime();
            buf.ReadBytes(12);
            var n = buf.ReadByte();
            // A zero length leaves any earlier Title unchanged.
            if (n > 0) Title = Encoding.UTF8.GetString(buf.ReadBytes(n));
            Members = new List<uint>();
            while (buf.Remaining >= 5)
            {
                Members.Add(buf.ReadUInt32());
                buf.ReadByte();
            }
        }

        public override String ToString()
        {
            return String.Join("\n", new object[] { 
                    ClusterId,
                    CreateTime,
                    AdminQQ,
                    Title,
                    String.Join(",", Members)
                });
        }
    }
}
