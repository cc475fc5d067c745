/*
 * Exercises the Sql database layer through DBProviderType.Pervasive, with databases kept under the
 * directory named by PSQL_STANDIN_DIR. The constructor makes a fresh temporary root and points the
 * variable at it. Dispose clears the variable and deletes the root, so every test starts with no
 * databases. MakeDb creates a database and runs setup statements through an Sql instance. The
 * tests then cover parameter binding, failed connections, database listing, licences, options,
 * schema lookups, a missing provider, backups and ConvertToDbType.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ZendeLia.Tests
{
    // The database layer through Sql as the program calls it, on the Pervasive stand-in: each
    // test gets its own lower-case $PSQL_STANDIN_DIR, and a database is a folder made there.
    public class SqlTests : IDisposable
    {
        /// <summary>
        /// GetRandomFileName returns a name containing a dot; removing it leaves one plain folder
        /// name, and the random part keeps the roots of separate test instances apart.
        /// </summary>
        readonly string _root = Path.Combine(Path.GetTempPath(), "psql" + Path.GetRandomFileName().Replace(".", ""));

        public SqlTests()
        {
            Directory.CreateDirectory(_root);
            // The variable is process-wide; MakeDb reads it back from here to place every database
            // folder.
            Environment.SetEnvironmentVariable("PSQL_STANDIN_DIR", _root);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PSQL_STANDIN_DIR", null);
            Directory.Delete(_root, true);
        }

        // Makes database dbName (its folder) and runs the statements in it.
        static void MakeDb(string dbName, params string[] statements)
        {
            // Folders are lower-cased, so PLANT and Plant name the same database. The folder must
            // exist before connecting, since NODB, which has none, does not open.
            Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("PSQL_STANDIN_DIR"), dbName.ToLower()));
            using (var sql = new Sql(DBProviderType.Pervasive, "localhost", dbName, false))
                foreach (string s in statements)
                    Assert.True(sql.Execute(s), s + ": " + sql.LastError);
        }

        const string Options = "CREATE TABLE Options (OptionName VARCHAR(50), Value VARCHAR(255))";

        [Fact]
        public void ExecuteAndReadWithParameters()
        {
            MakeDb("PLANT", "CREATE TABLE T (Id IDENTITY, A INTEGER, B INTEGER, Name VARCHAR(20), Flag BIT)");
            // Both the machine name and localhost reach the local databases, as TestConnection
            // also shows.
            using (var sql = new Sql(DBProviderType.Pervasive, Environment.MachineName, "PLANT", false))
            {
                Assert.True(sql.ConnectionOpen);
                // @id is a prefix of @id2, and the statement takes them in another order than the set.
                var p = new SqlParams("@id", 1, DbType.Int32);
                p.Add("@id2", 2, DbType.Int32);
                p.Add("@name", "first", DbType.String);
                p.Add("@flag", true, DbType.Boolean);
                // With @id = 1 and @id2 = 2, this row gets A = 2 and B = 1. A binding that matched
                // @id inside @id2 would store other values.
                Assert.True(sql.Execute("INSERT INTO T (A, B, Name, Flag) VALUES (@id2, @id, @name, @flag)", p), "" + sql.LastError);
                Assert.True(sql.Execute("INSERT INTO T (A, B, Name, Flag) VALUES (@id, @id, @name, @flag)", new SqlParams(
                    new ZendeLiaSqlParam("@id", 3, DbType.Int32), new ZendeLiaSqlParam("@name", "second", DbType.String), new ZendeLiaSqlParam("@flag", false, DbType.Boolean))), "" + sql.LastError);
                // The IDENTITY column numbered the two rows 1 and 2, and @@IDENTITY gives the last
                // one.
                Assert.Equal(2, sql.ReadInt("SELECT @@IDENTITY"));

                // Reusing p selects the first row (A = 2, B = 1), and the extra @name and @flag
                // entries absent from the statement do not make it fail.
                Assert.Equal("first", sql.ReadString("SELECT Name FROM T WHERE A = @id2 AND B = @id", p));
                // One name twice in one statement.
                Assert.Equal(1, sql.ReadInt("SELECT COUNT(*) FROM T WHERE A = @a AND B = @a", new SqlParams("@a", 3, DbType.Int32)));
                Assert.Equal("", sql.ReadString("SELECT Name FROM T WHERE A = @a", new SqlParams("@a", 9, DbType.Int32)));

                DataTable dt = sql.ReadDataTable("SELECT * FROM T WHERE Flag = @flag ORDER BY Id", new SqlParams("@flag", true, DbType.Boolean));
                Assert.Single(dt.Rows);
                DataRow row = dt.Rows[0];
                // Only the first row has Flag true, so its columns come back as Id 1, A 2, B 1.
                Assert.Equal((1, 2, 1, true), ((int)row["Id"], (int)row["A"], (int)row["B"], (bool)row["Flag"]));

                // A failing statement reports false and keeps the error, without a message.
                Assert.False(sql.Execute("INSERT INTO Nowhere (A) VALUES (@a)", new SqlParams("@a", 1, DbType.Int32)));
                Assert.NotNull(sql.LastError);
            }
        }

        [Fact]
        public void UnknownDatabaseOrHostDoesNotConnect()
        {
            MakeDb("PLANT");
            using (var sql = new Sql(DBProviderType.Pervasive, "localhost", "NODB", false))
            {
                Assert.False(sql.ConnectionOpen);
                Assert.NotNull(sql.LastError);
                // Reads on a connection that never opened return int.MinValue instead of throwing.
                Assert.Equal(int.MinValue, sql.ReadInt("SELECT 1"));
            }
            using (var sql = new Sql(DBProviderType.Pervasive, "otherhost", "PLANT", false))
                Assert.False(sql.ConnectionOpen);

            // TestConnection takes no database, so it answers for the host alone.
            Assert.True(Sql.TestConnection(DBProviderType.Pervasive, Environment.MachineName));
            Assert.True(Sql.TestConnection(DBProviderType.Pervasive, "localhost"));
            Assert.False(Sql.TestConnection(DBProviderType.Pervasive, "otherhost"));
        }

        [Fact]
        public void DatabaseListHoldsOnlyOperatorDatabases()
        {
            MakeDb("Plant", "CREATE TABLE Facility (Directory VARCHAR(8))", Options);
            MakeDb("Other", Options);
            MakeDb("WTR123456", "CREATE TABLE Facility (Directory VARCHAR(8))", Options);
            // The folder made as Plant is listed as PLANT. Other lacks the Facility table, but
            // WTR123456 has the same two tables as Plant and is still left out, so tables alone do
            // not decide the list.
            Assert.Equal(new[] { "PLANT" }, Sql.GetDatabaseNamesList(DBProviderType.Pervasive, "localhost"));
            Assert.Empty(Sql.GetDatabaseNamesList(DBProviderType.Pervasive, "otherhost"));
        }

        [Fact]
        public void LicenceKeyThatDoesNotValidateGivesNoLicence()
        {
            MakeDb("PLANT", Options, "INSERT INTO Options (OptionName, Value) VALUES ('LicenseNum', '123456_WTR')");
            MakeDb("WTR123456", "CREATE TABLE License (KeyCode VARCHAR(30))", "INSERT INTO License (KeyCode) VALUES ('0123-4567-89AB-CDEF-0123')");
            // The licence database exists, so the false results below come from the key itself
            // rather than from a missing database.
            Assert.True(Sql.DatabaseExists(DBProviderType.Pervasive, "localhost", "WTR123456", false));
            Assert.False(Sql.DBHasHistorianLicense(DBProviderType.Pervasive, "localhost", "PLANT", HistorianTypeEnum.Wonderware));
            Assert.False(Sql.DBHasHistorianLicense(DBProviderType.Pervasive, "localhost", "PLANT", HistorianTypeEnum.OSIPI));
        }

        [Fact]
        public void OptionsAreStoredAndReadBack()
        {
            MakeDb("ALLMAXHISTORIAN", Options);
            Assert.True(Sql.SetOption("localhost", "ALLMAXHISTORIAN", "Text", "note"));
            Assert.True(Sql.SetOption("localhost", "ALLMAXHISTORIAN", "Minutes", 10));
            // Setting Minutes again replaces the earlier 10, as the read below returns 25.
            Assert.True(Sql.SetOption("localhost", "ALLMAXHISTORIAN", "Minutes", 25));
            Assert.True(Sql.SetOption("localhost", "ALLMAXHISTORIAN", "Auto", true));
            Assert.Equal("note", Sql.GetOptionString("localhost", "ALLMAXHISTORIAN", "Text"));
            Assert.Equal(25, Sql.GetOptionInt32("localhost", "ALLMAXHISTORIAN", "Minutes"));
            Assert.True(Sql.GetOptionBoolean("localhost", "ALLMAXHISTORIAN", "Auto"));
            // A missing option gives an empty string, while a missing database gives null, which
            // lets callers tell the two cases apart.
            Assert.Equal("", Sql.GetOptionString("localhost", "ALLMAXHISTORIAN", "Missing"));
            Assert.Null(Sql.GetOptionString("localhost", "NODB", "Text"));
            Assert.False(Sql.SetOption("localhost", "NODB", "Text", "note"));
        }

        [Fact]
        public void TablesAndFieldsAreFound()
        {
            MakeDb("PLANT", Options);
            using (var sql = new Sql(DBProviderType.Pervasive, "localhost", "PLANT", false))
            {
                Assert.True(sql.TableExists("Options"));
                // With the second argument true, the lower-case name still matches; a table that
                // does not exist fails either way.
                Assert.True(sql.TableExists("options", true));
                Assert.False(sql.TableExists("Links"));
                Assert.False(sql.TableExists("Links", true));
                Assert.True(sql.FieldExists("Options", "Value"));
                Assert.False(sql.FieldExists("Options", "Nope"));
                // A field looked up in a table that does not exist is reported as missing.
                Assert.False(sql.FieldExists("Links", "Value"));
            }
        }

        [Fact]
        public void MissingProviderGivesAClosedConnection()
        {
            // This configuration registers no SQLite provider: the factory's error box is closed.
            Sql sql = null;
            // Drive runs the constructor and closes the form it opens. sql is assigned inside the
            // lambda so the instance can be tested once the box is gone.
            MainWindowSetup.Drive<Form>(() => sql = new Sql(DBProviderType.SQLite, "localhost", "PLANT", false), m => m.Close());
            using (sql)
            {
                Assert.False(sql.ConnectionOpen);
                // Execute on the unopened connection returns false rather than throwing.
                Assert.False(sql.Execute("SELECT 1"));
            }
        }

        [Fact]
        public void BackupOfAMissingDatabaseFails()
        {
            MakeDb("PLANT", Options);
            string dest = Path.Combine(_root, "backup");
            Assert.True(Sql.BackupDatabase(DBProviderType.Pervasive, "localhost", "PLANT", dest, false));
            // The backup is a zip named after the database, placed in the destination folder.
            Assert.True(File.Exists(Path.Combine(dest, "PLANT.zip")));
            Assert.False(Sql.BackupDatabase(DBProviderType.Pervasive, "localhost", "NODB", dest, false));
            Assert.False(File.Exists(Path.Combine(dest, "NODB.zip")));

            Assert.False(Sql.BackupDatabaseXML(DBProviderType.Pervasive, "localhost", "NODB", dest, false));
            // The XML backup also fails for a destination folder that does not exist, and for the
            // MySql provider here.
            Assert.False(Sql.BackupDatabaseXML(DBProviderType.Pervasive, "localhost", "PLANT", Path.Combine(_root, "nofolder"), false));
            Assert.False(Sql.BackupDatabaseXML(DBProviderType.MySql, "localhost", "PLANT", dest, false));
        }

        [Fact]
        public void ValuesTakeTheDbTypeOfWhatTheyHold()
        {
            object value;
            // Doubles, decimals and money keep their double value, so they go as doubles.
            Assert.Equal(DbType.Double, 123456789.125.ConvertToDbType(out value));
            // 123456789.125 and 1234567.25 are exact in binary, so the converted doubles compare
            // equal without any tolerance.
            Assert.Equal(123456789.125, value);
            Assert.Equal(DbType.Double, 1234567.25m.ConvertToDbType(out value));
            Assert.Equal(1234567.25, value);
            Assert.Equal(DbType.Double, new SqlMoney(1234567.25m).ConvertToDbType(out value));
            Assert.Equal(1234567.25, value);

            // The Sql types give the value they hold, a null one DBNull.
            Assert.Equal(DbType.Int32, new SqlInt32(42).ConvertToDbType(out value));
            Assert.Equal(42, value);
            Assert.Equal(DbType.Int32, new SqlByte(7).ConvertToDbType(out value));
            // Comparing with the int 7 passes only if the boxed value is an int, so SqlByte is
            // widened rather than kept as a byte.
            Assert.Equal(7, value);
            Assert.Equal(DbType.Double, new SqlDouble(2.5).ConvertToDbType(out value));
            Assert.Equal(2.5, value);
            Assert.Equal(DbType.Double, new SqlDecimal(12.25m).ConvertToDbType(out value));
            Assert.Equal(12.25, value);
            Assert.Equal(DbType.Int32, SqlInt32.Null.ConvertToDbType(out value));
            // A null Sql value still reports its own DbType, with DBNull.Value as the value.
            Assert.Equal(DBNull.Value, value);
            Assert.Equal(DbType.DateTime, new SqlDateTime(2024, 3, 5, 6, 7, 8).ConvertToDbType(out value));
            Assert.Equal(new DateTime(2024, 3, 5, 6, 7, 8), value);
            Assert.Equal(DbType.DateTime, SqlDateTime.Null.ConvertToDbType(out value));
            Assert.Equal(DBNull.Value, value);
        }
    }
}
