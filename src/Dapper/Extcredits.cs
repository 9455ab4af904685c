/*
 * Row model for the Extcredits table: ten numbered credit balances for one QQ within one
 * ExternalId scope, with Get selecting a balance by its number.
 */
using Dapper;
using System;

namespace Dapper
{
    public class Extcredits
    {
        [Key]
        public long Id { get; set; }

        public long ExternalId { get; set; }

        public long QQ { get; set; }

        public long Extcredits0 { get; set; }
        public long Extcredits1 { get; set; }
        public long Extcredits2 { get; set; }
        public long Extcredits3 { get; set; }
        public long Extcredits4 { get; set; }
        public long Extcredits5 { get; set; }
        public long Extcredits6 { get; set; }
        public long Extcredits7 { get; set; }
        public long Extcredits8 { get; set; }
        public long Extcredits9 { get; set; }

        /// <summary>
        /// Maps a number from 0 to 9 onto the matching ExtcreditsN property; any other value, such
        /// as 10 or -1, returns 0 instead of throwing. TallenorDb uses it to report the new balance
        /// after an update.
        /// </summary>
        public long Get(long Type)
        {
 switch (Type)
            {
                case 0:
                    return Extcredits0;
                case 1:
                    return Extcredits1;
                case 2:
                    return Extcredits2;
                case 3:
                    return Extcredits3;
                case 4:
                    return Extcredits4;
                case 5:
                    return Extcredits5;
                case 6:
                    return Extcredits6;
                case 7:
                    return Extcredits7;
                case 8:
                    return Extcredits8;
                case 9:
                    return Extcredits9;
                default:
                    return 0;
            }

        }
    }
}
