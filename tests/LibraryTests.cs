/*
 * Pins down the helpers with xUnit: CSV rows keyed by the header, number and time display strings,
 * int and long bit access, list and dictionary helpers, version comparison, and JSON round trips
 * of the three request records. The migration and GameData classes share the Engine collection, so
 * xUnit runs them one at a time; each sets the static save path and initializes ZPlayerPrefs
 * before touching GameData.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>Rules of the plain helpers the scripts rest on: CSV, display formats, bit arrays, lists, records.</summary>
    public class LibraryTests
    {
        [Fact]
        public void CsvReadKeepsQuotedFieldsAndSkipsBlankOrKeylessRows()
        {
            // The text has a CRLF header, LF rows, a quoted comma, doubled quotes, a short row, a
            // blank line, an empty key and a last row with no line break; only k1, k2 and k3
            // survive.
            string text = "key,value,note\r\n"
                + "k1,\"hello, world\",\"say \"\"hi\"\"\"\n"
                + "k2,short\n"
                + "\n"
                + ",no,key\n"
                + "k3,a,b";
            var rows = CSVReader.Read(text);

            Assert.Equal(new[] { "k1", "k2", "k3" }, rows.Select(r => r["key"]));
            Assert.Equal("hello, world", rows[0]["value"]);
            // Outer quotes are stripped, but doubled quotes inside the field stay doubled.
            Assert.Equal("say \"\"hi\"\"", rows[0]["note"]);
            Assert.Equal("short", rows[1]["value"]);
            // A short row has no entry for the missing column, not an empty string.
            Assert.False(rows[1].ContainsKey("note"));
            Assert.Equal("b", rows[2]["note"]);
        }

        [Theory]
        [InlineData("a,b")]
        [InlineData("a,b\n")]
        public void CsvHeaderOnlyGivesNoRows(string text) => Assert.Empty(CSVReader.Read(text));

        /// <summary>
        /// Under 1000 the value is floored without decimals (999.9 gives 999). From 1000 it is
        /// scaled to K or M with digit decimals (1234567 gives 1.23M, or 1.2M with one digit). 1e93
        /// falls back to exponent notation.
        /// </summary>
        [Theory]
        [InlineData(999.9, 2, "999")]
        [InlineData(1000, 2, "1.00K")]
        [InlineData(5000, 2, "5.00K")]
        [InlineData(12300, 2, "12.30K")]
        [InlineData(100000, 2, "100.00K")]
        [InlineData(1234567, 2, "1.23M")]
        [InlineData(1234567, 1, "1.2M")]
        [InlineData(1e93, 2, "1.00E+093")]
        public void DecimalDisplayFloorsSmallAndSuffixesLargeNumbers(double number, int digit, string expected)
        {
            Assert.Equal(expected, number.ToDecimalDisplay(digit));
        }

        [Fact]
        public void DecimalDisplayKeepsItsDotOnACommaCulture()
        {
            // German culture uses a decimal comma, yet a dot is expected; the culture is restored
            // in finally.
            CultureInfo before = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try { Assert.Equal("1.23M", 1234567.ToDecimalDisplay()); }
            finally { CultureInfo.CurrentCulture = before; }
        }

        [Fact]
        public void TimeAndCountdownFormats()
        {
            // Minutes and seconds run up to exactly 3600 (60:00), and hours appear only above
            // that. The float 61.9 is cut to 61 seconds.
            Assert.Equal("59:59", 3599.ToTimeFormat());
            Assert.Equal("60:00", 3600.ToTimeFormat());
            Assert.Equal("01:00:01", 3601.ToTimeFormat());
            Assert.Equal("01:01", 61.9f.ToTimeFormat());

            // Seconds are dropped, and days appear only above 24 hours: 90061 is 1 day, 1 hour, 1
            // minute and 1 second.
            Assert.Equal("1h 1m", 3660.ToPlayTimeFormat());
            Assert.Equal("24h 0m", 86400.ToPlayTimeFormat());
            Assert.Equal("1d 1h 1m", 90061.ToPlayTimeFormat());

            // Whole days are prefixed only above 24 hours.
            Assert.Equal("24:00:00", 86400.ToCountdownFormat());
            Assert.Equal("1d 01:01:01", 90061.ToCountdownFormat());

            // Under a day the simple countdown shows hours, minutes and seconds; once there are
            // days, it shows only days and hours.
            Assert.Equal("01:01:01", 3661.ToCountdownSimpleFormat());
            Assert.Equal("1d 1h", 90061.ToCountdownSimpleFormat());
        }

        [Fact]
        public void IntBitArrayReachesBit31AndThrowsBeyond()
        {
            // Bit 31 is the sign bit, so setting it on 0 gives int.MinValue. 5 is binary 101, so
            // clearing bit 0 leaves 4.
            Assert.Equal(int.MinValue, 0.SetArrayValue(31, true));
            Assert.Equal(int.MaxValue, (-1).SetArrayValue(31, false));
            Assert.Equal(4, 5.SetArrayValue(0, false));
            Assert.True(int.MinValue.GetArrayValue(31));
            Assert.False(int.MinValue.GetArrayValue(30));
            Assert.True(8.GetArrayValue(3));
            Assert.Throws<IndexOutOfRangeException>(() => 0.GetArrayValue(32));
            Assert.Throws<IndexOutOfRangeException>(() => 0.SetArrayValue(32, true));
        }

        [Fact]
        public void LongBitArrayReachesBit63AndThrowsBeyond()
        {
            Assert.Equal(long.MinValue, 0L.SetArrayValue(63, true));
            // 1L << 40 shows the mask is built as a long: an int shift by 40 would wrap to bit 8,
            // which is checked clear below.
            Assert.Equal(1L << 40, 0L.SetArrayValue(40, true));
            Assert.Equal(long.MaxValue, (-1L).SetArrayValue(63, false));
            Assert.True(long.MinValue.GetArrayValue(63));
            Assert.True((1L << 40).GetArrayValue(40));
            Assert.False((1L << 40).GetArrayValue(8));
            Assert.Throws<IndexOutOfRangeException>(() => 0L.GetArrayValue(64));
            Assert.Throws<IndexOutOfRangeException>(() => 0L.SetArrayValue(64, true));
        }

        [Fact]
        public void ListHelpersKeepTheElements()
        {
            // A shuffle of 100 distinct values keeps their order with a chance of 1 in 100
            // factorial, so NotEqual is practically certain.
            var original = Enumerable.Range(0, 100).ToList();
            var shuffled = original.ToList();
            shuffled.Shuffle();
            Assert.NotEqual(original, shuffled);
            Assert.Equal(original, shuffled.OrderBy(x => x));

            var list = new List<int> { 1, 2, 3, 4, 5 };
            int popped = list.PopRandomValue();
            Assert.Equal(4, list.Count);
            Assert.DoesNotContain(popped, list);
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, list.Append(popped).OrderBy(x => x));
            var single = new List<int> { 7 };
            Assert.Equal(7, single.PopRandomValue());
            Assert.Empty(single);
            // Assert.Throws needs exactly System.Exception here, not a subtype.
            Assert.Throws<Exception>(() => single.PopRandomValue());

            var forward = new List<int> { 1, 2, 3 };
            // The reversed copy leaves the source list in its order.
            Assert.Equal(new[] { 3, 2, 1 }, forward.InverseList());
            Assert.Equal(new[] { 1, 2, 3 }, forward);
        }

        [Fact]
        public void ConvertKeyParsesKeysAndThrowsOnBadOnes()
        {
            var converted = new Dictionary<string, string> { ["1"] = "a", ["20"] = "b" }.ConvertKey();
            Assert.Equal(new Dictionary<int, string> { [1] = "a", [20] = "b" }, converted);
            Assert.Throws<FormatException>(() => new Dictionary<string, int> { ["x"] = 1 }.ConvertKey());
            // 1 and 01 both parse to key 1, hence the duplicate-key ArgumentException.
            Assert.Throws<ArgumentException>(() => new Dictionary<string, int> { ["1"] = 1, ["01"] = 2 }.ConvertKey());
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(0, false)]
        [InlineData(-1, false)]
        public void OnlyOneIsTrue(int value, bool expected)
        {
            // Only 1 is true; -1 and 0 are both false.
            Assert.Equal(expected, value.ToBool());
            Assert.Equal(value == 1 ? 1 : 0, expected.ToInt());
        }

        /// <summary>
        /// Parts compare as numbers, so 1.10.0 is later than 1.9.0, unlike in a string comparison.
        /// </summary>
        [Theory]
        [InlineData("1.2.0", "1.2.0", VersionComparision.Same)]
        [InlineData("1.1.0", "1.2.0", VersionComparision.Earlier)]
        [InlineData("1.2.0", "1.1.0", VersionComparision.Later)]
        [InlineData("1.10.0", "1.9.0", VersionComparision.Later)]
        public void CompareVersionOrdersPartsAsNumbers(string a, string b, VersionComparision expected)
        {
            Assert.Equal(expected, DataMigration.CompareVersion(a, b));
        }

        /// <summary>
        /// Records keep whole seconds, written as yyyy-MM-dd HH-mm-ss, so the 750 ms of Time is
        /// lost and parsing gives TimeToSecond.
        /// </summary>
        static readonly DateTime Time = new DateTime(2020, 3, 5, 14, 7, 9, 750);
        static readonly DateTime TimeToSecond = new DateTime(2020, 3, 5, 14, 7, 9);

        [Fact]
        public void CashOutInfoRoundTrips()
        {
            string text = new CashOutInfo(Time, "kat@example.com", "0xW411E7", "device-1", 1234).ToJSON().ToString();
            Assert.Contains("\"RequestTime\":\"2020-03-05 14-07-09\"", text);
            var back = CashOutInfo.Parse(text);
            Assert.Equal(TimeToSecond, back.requestTime);
            Assert.Equal("kat@example.com", back.emailAddress);
            Assert.Equal("0xW411E7", back.walletAddress);
            Assert.Equal("device-1", back.deviceID);
            Assert.Equal(1234, back.lymAmount);
            // The amount is read as an int cut toward zero: -7.9 gives -7, just as 12.9 and 7.5
            // give 12 and 7 below.
            Assert.Equal(-7, CashOutInfo.Parse(text.Replace("1234", "-7.9")).lymAmount);
        }

        [Fact]
        public void TransactionInfoRoundTripsAlsoAsArrayElement()
        {
            string text = new TransactionInfo(Time, "device-2", 55).ToJSON().ToString();
            Assert.Contains("\"RequestTime\":\"2020-03-05 14-07-09\"", text);
            var back = TransactionInfo.Parse(text);
            Assert.Equal((TimeToSecond, "device-2", 55), (back.requestTime, back.deviceID, back.lymAmount));

            // Parse also takes an already parsed JSONObject, here the array's second element.
            var array = new JSONObject("[" + text + "," + text.Replace("55", "12.9").Replace("device-2", "device-3") + "]");
            var second = TransactionInfo.Parse(array.list[1]);
            Assert.Equal((TimeToSecond, "device-3", 12), (second.requestTime, second.deviceID, second.lymAmount));
        }

        [Fact]
        public void UserProfileInfoRoundTrips()
        {
            string text = new UserProfileInfo(Time, "device-4", 300).ToJSON().ToString();
            Assert.Contains("\"RequestTime\":\"2020-03-05 14-07-09\"", text);
            var back = UserProfileInfo.Parse(text);
            Assert.Equal((TimeToSecond, "device-4", 300), (back.requestTime, back.deviceID, back.lymAmount));
            Assert.Equal(7, UserProfileInfo.Parse(text.Replace("300", "7.5")).lymAmount);
        }

        [Fact]
        public void RecordsKeepGregorianTimesOnABuddhistCalendarCulture()
        {
            CultureInfo before = CultureInfo.CurrentCulture;
            // This culture's default calendar numbers years differently, so matching text shows
            // RequestTime is written and read with the Gregorian calendar.
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            try
            {
                string cashOut = new CashOutInfo(Time, "kat@example.com", "0xW411E7", "device-1", 1).ToJSON().ToString();
                string transaction = new TransactionInfo(Time, "device-2", 1).ToJSON().ToString();
                string profile = new UserProfileInfo(Time, "device-4", 1).ToJSON().ToString();
                Assert.All(new[] { cashOut, transaction, profile }, text => Assert.Contains("\"RequestTime\":\"2020-03-05 14-07-09\"", text));
                Assert.Equal(new[] { TimeToSecond, TimeToSecond, TimeToSecond },
                    new[] { CashOutInfo.Parse(cashOut).requestTime, TransactionInfo.Parse(transaction).requestTime, UserProfileInfo.Parse(profile).requestTime });
            }
            finally { CultureInfo.CurrentCulture = before; }
        }
    }

    /// <summary>The 1.2.0 migration against a fresh save folder; "ran" is its first-event flag and its log line.</summary>
    [Collection("Engine")]
    public class LibraryTestsMigration : IDisposable
    {
        const string Event = "DataMigration_0.0.0->1.2.0";
        /// <summary>
        /// xUnit makes a new instance per test, so each case gets its own empty folder.
        /// </summary>
        readonly string save = Directory.CreateTempSubdirectory("library-").FullName;

        public LibraryTestsMigration()
        {
            // The Engine collection keeps tests that change this static path and the store from
            // running in parallel.
            UnityEngine.Application.persistentDataPath = save;
            ZPlayerPrefs.Initialize("test", "test");
        }

        public void Dispose()
        {
            try { Directory.Delete(save, true); } catch (IOException) { }
        }

        /// <summary>How many times MigrateData ran during the call, by its log line.</summary>
        static int Runs(string previous, string current)
        {
            // Console.Out is put back in finally even if CheckMigration throws; each line with the
            // migration's log prefix counts as one run.
            var output = new StringWriter();
            TextWriter before = Console.Out;
            Console.SetOut(output);
            try { new DataMigration_1_2_0().CheckMigration(previous, current); }
            finally { Console.SetOut(before); }
            return output.ToString().Split('\n').Count(line => line.StartsWith("MigrateData: 0.0.0->1.2.0"));
        }

        /// <summary>
        /// -10.0.0 is the LastAppVersion default of a fresh save, as GameDataTests shows. The other
        /// cases are no version change and an update that does not end at 1.2.0.
        /// </summary>
        [Theory]
        [InlineData("-10.0.0", "1.2.0")]
        [InlineData("1.2.0", "1.2.0")]
        [InlineData("1.1.0", "1.3.0")]
        public void DoesNotRunOnFirstInstallSameOrOtherVersion(string previous, string current)
        {
            Assert.Equal(0, Runs(previous, current));
            Assert.False(GameData.DidReportFirstEvent(Event));
        }
    }

    /// <summary>GameData over a fresh save folder: plain prefs move into the encrypted store, missing keys give their defaults.</summary>
    [Collection("Engine")]
    public class GameDataTests
    {
        public GameDataTests()
        {
            UnityEngine.Application.persistentDataPath = Directory.CreateTempSubdirectory("gamedata-").FullName;
            ZPlayerPrefs.Initialize("test", "test");
        }

        [Fact]
        public void PlainPrefsMoveIntoTheEncryptedStoreAndMissingKeysGiveDefaults()
        {
            // Plain PlayerPrefs values are read through GameData and copied into ZPlayerPrefs. A
            // later plain write of DailyProgress leaves GameData at 4, so the encrypted copy wins.
            UnityEngine.PlayerPrefs.SetString("DidFirstWin", "True");
            UnityEngine.PlayerPrefs.SetInt("DailyProgress", 4);
            UnityEngine.PlayerPrefs.SetFloat("BGMLevel", 0.3f);
            UnityEngine.PlayerPrefs.SetString("PendingPostCashOut", "{}");
            Assert.Equal((true, 4, 0.3f, "{}"), (GameData.DidFirstWin, GameData.DailyProgress, GameData.BGMLevel, GameData.PendingPostCashOut));
            Assert.True(ZPlayerPrefs.HasKey("DidFirstWin") && ZPlayerPrefs.HasKey("DailyProgress") && ZPlayerPrefs.HasKey("BGMLevel"));
            UnityEngine.PlayerPrefs.SetInt("DailyProgress", 1);
            Assert.Equal(4, GameData.DailyProgress);

            Assert.Equal((true, 1f, -1, -1, "-10.0.0", 0), (GameData.DidAllowDataCollection, GameData.SFXLevel, GameData.DateSteakStart, GameData.SessionNumber, GameData.LastAppVersion, GameData.DailyFailed));
            // The getter returns a fresh list, so changes stay unsaved until the list is assigned
            // back.
            List<int> results = GameData.SquatResult;
            results.Add(2);
            Assert.Empty(GameData.SquatResult);
            GameData.SquatResult = results;
            Assert.Equal(new[] { 2 }, GameData.SquatResult);

            Assert.Equal(new DateTime(), GameData.LastServerTimeCheck);
            var checkedAt = new DateTime(2026, 1, 2, 3, 4, 5);
            GameData.LastServerTimeCheck = checkedAt;
            Assert.Equal(checkedAt, GameData.LastServerTimeCheck);
            // The set time is stored in plain PlayerPrefs as ISO 8601 text.
            Assert.Contains("2026-01-02T03:04:05", UnityEngine.PlayerPrefs.GetString("LastServerTimeCheck"));
        }
    }
}
