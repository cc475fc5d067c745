/*
 * Holds one named query parameter with its value and DbType, checking the name and turning null
 * and date values into what an ADO.NET provider accepts. The two-argument constructor infers the
 * type from the value; the typed constructor keeps the given type and converts only date-family
 * values.
 */
using System;
using System.Data;

namespace ZendeLia
{
    public sealed class ZendeLiaSqlParam
    {
        private string _name = "";
        private object _value;
        /// <summary>
        /// Stays Object when the value is null or DBNull, or when the parameterless constructor is
        /// used.
        /// </summary>
        private DbType _dataType = System.Data.DbType.Object;
        private bool _serialize;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }
        public DbType DataType
        {
            get { return _dataType; }
            set { _dataType = value; }
        }
        public bool Serialize
        {
            get { return _serialize; }
            set { _serialize = value; }
        }

        /// <summary>
        /// Skips all name checks, leaving Name empty and Value null until the properties are set.
        /// </summary>
        public ZendeLiaSqlParam()
        {
        }
        public ZendeLiaSqlParam(string Name, object Value)
        {
            if (string.IsNullOrEmpty(Name))
            {
                throw new ArgumentException("Parameter \'Name\' cannot be null or empty.", "Name");
            }

            // "@locName" passes, while "locName" and "@@locName" both throw.
            if (!Name.StartsWith("@") || Name.StartsWith("@@"))
            {
                throw new ArgumentException("Parameter \'Name\' must begin with a single \'@\' symbol.", "Name");
            }

            this._name = Name;

            // Null and DBNull both become DBNull.Value, and DataType stays Object.
            if (Value == null || Value == System.DBNull.Value)
            {
                this._value = System.DBNull.Value;
                return;
            }

            // ObjectEx.ConvertToDbType returns the type, and the stored value comes from its out
            // parameter.
            this._dataType = ObjectEx.ConvertToDbType(Value, out this._value);
        }
        public ZendeLiaSqlParam(string Name, object Value, DbType DataType, bool Serialize = false)
        {
            if (string.IsNullOrEmpty(Name))
            {
                throw new ArgumentException("Parameter \'Name\' cannot be null or empty.", "Name");
            }

            if (!Name.StartsWith("@") || Name.StartsWith("@@"))
            {
                throw new ArgumentException("Parameter \'Name\' must begin with a single \'@\' symbol.", "Name");
            }

            this._name = Name;

            // Convert DateTime to correct value to send through ADO.NET provider
            if (DataType == System.Data.DbType.Date || DataType == System.Data.DbType.DateTime ||
                DataType == System.Data.DbType.DateTime2 || DataType == System.Data.DbType.DateTimeOffset ||
                DataType == System.Data.DbType.Time)
            {
                // A DateTime passes through; any other value is parsed from its text, so "abc" or
                // null with DbType.DateTime becomes DBNull.Value.
                if (Value is DateTime)
                {
                    this._value = Value;
                }
                else
                {
                    DateTime dateValue;
                    if (Value != null && DateTime.TryParse(Value.ToString(), out dateValue))
                    {
                        this._value = dateValue;
                    }
                    else
                    {
                        this._value = System.DBNull.Value;
                    }
                }
            }
            else
            {
                // Non-date types keep the value unchanged, with no check against DataType, so the
                // engine's int 3 with DbType.Int16 is stored as an int; only null becomes
                // DBNull.Value.
                this._value = (Value != null) ? Value : System.DBNull.Value;
            }

            this._dataType = DataType;
            // Serialize is only stored here.
            this._serialize = Serialize;
        }
    }
}
