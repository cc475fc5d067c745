/*
 * Object helpers built on reflection and type checks. HasEventHandler asks GetDelegate for the
 * delegate stored in a Component's event list under the key held by a named static field, and
 * reports whether that delegate has any targets. IsNumber tests for the built-in numeric types.
 * ConvertToDbType maps a value's runtime type to a DbType and normalizes the value to go with it.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlTypes;
using System.Reflection;

namespace ZendeLia
{
    public static class ObjectEx
    {
#region Methods

        /// <summary>
        /// eventName is the name of the static key field, not of the event; a null at any step, or
        /// any exception, gives false.
        /// </summary>
        public static bool HasEventHandler(this Component theObject, string eventName)
        {
            try
            {
                var theEvent = (MulticastDelegate) GetDelegate(theObject, eventName);
                if (theEvent != null && theEvent.GetInvocationList().Length > 0) return true;
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Walks non-public framework internals: the static key field on the issuer's runtime type,
        /// Component's private events list, EventHandlerList.Find for that key, and the entry's
        /// handler field. Any missing piece returns null instead of throwing.
        /// </summary>
        private static object GetDelegate(Component issuer, string keyName)
        {
            try
            {
                if (issuer == null || string.IsNullOrWhiteSpace(keyName)) return null;

                // The field is static, so GetValue ignores the instance passed to it.
                var keyField = issuer.GetType().GetField(keyName, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
                if (keyField == null) return null;

                var eventKey = keyField.GetValue(issuer);
                if (eventKey == null) return null;

                var eventsField = typeof(Component).GetField("events", BindingFlags.Instance | BindingFlags.NonPublic);
                if (eventsField == null) return null;

                var events = eventsField.GetValue(issuer);
                if (events == null) return null;

                var findMethod = typeof(EventHandlerList).GetMethod("Find", BindingFlags.Instance | BindingFlags.NonPublic);
                if (findMethod == null) return null;

                var eventHandler = findMethod.Invoke(events, new[] { eventKey });
                if (eventHandler == null) return null;

                var eventHandlerField = eventHandler.GetType().GetField("handler", BindingFlags.Instance | BindingFlags.NonPublic);
                if (eventHandlerField == null) return null;

                return eventHandlerField.GetValue(eventHandler);
            }
            catch { }

            return null;
        }

        public static bool IsNumber(this object value)
        {
            // Boxed nullable numbers match as their underlying type; char, bool and null give
            // false.
            return value is sbyte
                   || value is byte
                   || value is short
                   || value is ushort
                   || value is int
                   || value is uint
                   || value is long
                   || value is ulong
                   || value is float
                   || value is double
                   || value is decimal;
        }

        /// <summary>
        /// theObject must not be null, because GetType is called on it. Value starts as theObject
        /// and is replaced only where a conversion is listed; a failed conversion leaves
        /// DBNull.Value. A Sql type converts through the value it holds. Unlisted types map to
        /// DbType.Object.
        /// </summary>
        public static DbType ConvertToDbType(this object theObject, out object Value)
        {
            Value = theObject;
            // The value a non-null Sql type holds; a null one stays as it is and fails to convert.
            object heldValue = (theObject is INullable && !((INullable)theObject).IsNull) ? theObject.GetType().GetProperty("Value").GetValue(theObject, null) : theObject;

            // Matching is on the exact full type name, so any type not named, enums included,
            // falls to DbType.Object.
            switch (theObject.GetType().FullName)
            {
                case "System.Int32":
                case "System.Data.SqlTypes.SqlInt32":
                    // For example, a SqlInt32 holding 5 leaves Value as the int 5.
                    try { Value = Convert.ToInt32(heldValue); }
                    catch { Value = DBNull.Value; }
                    return DbType.Int32;

                case "System.String":
                case "System.Data.SqlTypes.SqlString":
                case "System.Char":
                case "System.Char[]":
                    // String-like values pass through unchanged, so a SqlString stays a SqlString
                    // object in Value.
                    return DbType.String;

                case "System.Double":
                case "System.Data.SqlTypes.SqlDouble":
                case "System.Decimal":
                case "System.Data.SqlTypes.SqlDecimal":
                case "System.Single":
                case "System.Data.SqlTypes.SqlSingle":
                    // Decimals are converted to double, so 1.5m becomes 1.5 but a decimal with
                    // more digits than a double holds is rounded.
                    try { Value = Convert.ToDouble(heldValue); }
                    catch { Value = DBNull.Value; }
                    return DbType.Double;

                case "System.DateTime":
                    if ((DateTime)Value < DateTime.MinValue || (DateTime)Value > DateTime.MaxValue)
                        Value = DBNull.Value;
                    return DbType.DateTime;

                case "System.Data.SqlTypes.SqlDateTime":
                    Value = heldValue;
                    // A null SqlDateTime leaves heldValue as the SqlDateTime itself, which is not
                    // a DateTime, so Value becomes DBNull.
                    if (!(Value is DateTime) || (DateTime)Value < DateTime.MinValue || (DateTime)Value > DateTime.MaxValue)
                        Value = DBNull.Value;
                    return DbType.DateTime;

                case "System.Boolean":
                case "System.Data.SqlTypes.SqlBoolean":
                    // Booleans, binaries, Guids and 16- and 64-bit integers keep Value exactly as
                    // given, Sql wrapper included.
                    return DbType.Boolean;

                case "System.Byte[]":
                case "System.Data.SqlTypes.SqlBinary":
                    return DbType.Binary;

                case "System.Int16":
                case "System.Data.SqlTypes.SqlInt16":
                    return DbType.Int16;

                case "System.Int64":
                case "System.Data.SqlTypes.SqlInt64":
                    return DbType.Int64;

                case "System.Data.SqlTypes.SqlMoney":
                case "System.Money":
                case "System.SmallMoney":
                    // Money values are converted to double.
                    try { Value = Convert.ToDouble(heldValue); }
                    catch { Value = DBNull.Value; }
                    return DbType.Double;

                case "System.Guid":
                case "System.Data.SqlTypes.SqlGuid":
                    return DbType.Guid;

                case "System.Byte":
                case "System.Data.SqlTypes.SqlByte":
                    // Bytes are widened, so byte 7 becomes int 7 and the type reported is Int32,
                    // not Byte.
                    try { Value = Convert.ToInt32(heldValue); }
                    catch { Value = DBNull.Value; }
                    return DbType.Int32;

                default:
                    return DbType.Object;
            }
        }
#endregion
    }
}
