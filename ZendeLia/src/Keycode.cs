/*
 * Decodes and checks 20-character hexadecimal license key codes. KeyCodeValidate normalizes the
 * input with StripKeyCode and verifies the last two characters against the low byte of a CRC-32
 * over the first 18. It then unmasks the 12 characters that follow the 6-character license number
 * with EncryptWeak and unpacks fields into a KeyCodeMembers. That object's ValidationResult
 * reflects package, release, provider and expiration checks, and it turns the result into an
 * acceptability flag, a grouped display form and a status message. AppStringToPkgType maps
 * three-letter application codes to LicenseType values.
 */
using System;
using System.Runtime.InteropServices;

namespace ZendeLia
{
    class Keycode
    {
        public class KeyCodeMembers
        {
            public KeyCodeValidation ValidationResult;
            public string ValidatedKeyCode;
            public string LicenseNum;
            public LicenseType PackageType;
            public UInt16 UserCount;
            /// <summary>
            /// This initial value remains if validation returns before the key's own expiration
            /// digit is parsed.
            /// </summary>
            public ExpirationType ExpirationType = ExpirationType.Evaluation;
            public DateTime ExpirationDate;
            public Boolean Feature1;
            public Boolean Feature2;
            public Boolean Feature3;
            public Boolean Feature4;
            public Boolean Feature5;
            public Boolean Feature6;
            public Boolean Feature7;
            public Boolean Feature8;
            public Boolean OSIPI;
            public Boolean Wonderware;
            public Boolean GEProficy;
            public Boolean Historian4;
            public DBProviderType ProviderType;
            public UInt32 ReleaseNum;

            /// <summary>
            /// A purchase license stays acceptable after it has expired, while renewable and
            /// evaluation licenses are only acceptable while Valid or in Grace.
            /// </summary>
            public bool IsAcceptable
            {
                get
                {
                    // A key is acceptable if it is valid, in grace period, or expired purchased
                    return (ValidationResult == KeyCodeValidation.Valid || 
                            ValidationResult == KeyCodeValidation.Grace || 
                            (ValidationResult == KeyCodeValidation.Expired && ExpirationType == ExpirationType.Purchase));
                }
            }

            public string ValidatedKeyCodeDisplay
            {
                get
                {
                    if (string.IsNullOrWhiteSpace(ValidatedKeyCode))
                        return null;
                    // A 20-character key splits into groups of 6, 6, 4 and 4, for example "AAAAAA
                    // - BBBBBB - CCCC - DDDD"; each insert index already counts the separators
                    // added before it.
                    return ValidatedKeyCode
                        .Insert(6, " - ")
                        .Insert(15, " - ")
                        .Insert(22, " - ");
                }
            }

            public override string ToString()
            {
                switch (ValidationResult)
                {
                    case KeyCodeValidation.Invalid:
                        return "Invalid license";
                    case KeyCodeValidation.Expired:
                    // Grace uses the same "expired on" wording as Expired, because the date has
                    // already passed when Grace is set.
                    case KeyCodeValidation.Grace:
                        switch (ExpirationType)
                        {
                            case ExpirationType.Purchase:
                                return "Support expired on " + ExpirationDate.ToShortDateString();
                            case ExpirationType.Renewable:
                                return "License expired on " + ExpirationDate.ToShortDateString();
                            case ExpirationType.Evaluation:
                                return "Evaluation expired on " + ExpirationDate.ToShortDateString();
                        }
                        // An ExpirationType outside the three cases leaves the switch and reports
                        // "Valid license".
                        break;
                    case KeyCodeValidation.Bad_Package:
                        return "Invalid license type";                        
                    case KeyCodeValidation.Bad_Release:
                        return "Invalid license release";
                    case KeyCodeValidation.Wrong_Provider:
                        return "Database provider mismatch";
                }
                return "Valid license";
            }
        }

