/*
 * An immutable record of a pending group card change whose four values are fixed by the
 * constructor and exposed through getter-only properties.
 */
namespace Robot.Framework
{
    /// <summary>
    /// 待确认的群名片修改：群号、QQ、名片、过期时间
    /// </summary>
    internal class CardUpdateRecord<T1, T2, T3, T4>
    {
        public CardUpdateRecord(T1 ExternalId, T2 QQ, T3 Card, T4 Time)
        {
            this.ExternalId = ExternalId;
            this.QQ = QQ;
            this.Card = Card;
            this.Time = Time;
        }

        public T1 ExternalId { get; }
        public T2 QQ { get; }
        public T3 Card { get; }
        public T4 Time { get; }
    }
}
