/*
 * Unit tests for the program's core helpers: hourly and daily date keys, parsing of stored date
 * strings, ordering codes for text, the number check, F:L:P parsing and comparison, turning link
 * table rows into LinkInfo objects, historian value validity, OPC quality mapping, enum
 * descriptions and the log line layout. Each fact stands alone except the last, which appends to
 * the shared log file under the common application data folder and reads back its final line.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace ZendeLia.Tests
{
    public class CoreTests
    {
        [Fact]
        public void DateKeysOfHourlyAndDailyValues()
        {
            // an hourly value carries 1 ms; a daily value none
            var hourly = new DateTime(2024, 3, 15, 13, 45, 30).ToDateTimeHourly();
            // Seconds are dropped and 1 ms is added: 13:45:30 becomes 13:45:00.001, and that
            // millisecond marks the value as hourly.
            Assert.Equal(new DateTime(2024, 3, 15, 13, 45, 0, 1), hourly);
            // Converting an hourly value again leaves it unchanged, so the 1 ms marker never adds
            // up over repeated calls.
            Assert.Equal(hourly, hourly.ToDateTimeHourly());
            Assert.Equal("202403151345", hourly.ToYYYYMMDDHHMM());
            // A plain midnight with no milliseconds keys as 0000 of its own day, unlike the
            // 00:00:00.001 value below.
            Assert.Equal("202403150000", new DateTime(2024, 3, 15).ToYYYYMMDDHHMM());
            // midnight with milliseconds is 24:00 of the day before
            var midnight = new DateTime(2024, 3, 16, 0, 0, 0, 1);
            // 00:00:00.001 on the 16th ends the last hour of the 15th, so its key is 2400 of the
            // 15th.
            Assert.Equal("202403152400", midnight.ToYYYYMMDDHHMM());
            // The day an hourly value belongs to: for the midnight value that is the day before,
            // for 13:45 the same day.
            Assert.Equal(new DateTime(2024, 3, 15), midnight.DateHourly());
            Assert.Equal(new DateTime(2024, 3, 15), hourly.DateHourly());
            // An unset DateTime has no key and gives null.
            Assert.Null(default(DateTime).ToYYYYMMDDHHMM());
        }

        [Fact]
        public void LegacyDateStringsParse()
        {
            // Eight digits are a plain date; twelve digits get the 1 ms hourly marker.
            Assert.Equal(new DateTime(2024, 3, 15), "20240315".ToDateTime());
            Assert.Equal(new DateTime(2024, 3, 15, 9, 30, 0, 1), "202403150930".ToDateTime());
            // 2400 reads back as 00:00:00.001 of the next day, the reverse of the key built for
            // midnight above.
            Assert.Equal(new DateTime(2024, 3, 16, 0, 0, 0, 1), "202403152400".ToDateTime());
            // A day past the month's end is clamped to the last day: 31 February 2024 gives the
            // 29th, since 2024 is a leap year.
            Assert.Equal(new DateTime(2024, 2, 29), "20240231".ToDateTime());
            // All nines maps to the last date DateTime can hold.
            Assert.Equal(DateTime.MaxValue.Date, "99999999".ToDateTime());
            // A string of seven characters is neither layout and gives the default.
            Assert.Equal(default(DateTime), "2024031".ToDateTime());
            // a short date whose month field holds a separator
            Assert.Equal(default(DateTime), "03/15/24".ToDateTime());
            // link setup's date boxes hold dates in the system's date format
            Assert.Equal(new DateTime(2024, 3, 15), new DateTime(2024, 3, 15).ToString(StaticMembers.dateFormat).ToDateTime(false));
            // With false the text is read in the system date format, as the assertion before
            // shows, and text that does not parse gives the default.
            Assert.Equal(default(DateTime), "not a date".ToDateTime(false));
            Assert.Equal(default(DateTime), "".ToDateTime(true));
        }

        [Fact]
        public void AlphaCodesOrderTextAndSkipPunctuation()
        {
            // Text with no letters or digits gives double.MinValue.
            Assert.Equal(double.MinValue, "".ToAlphaCode());
            Assert.Equal(double.MinValue, "!?".ToAlphaCode());
            // Punctuation is skipped, so A-B and AB get the same code.
            Assert.Equal("AB".ToAlphaCode(), "A-B".ToAlphaCode());
            // Character order matters: AB and BA differ.
            Assert.NotEqual("AB".ToAlphaCode(), "BA".ToAlphaCode());
            Assert.InRange("A".ToAlphaCode(), 0.5, 0.51);
        }

        [Fact]
        public void OnlyBoxedNumbersAreNumbers()
        {
            // Only boxed numeric types count; a string of digits, a bool and null do not.
            Assert.True(1.5.IsNumber());
            Assert.True(3.IsNumber());
            Assert.True(2m.IsNumber());
            Assert.False("1".IsNumber());
            Assert.False(true.IsNumber());
            Assert.False(((object)null).IsNumber());
        }

        [Fact]
        public void FLPParsesFormatsAndCompares()
        {
            // One colon-separated string fills the three parts; FacDir is kept as written but
            // ToString prints it upper case.
            var dir = new FLP("data_abc:Loc:Par");
            Assert.Equal("data_abc", dir.FacDir);
            Assert.Equal("DATA_ABC:Loc:Par", dir.ToString());
            // The three-part constructor puts the first part in FacName rather than FacDir.
            var name = new FLP("Plant One", "Loc", "Par");
            Assert.Equal("Plant One", name.FacName);
            Assert.True(name.IsComplete());
            // Two or four parts do not make a complete F:L:P.
            Assert.False(new FLP("A:B").IsComplete());
            Assert.False(new FLP("A:B:C:D").IsComplete());
            // With no facility set, ToString prints only Loc:Par.
            Assert.Equal("Loc:Par", new FLP { LocName = "Loc", ParName = "Par" }.ToString());
            // A name-based F:L:P compares equal to its own FacName:Loc:Par text.
            Assert.Equal(0, name.CompareTo("Plant One:Loc:Par"));
            Assert.Equal(0, new FLP(name).CompareTo(name));
        }

        [Fact]
        public void LinkRowsBecomeLinkInfos()
        {
            // The table has only the columns the conversion reads; there is no StartDate column.
            var t = new DataTable();
            foreach (string c in new[] { "HistorianTag", "DatabaseServer", "DatabaseName", "FacDir", "FacName", "LocName", "ParName" })
                t.Columns.Add(c, typeof(string));
            t.Columns.Add("LinkID", typeof(int));
            t.Columns.Add("FLPIsHourly", typeof(bool));
            t.Columns.Add("Resolution", typeof(int));
            t.Columns.Add("SummaryType", typeof(int));
            // FacName is DBNull, LinkID 7, Resolution 60 and SummaryType 2.
            var r = t.Rows.Add("Tag1", "localhost", "DB", "data_abc", DBNull.Value, "Loc", "Par", 7, true, 60, 2);
            var list = LinkInfo.DataTableToInfoList(t);
            Assert.Single(list);
            var l = list[0];
            // DBNull becomes null, 60 maps to Resolution.Hourly and 2 to SummaryType.Max.
            Assert.Equal((7, "Tag1", "data_abc", null, true, Resolution.Hourly, SummaryType.Max), (l.LinkID, l.HistorianTag, l.FacDir, l.FacName, l.IsHourly, l.Resolution, l.SummaryType));
            Assert.Equal(default(DateTime), l.StartDate);
        }

        [Fact]
        public void ValidHistorianDataNeedsDateAndValue()
        {
            var d = new DateTime(2024, 1, 1);
            // Valid needs a set date and a value that is neither null nor NaN; text counts as a
            // value.
            Assert.True(new HistorianData(d, 1.0).IsValid());
            Assert.True(new HistorianData(d, "text").IsValid());
            Assert.False(new HistorianData(d, double.NaN).IsValid());
            Assert.False(new HistorianData(d, null).IsValid());
            Assert.False(new HistorianData(default(DateTime), 1.0).IsValid());
        }

        [Fact]
        public void OpcQualityMapsToDataQuality()
        {
            // Every Good member maps to Good, NoQuality and the Bad members to Bad, and the
            // uncertain and limit members to Uncertain.
            Assert.Equal(HistorianData.DataQuality.Good, StaticMembers.OPCQualityToDataQuality(OPCQuality.GoodNonSpecific));
            Assert.Equal(HistorianData.DataQuality.Good, StaticMembers.OPCQualityToDataQuality(OPCQuality.GoodLocalOverride));
            Assert.Equal(HistorianData.DataQuality.Bad, StaticMembers.OPCQualityToDataQuality(OPCQuality.NoQuality));
            Assert.Equal(HistorianData.DataQuality.Bad, StaticMembers.OPCQualityToDataQuality(OPCQuality.BadCommFail));
            Assert.Equal(HistorianData.DataQuality.Uncertain, StaticMembers.OPCQualityToDataQuality(OPCQuality.UncertainNonSpecific));
            Assert.Equal(HistorianData.DataQuality.Uncertain, StaticMembers.OPCQualityToDataQuality(OPCQuality.LimitFieldLow));
            // A number that is none of the enum's members maps to Unknown.
            Assert.Equal(HistorianData.DataQuality.Unknown, StaticMembers.OPCQualityToDataQuality((OPCQuality)1000));
        }

        [Fact]
        public void EnumDescriptionsFallBackToNames()
        {
            // DataCollectionEvent carries the description DAT; Hourly has none and falls back to
            // its name.
            Assert.Equal("DAT", HistorianLogEntryType.DataCollectionEvent.GetDescription());
            Assert.Equal("Hourly", AutoCollectFrequency.Hourly.GetDescription());
            Assert.Equal("No Automation", AutoCollectFrequency.None.GetDescription());
        }

        [Fact]
        public void LogLinesCarryDateTimeLevelAndText()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ZendeLia", "Historian", "OSIPI", "Historian.log");
            string text = "log test " + Guid.NewGuid();
            // A warning line with text unique to this run.
            HistorianLogger.WriteToLog(HistorianTypeEnum.OSIPI, text, HistorianLogEntryType.Warning);
            // The test expects text of only white space to add no line, since the last line read
            // must still be the warning.
            HistorianLogger.WriteToLog(HistorianTypeEnum.OSIPI, " ", HistorianLogEntryType.Error);
            string line = File.ReadAllLines(path).Last();
            // The nine characters after the first space are the HH:mm:ss time and its trailing
            // space; removing them lets the rest be compared as date, (WRN) and text without
            // depending on the clock.
            Assert.Equal(string.Format("{0} (WRN) {1}", DateTime.Now.ToString(StaticMembers.dateFormat), text), line.Remove(line.IndexOf(' ') + 1, 9));
            // The part removed above is checked here as a time.
            Assert.Matches(@"^\S+ \d\d:\d\d:\d\d ", line);
        }
    }
}
