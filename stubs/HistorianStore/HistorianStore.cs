// Stand-in for the historian servers' data: the one store that both historian stand-ins
// (stubs/ArchestrA for the Wonderware historian, stubs/OSIsoft.AFSDK for the PI server) read and
// write. This file is linked into both projects; its types are internal to each.
//
// Store format (all text UTF-8, invariant culture, one header line per file, fields split on ','):
//   $HISTORIAN_STANDIN_DIR/<server>/          one folder per server; the server name is matched
//                                             case-insensitively ("localhost" or a machine name is
//                                             just a folder name). No folder: connecting fails.
//   <server>/tags.csv   header  TagName,Description,DataType,EngineeringUnit
//                       TagName and the last two fields hold no ','; Description may.
//                       DataType: a Wonderware server reads ArchestrA HistorianDataType names
//                       (Float64, Float32, Int32, Int16, Int08, UInt32, UInt16, DiscreteArrayType,
//                       UnicodeStringArrayType), a PI server PIPointType names (Float64, Float32,
//                       Int32, Int16, Digital, Blob, Null); names match case-insensitively, any
//                       other name reads as Float64. A tag's key / point ID is its row number (1..).
//   <server>/<TagName>.csv  (TagName as spelled in tags.csv; no file = no values)
//                       header  UtcTimestamp,Value,OpcQuality
//                       UtcTimestamp  yyyy-MM-ddTHH:mm:ss.fffZ (UTC; fraction optional)
//                       Value         a number (invariant culture, '.' decimal); other text = NaN
//                       OpcQuality    OPC quality 0..255: 192..254 good, 64..127 uncertain, others
//                                     bad (255 = no quality). PI status: good -> AFValueStatus.Good
//                                     (IsGood), uncertain -> Questionable, bad -> Bad.
//                       Rows may be in any order (writes are appended); they are read sorted by time.
//   <server>/messages.log   lines appended by the Wonderware LogMessage call.
// Writes append rows with OpcQuality 192.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace HistorianStandIn
{
    internal class StoreTag
    {
        public uint Key;
        public string Name, Description, DataType, EngineeringUnit;
    }

    internal struct StoreSample
    {
        public DateTime Utc;
        public double Value;
        public int Quality;

        public bool IsGood => Quality >= 192 && Quality < 255;
        public bool IsUncertain => Quality >= 64 && Quality < 128;
    }

    internal static class HistorianStore
    {
        public const string TimeFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";

        static string Root => Environment.GetEnvironmentVariable("HISTORIAN_STANDIN_DIR");

        /// <summary>Server folder names in the store.</summary>
        public static string[] Servers()
        {
            string root = Root;
            if (string.IsNullOrEmpty(root) || !Directory.Exists(root)) return new string[0];
            return Directory.GetDirectories(root).Select(Path.GetFileName).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        /// <summary>The server's folder name as spelled in the store, or null.</summary>
        public static string FindServer(string server)
        {
            return Servers().FirstOrDefault(n => string.Equals(n, server, StringComparison.OrdinalIgnoreCase));
        }

        public static string ServerDir(string server) => Path.Combine(Root, server);

        public static List<StoreTag> ReadTags(string server)
        {
            var tags = new List<StoreTag>();
            string file = Path.Combine(ServerDir(server), "tags.csv");
            if (!File.Exists(file)) return tags;
            foreach (string line in File.ReadLines(file).Skip(1))
            {
                if (line.Trim().Length == 0) continue;
                string[] f = line.Split(',');
                tags.Add(new StoreTag
                {
                    Key = (uint)tags.Count + 1,
                    Name = f[0].Trim(),
                    Description = f.Length > 3 ? string.Join(",", f, 1, f.Length - 3) : "",
                    DataType = f.Length > 2 ? f[f.Length - 2].Trim() : "",
                    EngineeringUnit = f.Length > 3 ? f[f.Length - 1].Trim() : ""
                });
            }
            return tags;
        }

        public static StoreTag FindTag(string server, string name)
        {
            return ReadTags(server).FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Parses a DataType name into the server kind's type enum; other names give the fallback.</summary>
        public static T ParseType<T>(string name, T fallback) where T : struct
        {
            return Enum.TryParse(name, true, out T t) && Enum.IsDefined(typeof(T), t) ? t : fallback;
        }

        public static List<StoreSample> ReadSamples(string server, StoreTag tag)
        {
            var samples = new List<StoreSample>();
            string file = Path.Combine(ServerDir(server), tag.Name + ".csv");
            if (!File.Exists(file)) return samples;
            foreach (string line in File.ReadLines(file).Skip(1))
            {
                string[] f = line.Split(',');
                if (f.Length < 3) continue;
                samples.Add(new StoreSample
                {
                    Utc = DateTime.Parse(f[0].Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal),
                    Value = double.TryParse(f[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : double.NaN,
                    Quality = int.Parse(f[2].Trim(), CultureInfo.InvariantCulture)
                });
            }
            return samples.OrderBy(s => s.Utc).ToList();
        }

        /// <summary>Appends (UTC time, value) rows with good quality (192) to the tag's file.</summary>
        public static void Append(string server, StoreTag tag, IEnumerable<KeyValuePair<DateTime, double>> values)
        {
            string file = Path.Combine(ServerDir(server), tag.Name + ".csv");
            var lines = new List<string>();
            if (!File.Exists(file)) lines.Add("UtcTimestamp,Value,OpcQuality");
            foreach (var v in values)
                lines.Add(v.Key.ToUniversalTime().ToString(TimeFormat, CultureInfo.InvariantCulture) + "," + v.Value.ToString("R", CultureInfo.InvariantCulture) + ",192");
            File.AppendAllLines(file, lines);
        }

        public static void Log(string server, string line)
        {
            File.AppendAllLines(Path.Combine(ServerDir(server), "messages.log"), new[] { DateTime.UtcNow.ToString(TimeFormat, CultureInfo.InvariantCulture) + " " + line });
        }
    }
}
