/*
 * Holds process-wide settings that the static constructor fills once, on first use of the class:
 * culture-based date and time format strings, registry key and value names, a shared UI font, a
 * database timeout and the SQL for reading the last inserted identity. The public fields other
 * than IdentitySQL are writable, so any code can change them after initialization.
 * OPCQualityToDataQuality is a pure lookup that reduces OPC quality codes to HistorianData's
 * quality levels.
 */
namespace ZendeLia {
    
    
    public class StaticMembers {
        /// <summary>
        /// Readonly, so it is assigned only in the static constructor and cannot follow later
        /// changes to providerType.
        /// </summary>
        public static readonly string IdentitySQL;
        
        public static DBProviderType providerType;
        
        public static string dateFormat;
        public static string longDateFormat;
        public static string timeFormat;
        public static string longTimeFormat;
        public static string dateTimeFormat;
        public static string longDateTimeFormat;
        
        public static string invalidFilenameChars;

        public static int databaseTimeout;

        public static string regkeyHistorianOptions;
        public static string regvalLastServer;
        public static string regvalLastUser;
        public static string regvalRibbonTheme;
        public static string regvalFormBounds;
        public static string regvalMaximized;
        public static string regvalColumnList;
        public static string regvalColumnWidths;
        public static string regvalRibbonQAT;
        public static string regvalRibbonQATPosition;
        public static string regvalRibbonMinimized;
        
        public static System.Drawing.Font appFont;

        static StaticMembers() {
            IdentitySQL = "";
            providerType = DBProviderType.Pervasive;

            // The patterns come from the culture that is current when the type initializes; under
            // en-US, dateTimeFormat becomes "M/d/yyyy h:mm tt".
            dateFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            longDateFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern;
            timeFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
            longTimeFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
            dateTimeFormat = dateFormat + " " + timeFormat;
            longDateTimeFormat = longDateFormat + " " + longTimeFormat;
            
            // Includes the tab character alongside the characters Windows forbids in file names.
            invalidFilenameChars = "\\/:*?\"<>|\t";

            databaseTimeout = 60;

            // The {0} placeholder must be filled, for example with string.Format, before the path
            // is opened.
            regkeyHistorianOptions = @"Software\ZendeLiaSoftware\HistorianInterface\{0}\Options";
            regvalLastServer = "LastServer";
            regvalLastUser = "LastUser";
            regvalRibbonTheme = "RibbonTheme";
            regvalFormBounds = "Bounds";
            regvalMaximized = "Maximized";
            regvalColumnList = "ColumnList";
            regvalColumnWidths = "ColumnWidths";
            regvalRibbonQAT = "RibbonQAT";
            regvalRibbonQATPosition = "RibbonQATPosition";
            regvalRibbonMinimized = "RibbonMinimized";

            appFont = new System.Drawing.Font("Segoe UI", 9f, System.Drawing.FontStyle.Regular);
            
            // providerType was just set to Pervasive, so this switch runs with that value and
            // IdentitySQL becomes "SELECT @@IDENTITY;" regardless of any later assignment to
            // providerType.
            switch (providerType) {
            case DBProviderType.Pervasive:
                IdentitySQL = "SELECT @@IDENTITY;";
                break;
            case DBProviderType.SqlServer:
                IdentitySQL = "SELECT CAST(@@IDENTITY AS INT);";
                break;
			case DBProviderType.MySql:
				IdentitySQL = "SELECT LAST_INSERT_ID();";
				break;
            case DBProviderType.SQLite:
                IdentitySQL = "SELECT last_insert_rowid();";
                break;
            }
        }

        /// <summary>
        /// Maps the Bad codes and NoQuality to Bad, the two Good codes to Good, and the limit codes
        /// and listed Uncertain codes to Uncertain. Any other value, including a raw number cast to
        /// OPCQuality, returns Unknown.
        /// </summary>
        public static HistorianData.DataQuality OPCQualityToDataQuality(OPCQuality Quality) {
            switch (Quality) {
                case OPCQuality.BadNonSpecific:
                case OPCQuality.BadLastKnownValue:
                case OPCQuality.BadCommFail:
                case OPCQuality.BadDeviceFail:
                case OPCQuality.BadNotConnected:
                case OPCQuality.BadSensorFail:
                case OPCQuality.NoQuality:
                case OPCQuality.BadOutOfService:
                case OPCQuality.BadConfigError:
                return HistorianData.DataQuality.Bad;
				
				case OPCQuality.GoodNonSpecific:
				case OPCQuality.GoodLocalOverride:
				return HistorianData.DataQuality.Good;
				
				case OPCQuality.LimitFieldConstant:
                case OPCQuality.LimitFieldHigh:
                case OPCQuality.LimitFieldLow:
                case OPCQuality.UncertainLastUsableValue:
                case OPCQuality.UncertainNonSpecific:
                case OPCQuality.UncertainSensorInaccurate:
                case OPCQuality.UncertainSubNormal:
                return HistorianData.DataQuality.Uncertain;
                
                default:
                return HistorianData.DataQuality.Unknown;
            }
        }
    }
}