        /// <summary>
        /// The 12 unmasked hex digits hold, in order: the expiration type (1 digit), package (1),
        /// user count (2), month offset (2), feature bits 1 to 8 (2), historian bits (1), provider
        /// (1) and release (2). Early returns leave ValidationResult at its default value.
        /// </summary>
        public static KeyCodeMembers KeyCodeValidate(string KeyCode, LicenseType Package, UInt16 ReleaseNum)
        {
            KeyCodeMembers result = new KeyCodeMembers();
            
            result.LicenseNum = null;
            string keyCode;
            string encryptedStr;
            string license;
            UInt16 temp16;
            DateTime date = new DateTime();
            int graceMonths;

            if (string.IsNullOrWhiteSpace(KeyCode))
                return result;

            // Convert keyCode input to all uppercase and strip invalid characters
            keyCode = StripKeyCode(KeyCode);
            // StripKeyCode returns null unless exactly 20 usable characters remain, so every
            // Substring below has enough characters.
            if (string.IsNullOrWhiteSpace(keyCode))
                return result;
            else
                result.ValidatedKeyCode = keyCode;
                

            // Calculate CRC of key code without checksum, save as string
            string checksum;
            uint calcCRC = CRC32(keyCode.Substring(0, 18).ToCharArray());
            // "X8" formats the CRC as 8 hex digits, and only the last two, the CRC's low byte, are
            // compared with key characters 18 and 19.
            checksum = calcCRC.ToString("X8").Substring(6);
           
            // Compare new checksum to key code's checksum
            if (checksum.Equals(keyCode.Substring(18), StringComparison.OrdinalIgnoreCase) == false)
                return result;

            // Strip off checksum
            keyCode = keyCode.Substring(0, 18);
        
            // Decrypt for license number and feature set
            encryptedStr = EncryptWeak(keyCode.Substring(6));

            // Tease out license number
            result.LicenseNum = keyCode.Substring(0, 6);

            // Parse decrypted portion
            license = encryptedStr.Substring(0, 12);
  
            // Expiration
            result.ExpirationType = (ExpirationType)UInt16.Parse(license.Substring(0, 1), System.Globalization.NumberStyles.HexNumber);

            // Package
            result.PackageType = (LicenseType)UInt16.Parse(license.Substring(1, 1), System.Globalization.NumberStyles.HexNumber);
                
            // User count
            result.UserCount = UInt16.Parse(license.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);

            // Expiration date
            date = new DateTime(2006, 7, 1);      // Base date
            // The month offset and the extra month, minus one day, give the last day of the month
            // that lies offset months after the base month; an offset of 0 yields the last day of
            // the base month itself.
            date = date.AddMonths(Convert.ToInt32(UInt16.Parse(license.Substring(4, 2), System.Globalization.NumberStyles.HexNumber)));   // Add absolute offset
            date = date.AddMonths(1);
            result.ExpirationDate = date.AddDays(-1);
                
            // Feature bitmap #1
            temp16 = UInt16.Parse(license.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
            result.Feature1 = ((temp16 & 0x0001) != 0);
            result.Feature2 = ((temp16 & 0x0002) != 0);
            result.Feature3 = ((temp16 & 0x0004) != 0);
            result.Feature4 = ((temp16 & 0x0008) != 0);
            result.Feature5 = ((temp16 & 0x0010) != 0);
            result.Feature6 = ((temp16 & 0x0020) != 0);
            result.Feature7 = ((temp16 & 0x0040) != 0);
            result.Feature8 = ((temp16 & 0x0080) != 0);

            // Feature bitmap #2
            temp16 = UInt16.Parse(license.Substring(8, 1), System.Globalization.NumberStyles.HexNumber);
            result.OSIPI = ((temp16 & 0x0001) != 0);
            result.Wonderware = ((temp16 & 0x0002) != 0);
            result.GEProficy = ((temp16 & 0x0004) != 0);
            result.Historian4 = ((temp16 & 0x0008) != 0);

            // Database provider type
            result.ProviderType = (DBProviderType)UInt16.Parse(license.Substring(9, 1), System.Globalization.NumberStyles.HexNumber);

            // Release number
            result.ReleaseNum = UInt32.Parse(license.Substring(10, 2), System.Globalization.NumberStyles.HexNumber);

            // An Antero package is rejected when feature bit 1 is set. A requested package of
            // Unknown and a requested release of 0 both skip their comparisons. The provider must
            // always match the configured one.
            if ((Package == LicenseType.Antero) && result.Feature1)
                result.ValidationResult = KeyCodeValidation.Bad_Package;
            else if ((Package != LicenseType.Unknown) && (Package != result.PackageType))
                result.ValidationResult = KeyCodeValidation.Bad_Package;
            else if ((ReleaseNum != 0) && (ReleaseNum != result.ReleaseNum))
                result.ValidationResult = KeyCodeValidation.Bad_Release;
            else if (result.ProviderType != StaticMembers.providerType)
                result.ValidationResult = KeyCodeValidation.Wrong_Provider;
            else
            {
                // Determine if license is expired or some stage of grace period
                DateTime now = DateTime.Today;
                graceMonths = 0;
                // This is the same hex digit as the parsed ExpirationType, since license starts at
                // the beginning of encryptedStr.
                temp16 = ushort.Parse(encryptedStr.Substring(0, 1), System.Globalization.NumberStyles.HexNumber);
                switch(temp16)
                {
                    case (ushort)ExpirationType.Purchase:
                    case (ushort)ExpirationType.Renewable:                       
                        graceMonths = 126;
                        break;
                    case (ushort)ExpirationType.Evaluation:
                        graceMonths = 2;
                        break;
                    // Unrecognized expiration digits keep graceMonths at 0.
                    default:
                        break;
                }

                if (now <= result.ExpirationDate)  // see if expired
                {
                    if (now < result.ExpirationDate.AddMonths(-graceMonths))  // see if a grace period
                        result.ValidationResult = KeyCodeValidation.Expired;
                    else
                        result.ValidationResult = KeyCodeValidation.Valid;
                }
                else
                {                 
                    // For example, 10 days past ExpirationDate a purchase or renewable key is in
                    // Grace, while an evaluation key is Expired.
                    if ((result.ExpirationType != ExpirationType.Evaluation) && (now <= result.ExpirationDate.AddDays(15)))  // set for a special 15 day grace which includes all expiration types except evaluation
                        result.ValidationResult = KeyCodeValidation.Grace;
                    else
                        result.ValidationResult = KeyCodeValidation.Expired;
                }
            }
            return result;
        }

        public static string StripKeyCode(string In)
        {
            string result = "";

            foreach (char c in In.ToUpper().ToCharArray())
            {
                // Only 0-9, A-F and the letter O count; any other character, such as dashes and
                // spaces, is skipped.
                if (((c >= 48) && (c <= 57)) || (c >= 65) && (c <= 70) || (c == 79))
                {
                    // O is read as the digit zero.
                    if (c == 79)
                        result += "0";
                    else
                        result += c.ToString();
                    // Stop removing invalid characters if we are at or past 20 characters
                    if (result.Length > 20)
                        break;
                }
            }

            // Return null string if key code is blank or not 20 characters
            if (string.IsNullOrWhiteSpace(result) || (result.Length != 20))
                return null;

            return result;
        }

        /// <summary>
        /// Each 4-hex-digit group is XORed with a mask entry, so running it twice returns the
        /// input. The input length must be a multiple of 4 or Substring throws.
        /// </summary>
        public static string EncryptWeak(string In)
        {
            uint[] mask = new uint[] { 0x0000, 0x0000, 0x0000 }; // Key code mask values go here
            UInt32 dval;
            string result = "";

            for (int i = 0; i < In.Length; i += 4)
            {
                dval = UInt32.Parse(In.Substring(i, 4), System.Globalization.NumberStyles.HexNumber);
                // Groups start at i = 0, 4 and 8, and i % 3 maps these to mask indexes 0, 1 and 2.
                dval ^= mask[i % 3];
                result += dval.ToString("X4");
            }
            return result;
        }

        /// <summary>
        /// This is standard reflected CRC-32 with polynomial 0xEDB88320, an all-ones start value
        /// and a final inversion. Each char contributes only its low byte, and the table is rebuilt
        /// on every call.
        /// </summary>
        public static uint CRC32(char[] buffer)
        {
            uint[] crc32Table = new uint[256];
            uint crcValue;

            // An empty buffer gives 0 rather than the CRC of no data.
            if (buffer.Length <= 0)
                return 0;

            // Build CRC table
            for (uint i = 0; i <= 255; ++i) // Do rotational permutations across all bits
            {
                uint Value = i;
                for (int j = 1; j <= 8; ++j)
                {
                    if ((Value & 1) != 0)
                        Value = (Value >> 1) ^ 0xEDB88320;
                    else
                        Value >>= 1;
                }
                crc32Table[i] = Value;
            }

            crcValue = 0xFFFFFFFF; // Initialize CRC value as all 1's (-1 in twos compliment)
            for (uint i = 0; i < (uint)buffer.Length; ++i)
                crcValue = crc32Table[((byte)crcValue ^ (byte)buffer[i]) & 0xff] ^ (crcValue >> 8);

            return ~crcValue;
        }

        public static LicenseType AppStringToPkgType(string AppString)
        {
            // AppString must not be null, because Equals is called on it; comparisons ignore case,
            // and unmatched codes give Unknown.
            if (AppString.Equals("WAS", StringComparison.OrdinalIgnoreCase))
                return LicenseType.Wastewater;
            else if (AppString.Equals("WTR", StringComparison.OrdinalIgnoreCase))
                return LicenseType.Water;
            else if (AppString.Equals("PRE", StringComparison.OrdinalIgnoreCase))
                return LicenseType.Synexus;
            else
                return LicenseType.Unknown;
        }
    }
}
