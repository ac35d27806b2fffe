/*
 * Holds one "on this day" entry: a date, its text and a family flag. It is written to XML under
 * the short names E, T, D and F, and it is ordered by date alone. It also exposes a number hashed
 * from the date and the text.
 */
using System;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// 「今日は何の日」のイベントを格納するデータ保持クラス
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "E")]
    public class OnThisDayEvent : IComparable
    {
        private DateTime date;
        private string description;
        private bool isFamilyEvent;

        [XmlElement(ElementName = "T")]
        public DateTime Date { get => date; set => date = value; }
        [XmlElement(ElementName = "D")]
        public string Description { get => description; set => description = value; }

        [XmlElement(ElementName = "F")]
        public bool IsFamilyEvent { get => isFamilyEvent; set => isFamilyEvent = value; }

        /// <summary>
        /// A fixed number made from the date and the text, so picking events by it gives the same
        /// choice on every run.
        /// </summary>
        [XmlIgnore]
        public int UniqueId
        {
            get
            {
                // The hash starts from the date's hash, then folds in each character as id*31+c.
                // For example, "AB" gives ((h*31)+65)*31+66. The unchecked block lets overflow
                // wrap instead of throwing, and a null description leaves just the date's hash.
                int id = date.GetHashCode();
                foreach (char c in description ?? string.Empty)
                {
                    id = unchecked(id * 31 + c);
                }
                return id;
            }
        }

        public OnThisDayEvent()
        {
        }
        /// <summary>
        /// 日付について比較する。<br />
        /// 日付以外のメンバは比較しない
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            int result;

            try
            {
                // A null obj passes this cast but fails on x.Date, so null and any non-event
                // object both end in the ArgumentException below.
                OnThisDayEvent x = (OnThisDayEvent)obj;

                DateTime d = Date;

                result = d.CompareTo(x.Date);
            }
            catch (Exception )
            {
                throw new ArgumentException("object is not a OnThisDayEvent");
            }

            return result;
        }
    }
}
