/*
 * Holds one serializable historian sample: a timestamp, an untyped value, and a quality flag that
 * is Unknown when not given.
 */
using System;

namespace ZendeLia
{
    [Serializable()]
    public class HistorianData
    {
        #region Constructors

        public HistorianData() : this(default(DateTime), null, DataQuality.Unknown) { }
        public HistorianData(DateTime Date, object Value) : this(Date, Value, DataQuality.Unknown) { }
        public HistorianData(DateTime Date, object Value, DataQuality Quality)
        {
            this.Date = Date;
            this.Value = Value;
            this.Quality = Quality;
        }

        #endregion

        #region Public Methods

        public bool IsValid()
        {
            // A sample is valid only with a non-default date and a non-null value; only a boxed
            // double is checked for NaN, so a float NaN still counts as valid.
            return Date != default(DateTime) && Value != null && (Value is double == false || double.IsNaN((double)Value) == false);
        }

        public override string ToString()
        {
            // A null value prints as an empty string.
            return Value == null ? "" : Value.ToString();
        }

        #endregion

        #region Public Properties

        public DateTime Date { get; set; }

        public object Value { get; set; }

        public DataQuality Quality { get; set; }

        #endregion

        #region Public Enums

        public enum DataQuality
        {
            Unknown,
            Good,
            Bad,
            Uncertain
        }

        #endregion
    }
}
