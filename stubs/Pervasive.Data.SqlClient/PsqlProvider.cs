// Stand-in for the Pervasive PSQL server and its ADO.NET provider (Pervasive.Data.SqlClient).
// A database is the folder $PSQL_STANDIN_DIR/<database name in lower case>/ holding one SQLite
// file, data.db; the SQL is handed on to SQLite through Mono.Data.Sqlite, with the few Pervasive
// forms the program sends put into SQLite's words.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Pervasive.Data.SqlClient
{
    /// <summary>
    /// Maps Pervasive PSQL ADO.NET calls onto SQLite: the factory hands out the connection, command
    /// and parameter types; PsqlConnection.Open reads Host and DatabaseName from the connection
    /// string, opens data.db in that database's folder and adds temporary X$File and X$Field views
    /// over sqlite_master; at each execution PsqlCommand rewrites its text for SQLite, copies its
    /// parameters in list order and runs it on the connection's Inner SqliteConnection. Inner is
    /// null until Open and again after Close, so commands other than SET OWNER or SET TRUEBITCREATE
    /// need an open connection.
    /// </summary>
    public sealed class PsqlFactory : DbProviderFactory
    {
        public static readonly PsqlFactory Instance = new PsqlFactory();
        public override DbConnection CreateConnection() => new PsqlConnection();
        public override DbCommand CreateCommand() => new PsqlCommand();
        public override DbParameter CreateParameter() => new PsqlParameter();
    }

    public class PsqlException : DbException
    {
        public PsqlException(string message) : base(message) { }
    }

    public sealed class PsqlConnection : DbConnection
    {
        public const string FileName = "data.db";
        internal SqliteConnection Inner;
        string _database = "";

        public static void ClearAllPools() => SqliteConnection.ClearAllPools();
        public override string ConnectionString { get; set; } = "";
        public override string Database => _database;
        public override string DataSource => Inner?.DataSource;
        public override string ServerVersion => Inner?.ServerVersion;
        public override ConnectionState State => Inner?.State ?? ConnectionState.Closed;
        public override void ChangeDatabase(string databaseName) => throw new NotSupportedException();
        protected override DbTransaction BeginDbTransaction(IsolationLevel il) => Inner.BeginTransaction(il);
        protected override DbCommand CreateDbCommand() => new PsqlCommand { Connection = this };

        public override void Open()
        {
            var cs = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
            string host = cs.ContainsKey("Host") ? (string)cs["Host"] : "localhost";
            // Only the engine of this machine answers; any other host is unreachable.
            if (!host.Equals("localhost", StringComparison.OrdinalIgnoreCase) && !host.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                throw new PsqlException($"Server '{host}' cannot be reached.");
            _database = (string)cs["DatabaseName"];
            string dir = Path.Combine(Environment.GetEnvironmentVariable("PSQL_STANDIN_DIR"), _database.ToLowerInvariant());
            if (!Directory.Exists(dir))
                throw new PsqlException($"Database '{_database}' is not defined on server '{host}'.");
            Inner = new SqliteConnection("Data Source=" + Path.Combine(dir, FileName));
            Inner.Open();
            // The system tables: X$File lists the tables (all held in the one file), X$Field their columns.
            using (var c = Inner.CreateCommand())
            {
                c.CommandText = "CREATE TEMP VIEW X$File AS SELECT rowid AS Xf$Id, name COLLATE NOCASE AS Xf$Name, '" + FileName + "' AS Xf$Loc FROM main.sqlite_master WHERE type = 'table';" +
                                "CREATE TEMP VIEW X$Field AS SELECT m.rowid AS Xe$File, p.name COLLATE NOCASE AS Xe$Name FROM main.sqlite_master m, pragma_table_info(m.name) p WHERE m.type = 'table'";
                c.ExecuteNonQuery();
            }
        }

        public override void Close()
        {
            Inner?.Dispose();
            Inner = null;
        }
    }

    public sealed class PsqlCommand : DbCommand
    {
        readonly PsqlParameterCollection _parameters = new PsqlParameterCollection();
        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection => _parameters;
        protected override DbTransaction DbTransaction { get; set; }
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => new PsqlParameter();

        // Pervasive's forms in SQLite's words: '?' parameters bind by position (left unnamed), the
        // IDENTITY type is the key column numbered on insert, @@IDENTITY the last number given.
        SqliteCommand Translate()
        {
            var c = ((PsqlConnection)DbConnection).Inner.CreateCommand();
            c.CommandTimeout = CommandTimeout;
            c.Transaction = DbTransaction as SqliteTransaction;
            c.CommandText = Regex.Replace(CommandText.Replace("@@IDENTITY", "last_insert_rowid()"), @"\bIDENTITY\b([^,]*\bPRIMARY\s+KEY)?",
                m => "INTEGER" + (m.Groups[1].Success ? m.Groups[1].Value : " PRIMARY KEY"), RegexOptions.IgnoreCase);
            foreach (DbParameter p in _parameters)
                c.Parameters.Add(new SqliteParameter(p.DbType, p.Value));
            return c;
        }

        // SET OWNER and SET TRUEBITCREATE are session settings with nothing to do on this engine.
        bool IsSetting => Regex.IsMatch(CommandText, @"^\s*SET\s+(OWNER|TRUEBITCREATE)\b", RegexOptions.IgnoreCase);

        public override int ExecuteNonQuery()
        {
            if (IsSetting) return 0;
            using (var c = Translate()) return c.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            using (var r = ExecuteDbDataReader(CommandBehavior.Default))
                return r.Read() ? r.GetValue(0) : null;
        }

        // The rows are read at once; INTEGER (and so IDENTITY) columns come back as Int32, BIT as Boolean.
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            var t = new DataTable();
            using (var c = Translate())
            using (var r = c.ExecuteReader())
            {
                for (int i = 0; i < r.FieldCount; i++)
                    t.Columns.Add(r.GetName(i), r.GetDataTypeName(i).Equals("INTEGER", StringComparison.OrdinalIgnoreCase) ? typeof(int) : r.GetFieldType(i));
                var values = new object[r.FieldCount];
                while ((behavior & CommandBehavior.SchemaOnly) == 0 && r.Read())
                {
                    r.GetValues(values);
                    t.Rows.Add(values);
                }
            }
            // CommandBehavior.CloseConnection is ignored in this stub: closing this reader leaves
            // the connection open, whereas an ADO.NET reader opened with that flag closes its
            // connection.
            return new DataTableReader(t);
        }
    }

    public sealed class PsqlParameter : DbParameter
    {
        public override DbType DbType { get; set; } = DbType.String;
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() => DbType = DbType.String;
    }

    // Parameters are positional ('?'), so one name may stand for several of them.
    public sealed class PsqlParameterCollection : DbParameterCollection
    {
        readonly List<DbParameter> _list = new List<DbParameter>();
        public override int Count => _list.Count;
        public override object SyncRoot => _list;
        public override int Add(object value) { _list.Add((DbParameter)value); return _list.Count - 1; }
        public override void AddRange(Array values) { foreach (object v in values) Add(v); }
        public override void Clear() => _list.Clear();
        public override bool Contains(object value) => _list.Contains((DbParameter)value);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((ICollection)_list).CopyTo(array, index);
        public override IEnumerator GetEnumerator() => _list.GetEnumerator();
        protected override DbParameter GetParameter(int index) => _list[index];
        protected override DbParameter GetParameter(string name) => _list[IndexOf(name)];
        public override int IndexOf(object value) => _list.IndexOf((DbParameter)value);
        public override int IndexOf(string name) => _list.FindIndex(p => p.ParameterName == name);
        public override void Insert(int index, object value) => _list.Insert(index, (DbParameter)value);
        public override void Remove(object value) => _list.Remove((DbParameter)value);
        public override void RemoveAt(int index) => _list.RemoveAt(index);
        public override void RemoveAt(string name) => _list.RemoveAt(IndexOf(name));
        protected override void SetParameter(int index, DbParameter value) => _list[index] = value;
        protected override void SetParameter(string name, DbParameter value) => _list[IndexOf(name)] = value;
    }
}
