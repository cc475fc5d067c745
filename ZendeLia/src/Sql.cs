using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Linq;
using System.Text;
using Ionic.Zip;
using MySql.Data.MySqlClient;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Data.SQLite;
using System.Net;
using System.Threading;
using System.Diagnostics;

using Pervasive.Data.SqlClient;

namespace ZendeLia
{
    #region Database & Sql Classes 

	class Sql : System.IDisposable
	{

		#region Private Members

		private DbProviderFactory _factory;
		private DbCommand _command;
		private DbConnection _connection;
		private DbTransaction _currentTransaction;
		private DBProviderType _providerType;
		private string _serverName;
		private string _dbName;
		private Exception _lastError;
		private string _dbPath;
		private int _commandTimeout = 60;
		private bool _showErrors = true;

		#endregion

		#region Public Members

		/// <summary>
		/// False also when the provider factory failed and _connection is null.
		/// </summary>
		public bool ConnectionOpen => _connection != null && _connection.State == ConnectionState.Open;

		/// <summary>
		/// Reads and sets _showErrors, the field that controls the message boxes.
		/// </summary>
		public bool ShowErrors { get { return _showErrors; } set { _showErrors = value; } }

        public Exception LastError => _lastError;


        public string DbPath
        {
            // For SQLite the path is rebuilt on every read and never cached. For Pervasive it is
            // looked up once and then cached in _dbPath.
            get
            {
                // SQLite database is stored in a common app data fixed subfolder
                if (_providerType == DBProviderType.SQLite)
                {
                    _dbPath = "ZendeLia\\Historian\\Data\\data.s3db";
                    _dbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _dbPath);
                }
                // For other provider type *if* we don't know the path yet go ahead and query it
                else if (string.IsNullOrWhiteSpace(_dbPath))
                {
                    // Providers other than Pervasive and SQLite have no file path, so they always
                    // yield an empty string.
                    if (_providerType == DBProviderType.Pervasive)
                        new Pervasive().GetDbPath(_serverName, _dbName, ref _dbPath);
                    else
                        _dbPath = "";
                }

                return _dbPath;
            }
        }

		#endregion

		#region Constructors

		public Sql(string ServerName, string DbName) : this(StaticMembers.providerType, ServerName, DbName, true) { }

		public Sql(string ServerName, string DbName, bool ShowErrors) : this(StaticMembers.providerType, ServerName, DbName, ShowErrors) { }

		/// <summary>
		/// Constructor for the Sql class.
		/// </summary>
		/// <param name="ProviderType">One of SupportedDbProviders.  Determines which provider will be initialized for the connection.</param>
		/// <param name="ServerName">IP Address or name of the database server.</param>
		/// <param name="DbName">Name of the initial database to associate with the connection.  If empty, no connection
		/// is opened.</param>
		public Sql(DBProviderType ProviderType, string ServerName, string DbName, bool ShowErrors = true)
		{

			_serverName = ServerName;
			_dbName = DbName;
			_showErrors = ShowErrors;
			_providerType = ProviderType;
			Init();

		}

        #endregion

        #region Public Methods

        /// <summary>
        /// Init builds the factory, connection and command, standardizes the server name, and opens
        /// a connection only when a database name is given. Failures are recorded in _lastError and
        /// never thrown, so callers must check ConnectionOpen.
        /// </summary>
        public void Init()
		{

			try
			{
				_factory = DbFactory.GetFactory(_providerType);
				_connection = _factory?.CreateConnection();
				_command = _connection?.CreateCommand();
			}
			catch(Exception e)
			{
				_lastError = e;
				if (_showErrors)
					MessageBox.Show(e.Message + "\n\n" + _connection?.ConnectionString, "Could not create database connector", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}

			// Standardize the server name value we'll be using.
			_serverName = StandardizedServerName(_serverName);

			// Without a database name the object stays unopened but usable for static-style
			// helpers. ConnectionOpen then reports false.
			if (!string.IsNullOrWhiteSpace(_dbName) && _factory != null && _connection != null && _command != null)
			{

				try
				{

					var connStr = new DbConnectionStringBuilder();
					switch (_providerType)
					{

					case DBProviderType.Pervasive:
						connStr.Add("Host", _serverName);
						connStr.Add("DatabaseName", _dbName);
						connStr.Add("ConnectionTimeout", 60);
						connStr.Add("EnableIPV6", true);
						connStr.Add("InitialCommandTimeout", _commandTimeout);
						connStr.Add("MaxPoolSize", 200);
						connStr.Add("MaxPoolSizeBehavior", "SoftCap");
						connStr.Add("MinPoolSize", 0);
						connStr.Add("PersistSecurityInfo", false);
						connStr.Add("Pooling", true);
						break;
					case DBProviderType.SqlServer:
						connStr.Add("Data Source", _serverName);
						connStr.Add("Initial Catalog", _dbName);
						connStr.Add("Connect Timeout", 60);
						connStr.Add("Persist Security Info", false);
						connStr.Add("Integrated Security", true);
						connStr.Add("Load Balance Timeout", 0);
						connStr.Add("Pooling", true);
						connStr.Add("Max Pool Size", 200);
						connStr.Add("Min Pool Size", 0);
						connStr.Add("User Instance", false);
						connStr.Add("Workstation ID", Environment.MachineName);
						break;
					case DBProviderType.MySql:
						connStr.Add("UserID", "auth_windows");
						connStr.Add("Server", _serverName);
						connStr.Add("Database", _dbName);
						connStr.Add("Connection Timeout", 60);
						connStr.Add("Default Command Timeout", _commandTimeout);
						connStr.Add("Ssl Mode", "Preferred");
						connStr.Add("Integrated Security", "yes");
						connStr.Add("Persist Security Info", false);
						connStr.Add("Pooling", true);
						connStr.Add("Maximum Pool Size", 200);
						connStr.Add("Minimum Pool Size", 0);
						connStr.Add("Sql Server Mode", true);
						connStr.Add("Ignore Prepare", false);
						break;
					case DBProviderType.SQLite:
						// DbPath is already absolute. Path.Combine returns its second argument
						// unchanged when that argument is rooted, so dbFile equals DbPath.
						var dbFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), DbPath);
						connStr.Add("Data Source", dbFile);
						connStr.Add("Version", 3);
						break;
					}

					_connection.ConnectionString = connStr.ConnectionString;
					// The command timeout is applied only after a successful Open, so on failure
					// the command keeps its provider default.
					_connection.Open();
					_command.CommandTimeout = _commandTimeout;

					// Set the owner name for Pervasive databases.
					if (_providerType == DBProviderType.Pervasive)
					{
						using (var cmd = _connection.CreateCommand())
						{
							// These session settings apply only to this physical connection. Other
							// commands on the same connection inherit them, which is why they run
							// right after Open.
							cmd.CommandText = "SET OWNER = 'OWNER_NAME_PLACEHOLDER'";
							cmd.ExecuteNonQuery();
							cmd.CommandText = "SET TRUEBITCREATE=OFF";
							cmd.ExecuteNonQuery();
						}
					}

				}
				catch(DbException dbException)
				{
					_lastError = dbException;
					if (_showErrors)
						MessageBox.Show(string.Format("DbException occurred while connecting to database '{0}': {1}", _dbName, dbException), "Could not connect to database.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				catch(Exception e)
				{
					_lastError = e;
					if (_showErrors)
						MessageBox.Show(string.Format("General exception occurred while connecting to database '{0}': {1}", _dbName, e), "Could not connect to database.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}

			}

		}

		/// <summary>
		/// Dispose does not roll back or dispose an open transaction. Closing the connection ends
		/// it on the provider side.
		/// </summary>
		public void Dispose()
		{
			if (_connection != null)
			{
				if (_command != null)
				{
					_command.Parameters.Clear();
					_command.Dispose();
				}
				if (_connection.State != ConnectionState.Closed)
					_connection.Close();
				_connection.Dispose();
			}
			GC.SuppressFinalize(this);
		}

		public static void ClearAllPools(DBProviderType ProviderType)
		{
			switch (ProviderType)
			{
			case DBProviderType.Pervasive:
				global::Pervasive.Data.SqlClient.PsqlConnection.ClearAllPools();
				break;
			case DBProviderType.MySql:
				MySqlConnection.ClearAllPools();
				break;
			case DBProviderType.SqlServer:
				SqlConnection.ClearAllPools();
				break;
			case DBProviderType.SQLite:
				SQLiteConnection.ClearAllPools();
				break;
			}
		}

		/// <summary>
		/// Standardizes the ServerName value to be used for sql connection if the value references a
		/// local instance of the database.
		/// </summary>
		/// <returns></returns>
		public static string StandardizedServerName(string ServerName)
		{

			// If it's an empty string or is "localhost" or if it's equal to the local machines name
			// or one of its addresses then use "localhost" for the server value.
			IPAddress ipAddress;
			// A null, empty, loopback or local-host name or address all map to "localhost". This
			// lets the same server reached by different names share one connection pool entry.
			if (string.IsNullOrWhiteSpace(ServerName) || 
				ServerName.Equals("localhost", StringComparison.OrdinalIgnoreCase) ||
				String.Equals(ServerName, Environment.MachineName, StringComparison.OrdinalIgnoreCase) ||
				String.Equals(ServerName, @"\\" + Environment.MachineName, StringComparison.OrdinalIgnoreCase) ||
				(IPAddress.TryParse(ServerName, out ipAddress) && 
				 (IPAddress.IsLoopback(ipAddress) || 
				  new ArrayList(_localIPs).Contains(ipAddress))))
			{
				ServerName = "localhost";
			}

            return ServerName;

        }


        /// <summary>
        /// This method will take a database that has already been connected to with Sql class and will
        /// create a backup of the database on the server into the provided destination.  The backup file
        /// will be named the database name concatenated with the current date with the default extension
        /// for a backup (*.bak).
        /// </summary>
        /// <returns>True on success, false if unsuccessful.</returns>
        public static bool BackupDatabase(string ServerName, string DatabaseName, string DestinationPath, bool ShowErrors = true)
        {
            return BackupDatabase(StaticMembers.providerType, ServerName, DatabaseName, DestinationPath, ShowErrors);
        }

        /// <summary>
        /// This method will take a database that has already been connected to with Sql class and will
        /// create a backup of the database on the server into the provided destination.  The backup file
        /// will be named the database name concatenated with the current date with the default extension
        /// for a backup (*.bak).
        /// </summary>
        /// <returns>True on success, false if unsuccessful.</returns>
        public static bool BackupDatabase(DBProviderType ProviderType, string ServerName, string DatabaseName, string DestinationPath, bool ShowErrors = true)
        {

            // Make sure we have values for all params
            if (string.IsNullOrWhiteSpace(ServerName))
            {
                throw new ArgumentException("'ServerName' cannot be null or empty.", "ServerName");
            }
            if (string.IsNullOrWhiteSpace(DatabaseName))
            {
                throw new ArgumentException("'DatabaseName' cannot be null or empty.", "DatabaseName");
            }
            if (string.IsNullOrWhiteSpace(DestinationPath))
            {
                throw new ArgumentException("'DestinationPath' cannot be null or empty.", "DestinationPath");
            }

            switch (ProviderType)
            {

                // Backup will be performed as a zip file that contains the directory / folder where the database
                // tables and indices are stored on disk.  Zip file will have *.zip extension and will be named
                // the same as the database.
                case DBProviderType.Pervasive:

                    // Start with a successful result
                    bool success = true;

                    // Make sure the destination directory exists.
                    try
                    {
                        // A failure to create the directory is reported only through the message
                        // box and the false return. Nothing is thrown.
                        if (!Directory.Exists(DestinationPath))
                            Directory.CreateDirectory(DestinationPath);
                    }
                    catch (Exception e)
                    {
                        success = false;
                        if (ShowErrors)
                            MessageBox.Show(
                                "Error creating destination directory for backup:" +
                                $"\n\n{e}", "Backup Failed", MessageBoxButtons.OK, MessageBoxIcon.Error
                            );
                    }

                    if (success)
                    {

                        // Destination file for the backup
                        string destFile = Path.Combine(DestinationPath, DatabaseName + ".zip");
                        using (var zip = new ZipFile())
                        {

                            // Set the comment for the file
                            zip.Comment = "ZendeLia Historian Interface Database Backup";

                            // This even handler will be called when Save is finishing
                            zip.SaveProgress += new EventHandler<SaveProgressEventArgs>((sender, e) =>
                            {

                                switch (e.EventType)
                                {
                                    // The zip save operation finished successfully so show a message if the file exists
                                    case ZipProgressEventType.Saving_Completed:
                                        if (File.Exists(destFile))
                                        {
                                            if (ShowErrors)
                                                MessageBox.Show(
                                                    $"The backup file '{Path.GetFileName(destFile)}' was created successfully.",
                                                    "Backup Successful", MessageBoxButtons.OK, MessageBoxIcon.Information
                                                );
                                        }
                                        break;
                                    // Error occurred so show a message
                                    case ZipProgressEventType.Error_Saving:
                                        success = false;
                                        if (ShowErrors)
                                            MessageBox.Show("An error occurred while saving the compressed backup file.");
                                        break;
                                }

                            });

                            // Now get the database directory from the server
                            string dbDir = "";
                            // If the database path lookup fails, no zip is written and success
                            // becomes false.
                            if (new Pervasive().GetDbPath(ServerName, DatabaseName, ref dbDir))
                            {

                                // Get the array of files in the database directory as the 'files'
                                var files = Directory.EnumerateFiles(dbDir, "*.*", SearchOption.AllDirectories)
											.Where(x => !(x.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) ||
														  x.EndsWith(".loc", StringComparison.OrdinalIgnoreCase))
											).ToList();

                                // Add files within root of zip file and add the files from the dbDir
                                if (files.Count > 0)
                                    zip.AddFiles(files, "");

                                // Attempt to save the zip file.  Rest of actions are handled in SaveProgress event handler
                                try
                                {
                                    zip.Save(destFile);
                                }
                                catch (Exception e)
                                {
                                    if (ShowErrors)
                                        MessageBox.Show("Error saving compressed backup file:" +
                                            $"\n\n{e}", "Backup Failed", MessageBoxButtons.OK, MessageBoxIcon.Error
                                        );
                                    success = false;
                                }

                            }
                            else
                                success = false;

                        }

                    }

                    return success;

                // SQL Server database 
                case DBProviderType.SqlServer:

                    bool sqlSuccess = true;

                    // Executing the 'BACKUP DATABASE' statement from master
                    using (Sql sql = new Sql(ProviderType, ServerName, "master", true))
                    {

                        if (sql.ConnectionOpen)
                        {

                            // Full path for the backup file
                            string bakFile = Path.Combine(DestinationPath, string.Format("{0}_{1:MMddyyyy}.bak", DatabaseName, DateTime.Today));

                            // Backup database
                            string query = string.Format("BACKUP DATABASE [{0}] TO DISK='{1}' WITH INIT", DatabaseName.Replace("]", "]]"), bakFile.Replace("'", "''"));
                            if (sql.Execute(query))
                            {
                                if (ShowErrors)
                                    MessageBox.Show($"Finished backing up database '{DatabaseName}'.", "Backup Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            else
                            {
                                sqlSuccess = false;
                                if (ShowErrors)
                                    MessageBox.Show($"Backup attempt failed for database '{DatabaseName}'.", "Backup Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }

                        }
                        else
                        {
                            sqlSuccess = false;
                            if (ShowErrors)
                                MessageBox.Show($"Unable to connect to the 'master' database on server '{ServerName}'.", "Backup Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                    }

                    return sqlSuccess;

                // MySql database
                case DBProviderType.MySql:
                    // MySql backups are not produced, and false is returned.
                    return false;

				// SQLite database
				case DBProviderType.SQLite:

					bool sqlitesuccess = true;

					using (var sql = new Sql(ProviderType, ServerName, DatabaseName, true))
					{

						if (sql.ConnectionOpen)
						{

							// Get the full path of the .s3db database file for the connection
							var dbFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), sql.DbPath);
							var sqliteBuilder = new SQLiteConnectionStringBuilder();
							sqliteBuilder.DataSource = dbFile;
							sqliteBuilder.Version = 3;

							// Now get the path for the destination file
							var sqlFile = Path.Combine(DestinationPath, string.Format("{0}_{1:MMddyyyy}.sql", DatabaseName, DateTime.Today));

							var backupBuilder = new SQLiteConnectionStringBuilder();
							backupBuilder.DataSource = sqlFile;
							backupBuilder.Version = 3;

							// Now open a connection to the db file and use its Backup method to create a full backup
							using (var sqliteConn = new SQLiteConnection(sqliteBuilder.ConnectionString))
							{

								using (var backupConn = new SQLiteConnection(backupBuilder.ConnectionString))
								{

									try
									{
										sqliteConn.Open();
									}
									catch (Exception e)
									{
										sqlitesuccess = false;
										if (ShowErrors)
											MessageBox.Show("Error establishing connection to source database:\n\n" + e,
												"Backup Failed", MessageBoxButtons.OK, MessageBoxIcon.Error
											);
									}
									try
									{
										backupConn.Open();
									}
									catch (Exception e)
									{
										sqlitesuccess = false;
										if (ShowErrors)
											MessageBox.Show("Error establishing connection to (creating) destination database:\n\n" + e,
												"Backup Failed", MessageBoxButtons.OK, MessageBoxIcon.Error
											);
									}

									// Both connections must be open, because a failed Open only
									// sets the flag and does not stop execution.
									sqlitesuccess = sqlitesuccess && sqliteConn.State == ConnectionState.Open && backupConn.State == ConnectionState.Open;

									if (sqlitesuccess)
									{
										try
										{
											// Passing -1 pages copies everything in one step, with
											// no progress callback and no retry delay.
											sqliteConn.BackupDatabase(backupConn, "main", "main", -1, null, -1);
										}
										catch (Exception e)
										{
											sqlitesuccess = false;
											if (ShowErrors)
												MessageBox.Show("An error occurred during the SQLite backup process:\n\n" + e,
													"Backup Failed", MessageBoxButtons.OK, MessageBoxIcon.Error
												);
										}
									}

								}

							}

						}
						else
							sqlitesuccess = false;

					}

					return sqlitesuccess;

				// If this unsupported provider is being used then just return true...
                default:
                    // Unknown providers report success without doing anything.
                    return true;

            }

        }


        public static bool BackupDatabaseXML(string ServerName, string DatabaseName, string DestinationPath, bool ShowErrors = true)
        {
            return BackupDatabaseXML(StaticMembers.providerType, ServerName, DatabaseName, DestinationPath, ShowErrors);
        }

        public static bool BackupDatabaseXML(DBProviderType ProviderType, string ServerName, string DatabaseName, string DestinationPath, bool ShowErrors = true)
        {
            // Failing any precondition skips the backup entirely, and the method returns false.
            // DatabaseExists only handles Pervasive and SQL Server, so MySql and SQLite never pass
            // this check.
            if (!string.IsNullOrWhiteSpace(ServerName) && 
				!string.IsNullOrWhiteSpace(DatabaseName) && 
				DatabaseExists(ProviderType, ServerName, DatabaseName) && 
				Directory.Exists(DestinationPath))
            {

                // Open Sql connection to database for reading of backup data
                using (var sql = new Sql(ProviderType, ServerName, DatabaseName, ShowErrors))
                {

                    if (sql.ConnectionOpen)
                    {

                        // Create DataSet to hold ALL tables in it for writing to backup file.  Start by
                        // using default 'DataSet' name.  Will set Backup xml element value later to DataSetName
                        var ds = new DataSet("Backup");

                        // Create a unique directory for checking for table backup files to make sure
                        // we're only going to get Xml spawned from this program.  A little added security.
                        string backupDir = "";
                        // The random name's extension is stripped to make a folder name, and the
                        // loop retries until that folder does not already exist.
                        do
                        {
                            backupDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                            // IndexOf searches for the extension text, so an identical substring
                            // earlier in the path would cut the name short.
                            backupDir = backupDir.Remove(backupDir.IndexOf(Path.GetExtension(backupDir)));
                        }
                        while (Directory.Exists(backupDir));
                        Directory.CreateDirectory(backupDir);

                        // Get list of all table names in the database
                        var tables = new List<string>();
                        switch (ProviderType)
                        {

                            case DBProviderType.Pervasive:

                                // Get list of all files (tables) in the database Data Schema
                                const string pervasiveTableQuery = @"SELECT Xf$Name FROM X$File WHERE LOWER(RIGHT(RTRIM(Xf$Loc), 4)) = '.btr' OR LOWER(RIGHT(RTRIM(Xf$Loc), 4)) = '.mkd' ORDER BY Xf$Name";
                                // Only tables stored in .btr or .mkd files are listed. Names are
                                // trimmed because X$File pads them to a fixed width.
                                foreach (DataRow row in sql.ReadDataTable(pervasiveTableQuery).Rows)
                                    tables.Add(((string)row["Xf$Name"]).Trim());

                                break;
                            case DBProviderType.SqlServer:
                            case DBProviderType.MySql:

                                // Get Base (real) tables
                                const string sqlTableQuery = @"SELECT table_name FROM information_schema.tables ORDER BY table_name";
                                foreach (DataRow row in sql.ReadDataTable(sqlTableQuery).Rows)
                                    tables.Add((string)row["table_name"]);

                                break;
                            case DBProviderType.SQLite:

                                const string sqLiteTableQuery = @"SELECT name FROM sqlite_master WHERE type = 'table'";
                                foreach (DataRow row in sql.ReadDataTable(sqLiteTableQuery).Rows)
                                    tables.Add((string)row["name"]);

                                break;

                        }

                        // Now create a table info for the backup file
                        if (tables.Count > 0)
                        {

                            // Use SQL statements that return empty recordset to get table schemas
                            // and apply to disconnected tables from which Xml will be build
                            // for backup files.

                            // First build the BackupInfo table that will hold information about version, date, etc
                            var backupInfoTable = new DataTable("BackupInfo");
                            backupInfoTable.Columns.Add(new DataColumn("DbName") { DataType = typeof(string), MaxLength = 60 });
                            backupInfoTable.Columns.Add(new DataColumn("DbVersion") { DataType = typeof(double) });
                            backupInfoTable.Columns.Add(new DataColumn("BackupDate") { DataType = typeof(DateTime) });
                            backupInfoTable.Columns.Add(new DataColumn("FromServer") { DataType = typeof(string) });
                            backupInfoTable.Columns.Add(new DataColumn("ByUser") { DataType = typeof(string) });
                            backupInfoTable.Columns.Add(new DataColumn("Workstation") { DataType = typeof(string) });
                            ds.Tables.Add(backupInfoTable);
                            foreach (string tableName in tables)
                            {

                                // Skip empty table names
                                if (!string.IsNullOrEmpty(tableName))
                                {

                                    // Skip tables that begin with 'tmp'
                                    if (!tableName.StartsWith("tmp", StringComparison.OrdinalIgnoreCase))
                                    {

                                        // Make sure the table exists
                                        if (sql.TableExists(tableName, true))
                                        {

                                            // Create the select statement and execute using DataAdapter to get schema and records
                                            string selectQuery = string.Format("SELECT * FROM \"{0}\"", tableName);
                                            // Only the schema is loaded here. Rows are streamed
                                            // later through a reader so the DataSet stays small.
                                            DataTable dataTable = sql.ReadDataTable(selectQuery, true);
                                            dataTable.TableName = tableName;

                                            // Change all datetime fields to use Unspecified mode which will only include date and time in Xml backup file
                                            foreach (DataColumn column in dataTable.Columns)
                                                if (column.DataType == typeof(DateTime))
                                                    column.DateTimeMode = DataSetDateTime.Unspecified;

                                            // Finally add it to our DataSet
                                            ds.Tables.Add(dataTable);

                                        }

                                    }

                                }

                            }

                            // Use an xml writer to write the backup file - this way we don't add the namespace which
                            // keeps the backup compatible with SQL server xml loading from the backup.
                            if (ds.Tables.Count > 0)
                            {

                                try
                                {

                                    // Create a completely different temporary Xml file so we can ZIP it with a date
                                    var backupFile = $@"{backupDir}\HistorianBackup.xml";

                                    // Use custom settings - we want the xml declaration even though we don't have encoding on there
                                    var xmlSettings = new XmlWriterSettings { OmitXmlDeclaration = false, Indent = true };

                                    // First create the XmlWriter
                                    using (var textWriter = new StreamWriter(backupFile, false))
                                    using (XmlWriter writer = XmlWriter.Create(textWriter, xmlSettings))
                                    {

                                        // First write out the root node
                                        writer.WriteStartElement("Backup");

                                        // Write out the DataSet schema
                                        ds.WriteXmlSchema(writer);

                                        // Then write out the BackupInfo element/Row Values
                                        writer.WriteStartElement("BackupInfo");
                                        writer.WriteElementString("DbName", DatabaseName);
                                        // DbVersion opens a second connection. On failure it
                                        // yields null, and the element is written empty.
                                        writer.WriteElementString("DbVersion", GetOptionString(ProviderType, ServerName, DatabaseName, "DbVersion"));
                                        // BackupDate uses the local culture's format, unlike the
                                        // invariant form used elsewhere.
                                        writer.WriteElementString("BackupDate", DateTime.Now.ToString());
                                        writer.WriteElementString("FromServer", ServerName);
                                        writer.WriteElementString("ByUser", frmMain.WindowsUser);
                                        writer.WriteElementString("Workstation", Environment.MachineName);
                                        writer.WriteEndElement();

                                        // Now for each table
                                        foreach (DataTable table in ds.Tables)
                                        {

                                            // Skip BackupInfo table
                                            if (!string.IsNullOrEmpty(table.TableName) && !table.TableName.Equals("BackupInfo"))
                                            {

                                                using (DbDataReader rdr = sql.ExecuteReader($"SELECT * FROM \"{table.TableName}\""))
                                                {

                                                    if (rdr.HasRows)
                                                    {

                                                        while (rdr.Read())
                                                        {

                                                            writer.WriteStartElement(table.TableName);

                                                            // Would be nice to build this line in the table creation loop but
                                                            // would have to make a second loop to run a query to create a schema 
                                                            // of the table in the case it gets zero results
                                                            foreach (DataColumn col in table.Columns)
                                                            {

                                                                // If the value is byte array then encode it for Xml
                                                                if (col.DataType == typeof(byte[]))
                                                                {
                                                                    // A null binary value is DBNull, and is written
                                                                    // empty like other null values.
                                                                    writer.WriteElementString(col.ColumnName, Convert.ToBase64String(rdr[col.ColumnName] as byte[] ?? new byte[0]));
                                                                }
                                                                else
                                                                {
                                                                    // Default to output the string representation of the value
                                                                    writer.WriteElementString(col.ColumnName, rdr[col.ColumnName].ToString());
                                                                }

                                                            }

                                                            writer.WriteEndElement();

                                                        }

                                                    }

                                                }

                                            }

                                        }

                                        writer.WriteEndElement();

                                    }

                                }
                                catch (Exception e)
                                {
                                    // Make sure to clean up temp dir
                                    if (Directory.Exists(backupDir))
                                        Directory.Delete(backupDir, true);
                                    // Display error to user
                                    if (ShowErrors)
                                        MessageBox.Show("Error occurred while constructing XML backup:\n\n" + e, "Backup Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    return false;
                                }

                                try
                                {

                                    // Create new zip file and add the file to it
                                    using (var zip = new ZipFile())
                                    {

                                        // The Xml backup file might have filename with chars that are extended in UTF-8 encoding.
                                        zip.AlternateEncoding = Encoding.UTF8;
                                        zip.AlternateEncodingUsage = ZipOption.Always;
                                        // AddDirectory places the temporary folder's contents at
                                        // the zip root, so only HistorianBackup.xml ends up in the
                                        // archive.
                                        zip.AddDirectory(backupDir);
                                        zip.Comment = "ZendeLia Historian Interface Database Backup";
                                        // The archive name is the database name plus yyyyMMdd, so
                                        // a later backup on the same day replaces the earlier one.
                                        zip.Save(Path.Combine(DestinationPath, $"{DatabaseName}_{DateTime.Today.ToString("yyyyMMdd")}.zip"));

                                    }

                                }
                                catch (Exception e)
                                {
                                    if (ShowErrors)
                                    {
                                        MessageBox.Show("Error creating ZIP file from backup:\n\n" + e, "Backup Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                    return false;
                                }
                                finally
                                {
                                    // Make sure to clean up temp dir
                                    if (Directory.Exists(backupDir))
                                        Directory.Delete(backupDir, true);
                                }

                                if (ShowErrors)
                                    MessageBox.Show($"Finished backing up database '{DatabaseName}'.", "Backup Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                return true;

                            }

                        }

                    }
                    else
                    {
                        if (ShowErrors)
                            MessageBox.Show("Unable to connect to database to perform backup.", "Backup Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                }

            }

            return false;

        }

        /// <summary>
        /// Creates a database with the given name.
        /// </summary>
        /// <param name="ProviderType">Database provider type</param>
        /// <param name="ServerName">Name or IP address of database server</param>
        /// <param name="DatabaseName">Name of the database to create</param>
        /// <param name="DatabasePath">Absolute path to the location for the database tables.  Required by PSQL, not by SQL Server, etc.</param>
        public static bool CreateDatabase(DBProviderType ProviderType, string ServerName, string DatabaseName, string DatabasePath, bool ShowErrors = true)
		{

            try
            {

                // A database needs a connection to an existing database so connect to master and create new
                switch (ProviderType)
                {

                    // Pervasive needs the directory path for the database files.
                    case DBProviderType.Pervasive:
                        // Pervasive registers a database name that points at an existing data
                        // folder, so the folder path is required.
                        if (string.IsNullOrEmpty(DatabasePath)) throw new ArgumentException("Database path must be provided for Pervasive database creation.");
                        if (!new Pervasive().CreateDbName(ServerName, DatabaseName, DatabasePath))
                        {
                            if (ShowErrors)
                                MessageBox.Show("Error creating database:  PervasiveDti create failed.", 
                                    "Database Create Failed", MessageBoxButtons.OK, MessageBoxIcon.Error
                                );
                            return false;
                        }
                        return true;

                    // SqlServer will create a DB w/o a directory path
                    case DBProviderType.SqlServer:
                        using (Sql sql = new Sql(ProviderType, ServerName, "master", true))
                        {

                            if (sql != null && sql.ConnectionOpen)
                            {

                                // Escape single '' quotes
                                string dbName = StringEx.SqlSafe(DatabaseName)?.Replace("]", "]]");

                                // A failed CREATE returns false. The result of ALTER is not
                                // checked, as the database exists by then.
                                if (!sql.Execute($"CREATE DATABASE [{dbName}];"))
                                    return false;
                                sql.Execute($"ALTER DATABASE [{dbName}] SET AUTO_CLOSE OFF;");
                                return true;

                            }

                        }
                    
                        // A failed connection breaks out of the switch to the final return of
                        // false. The same happens for unsupported providers.
                        break;
                    case DBProviderType.MySql:
                        using (Sql sql = new Sql(ProviderType, ServerName, "information_schema", true))
                        {

                            if (sql != null && sql.ConnectionOpen)
                            {

                                // Escape single '' quotes
                                string dbName = StringEx.SqlSafe(DatabaseName)?.Replace("`", "``");

                                // Create the database if it doesn't exist already
                                return sql.Execute($"CREATE DATABASE IF NOT EXISTS `{dbName}`;");

                            }

                        }
                        break;

                }

            }
            catch (Exception e)
            {
                if (ShowErrors)
                    MessageBox.Show(string.Format("Error creating database:\n{0}", e), e.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;

		}

		/// <summary>
		/// Determines if a database by the provided name exists or not.
		/// </summary>
		/// <param name="ServerName">The name of the database server instance.</param>
		/// <param name="DatabaseName">The name of the database.</param>
		/// <returns>True if the database exists, false otherwise.</returns>
		public static bool DatabaseExists(string ServerName, string DatabaseName, bool ShowErrors = true)
		{
			return DatabaseExists(StaticMembers.providerType, ServerName, DatabaseName, ShowErrors);
		}

		/// <summary>
		/// Determines if a database by the provided name exists or not.
		/// </summary>
		/// <param name="ProviderType">One of the SupportedDbProviders determining which provider to use for determining DB existence.</param>
		/// <param name="ServerName">The name of the database server instance.</param>
		/// <param name="DatabaseName">The name of the database.</param>
		/// <returns>True if the database exists, false otherwise.</returns>
		public static bool DatabaseExists(DBProviderType ProviderType, string ServerName, string DatabaseName, bool ShowErrors = true)
		{

            bool exists = false;

            try
            {

                switch (ProviderType)
                {

                    // If DB is in Databases, DB exists
                    case DBProviderType.Pervasive:
                        // The comparison uses the list's own Contains, whose case rules belong to
                        // that list.
                        exists = new Pervasive().GetDbNames(ServerName).Contains(DatabaseName);
                        break;
                    // MySql and SQLite are not handled and always report false.
                    case DBProviderType.SqlServer:
                        using (Sql sql = new Sql(ProviderType, ServerName, "master", true))
                        {
                            if (sql.ConnectionOpen)
                                exists = sql.ReadInt("SELECT COUNT(*) FROM sys.databases WHERE [name] = @dbName", new SqlParams("@dbName", DatabaseName, DbType.String)) > 0;
                        }
                        break;

                }

            }
            catch (Exception e)
            {
                if (ShowErrors)
                    MessageBox.Show("Error occurred while searching for database name:\n" + e, "Error checking ", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return exists;

		}

        /// <summary>
        /// A caller-supplied connection is reused and left open. Only a connection created here is
        /// disposed.
        /// </summary>
        public static bool DBHasHistorianLicense(DBProviderType ProviderType, string Server, string Database, HistorianTypeEnum HistorianType, Sql sql = null)
		{

			if (string.IsNullOrWhiteSpace(Server))
				throw new ArgumentException("Parameter 'Server' cannot be null or an empty string.", "Server");
			if (string.IsNullOrWhiteSpace(Database))
				throw new ArgumentException("Parameter 'Database' cannot be null or an empty string.", "Database");
			if (HistorianType == HistorianTypeEnum.None)
				throw new ArgumentException("Parameter 'HistorianType' cannot be HistorianType.None.", "HistorianType");

			Sql connection = sql;
			if (connection == null)
				connection = new Sql(ProviderType, Server, Database);

			var can = false;

			var licenseNum = connection.ReadString("SELECT Value FROM \"Options\" WHERE OptionName = 'LicenseNum'");
			if (!string.IsNullOrWhiteSpace(licenseNum))
			{

				// LicenseNum is expected as "<number>_<apptype>", and the license database is
				// named apptype followed by number. Without an underscore, IndexOf returns -1, so
				// appType becomes the whole string and Substring(0, -1) throws.
				var appType = licenseNum.Substring(licenseNum.IndexOf('_') + 1);
				licenseNum = licenseNum.Substring(0, licenseNum.IndexOf('_'));

				var licenseDb = appType + licenseNum;
				if (DatabaseExists(ProviderType, Server, licenseDb))
				{
					using (Sql licenseSql = new Sql(ProviderType, Server, licenseDb, true))
					{

						var lDt = licenseSql.ReadDataTable("SELECT KeyCode FROM License");
						if (lDt.Rows.Count > 0)
						{
							var keyCode = lDt.Rows[0]["KeyCode"] as string;
							if (!string.IsNullOrWhiteSpace(keyCode))
							{

								var key = Keycode.KeyCodeValidate(keyCode, LicenseType.Unknown, 0);
								// All three conditions must hold: the package type matches the app
								// type, the release number is at least 20, and the requested
								// historian is enabled in the key.
								can = (key.PackageType == Keycode.AppStringToPkgType(appType)) && 
									  (key.ReleaseNum >= 20) && 
									  ((HistorianType == HistorianTypeEnum.OSIPI && key.OSIPI) || 
									   (HistorianType == HistorianTypeEnum.Wonderware && key.Wonderware) || 
									   (HistorianType == HistorianTypeEnum.GEProficy && key.GEProficy));
							}
						}
					}
				}

			}

			if (sql == null)
				connection.Dispose();

			return can;

		}

		public static List<string> GetDatabaseNamesList(DBProviderType ProviderType, string ServerName)
		{

			List<string> licensedDbs = new List<string>();
			List<string> dbList = new List<string>();

			if (ProviderType == DBProviderType.Pervasive)
			{
				dbList = new Pervasive().GetDbNames(ServerName).ToList();
			}
			else
			{

				string query = "";
				string systemDbName = "";
				string fieldName = "";

				switch (ProviderType)
				{
				case DBProviderType.SqlServer:
					systemDbName = "master";
					fieldName = "name";
					// System databases and databases whose state is not 0 (ONLINE) are excluded.
					query = @"SELECT [name] FROM sys.databases WHERE [name] NOT IN ('master', 'tempdb', 'model', 'msdb') AND [state] = 0";
					break;
				case DBProviderType.MySql:
					systemDbName = "information_schema";
					fieldName = "Database";
					query = "show databases;";
					break;
				}

				// Query server for list of possible database string names
				if (!string.IsNullOrEmpty(query))
				{
					try
					{
						using (Sql sql = new Sql(ProviderType, ServerName, systemDbName))
						{

							if (sql != null && sql.ConnectionOpen)
							{
								using (DbDataReader reader = sql.ExecuteReader(query))
								{
									if (reader.HasRows)
									{
										while (reader.Read())
										{
											var dbName = reader[fieldName].ToString();
											if (!string.IsNullOrEmpty(dbName))
												dbList.Add(dbName);
										}
									}
								}
							}

						}
					}
					catch (Exception)
					{
					}
				}

			}

			// Cycle through possible list and check each DB for existence of Options table.  If 
			// it's there then it's a valid DB for connection.
			// Have to trap these errors because updating / upgrading databases may be pre-Options table version
			// and won't provide versioning in their friendly string
			if (dbList.Count > 0)
			{
				try
				{
					foreach (var dbName in dbList)
					{

						// Skip license databases (a three letter app type followed by six digits).
						if (dbName.Length == 9)
						{
							if (!dbName.Substring(0, 3).ContainsAny("0123456789".ToCharArray()) && dbName.Substring(3).ContainsOnlyDigits())
							{
								continue;
							}
						}

						using (Sql sql = new Sql(ProviderType, ServerName, dbName, false))
						{

							if (sql != null && sql.ConnectionOpen)
							{
								// Only databases holding both Facility and an Options file that
								// exists on disk are listed. Names are returned in upper case.
								if (sql.TableExists("Facility") && sql.TableExists("Options", true))
								{
									licensedDbs.Add(dbName.ToUpper());
								}
							}

						}
					}
				}
				catch (Exception)
				{
				}

			}

			return licensedDbs;

		}

		/// <summary>
		/// Determines whether the provided table exists in this database. For pervasive
		/// this doesn't necessarily mean the table exists, but that the table file exists.
		/// </summary>
		/// <param name="tableName">The database table name to check for existence</param>
		/// <returns>True if the table exists, false otherwise.</returns>
		public bool TableExists(string tableName)
		{
			return TableExists(_providerType, tableName, false);
		}

		public bool TableExists(string tableName, bool fileMustExist)
		{
			return TableExists(_providerType, tableName, fileMustExist);
		}

		public bool TableExists(DBProviderType providerType, string tableName, bool fileMustExist)
		{

			if (_connection != null && _connection.State == ConnectionState.Open)
			{

				try
				{

					SqlParams sp = new SqlParams("@tableName", tableName, DbType.String);

					switch (providerType)
					{

						case DBProviderType.Pervasive:
							var fileID = ReadObject("SELECT 1 FROM X$File WHERE Xf$Name = @tableName", sp);
							if (!fileMustExist) return fileID != null;
							var fileName = ReadString("SELECT Xf$Loc FROM X$File WHERE Xf$Name = @tableName", sp);
							// For Pervasive, the file name from X$File is resolved against the
							// database folder, so a relative Xf$Loc is assumed.
							return (fileName != "") ? fileID != null && File.Exists(Path.Combine(DbPath, fileName)) : false;
						case DBProviderType.SqlServer:
							string query = "SELECT TOP 1 [name] FROM sys.tables WHERE [name] = @tableName";
							return ReadObject(query, sp) != null;
						case DBProviderType.MySql:
							string mySqlQuery = "SELECT COUNT(*) FROM information_schema.tables WHERE table_name = @tableName";
							return ReadInt(mySqlQuery, sp) > 0;
						case DBProviderType.SQLite:
							string sqliteQuery = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = @tableName";
							return ReadInt(sqliteQuery, sp) > 0;

					}

				}
				catch (Exception exc)
				{

					_lastError = exc;

					if (_showErrors)
						MessageBox.Show("Error checking existence of table '" + tableName + "'.", "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

				}

			}

			return false;

		}

		public bool FieldExists(string tableName, string fieldName)
		{
			return FieldExists(_providerType, tableName, fieldName);
		}

		public bool FieldExists(DBProviderType providerType, string tableName, string fieldName)
		{

			if (_connection != null && _connection.State == ConnectionState.Open)
			{

				try
				{

					switch (providerType)
					{
						case DBProviderType.Pervasive:
							int fileID = ReadInt("SELECT Xf$Id FROM X$File WHERE Xf$Name = @tableName", new SqlParams("@tableName", tableName, DbType.String));
							SqlParams sp2 = new SqlParams(new ZendeLiaSqlParam("@fileID", fileID, DbType.Int32),
														  new ZendeLiaSqlParam("@fileName", fieldName, DbType.String));
							var fieldID = ReadObject("SELECT 1 FROM X$Field WHERE Xe$File = @fileID AND Xe$Name = @fileName", sp2);
							// A missing table gives int.MinValue from ReadInt, which forces false
							// even though the field query still runs.
							return (fileID != int.MinValue) ? fieldID != null : false;
						case DBProviderType.MySql:
							const string mySqlQuery = @"SELECT COUNT(*) FROM information_schema.columns WHERE table_name = @tableName AND column_name = @colName";
							var sp = new SqlParams(new ZendeLiaSqlParam("@tableName", tableName, DbType.String), new ZendeLiaSqlParam("@colName", fieldName, DbType.String));
							return ReadInt(mySqlQuery, sp) > 0;
						case DBProviderType.SqlServer:
							const string sqlQuery = @"SELECT COL_LENGTH(@tableName, @colName)";
							var parm = new SqlParams(new ZendeLiaSqlParam("@tableName", tableName, DbType.String), new ZendeLiaSqlParam("@colName", fieldName, DbType.String));
							var val = ReadObject(sqlQuery, parm);
							return val != null && !(val is DBNull);
						case DBProviderType.SQLite:
							_command.CommandText = "PRAGMA table_info('" + tableName?.Replace("'", "''") + "');";
							using (var rdr = _command.ExecuteReader())
							{

								if (rdr.HasRows)
								{
									var dt = new DataTable("Columns");
									dt.Load(rdr);
									// Quotes are doubled here too, so the DataTable filter
									// expression stays well formed.
									DataRow[] rows = dt.Select(string.Format("name = '{0}'", fieldName?.Replace("'", "''")));
									return rows.Length > 0;
								}

							}
							break;
					}

				}
				catch (Exception exc)
				{

					_lastError = exc;

					if (_showErrors)
						MessageBox.Show("Error checking existence of field '" + fieldName + "'.", "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

				}

			}

			return false;

		}

		/// <summary>
		/// Each check probes the server without needing a target database, and any exception yields
		/// false.
		/// </summary>
		public static bool TestConnection(DBProviderType ProviderType, string ServerName)
		{

			try
			{

				switch (ProviderType)
				{

				case DBProviderType.Pervasive:
					return new Pervasive().CanConnect(ServerName);

				case DBProviderType.SqlServer:

					var sqlBuilder = new System.Data.SqlClient.SqlConnectionStringBuilder();
					sqlBuilder.DataSource = ServerName;
					sqlBuilder.InitialCatalog = "master";
					sqlBuilder.Add("Integrated Security", true);
					sqlBuilder.Add("User Instance", false);
					sqlBuilder.Add("Workstation ID", Environment.MachineName);

					using (SqlConnection conn = new SqlConnection(sqlBuilder.ConnectionString))
					{
						bool connected = false;
						Stopwatch sw = new Stopwatch();
						// Open runs on a background thread so the wait can be capped at about five
						// seconds. An Open that is still pending is left running, and a late
						// success is not reported.
						var thread = new Thread(() =>
						{
							try
							{
								sw.Start();
								conn.Open();
								connected = true;
							}
							catch (Exception)
							{}
						});
						thread.IsBackground = true;
						thread.Start();
						// The stopwatch starts inside the worker thread. Until that thread runs,
						// ElapsedMilliseconds stays at zero and the loop keeps waiting.
						while (sw.ElapsedMilliseconds < 5000)
							if (thread.Join(1)) break;
						// Pools are cleared so this probe connection is not kept for later real
						// connections.
						SqlConnection.ClearAllPools();
						return connected;
					}

				case DBProviderType.MySql:
					MySqlConnectionStringBuilder settings = new MySqlConnectionStringBuilder();
					// Empty credentials are used, so the probe can succeed only if the server
					// accepts them.
					settings.UserID = "";
					settings.Password = "";
					settings.Server = ServerName;
					settings.Database = "information_schema";
					settings.ConnectionTimeout = 10;
					settings.SslMode = MySqlSslMode.Preferred;
					using (MySqlConnection conn = new MySqlConnection(settings.ConnectionString))
					{
						bool connected = false;
						Stopwatch sw = new Stopwatch();
						var thread = new Thread(() =>
						{
							try
							{
								sw.Start();
								conn.Open();
								connected = true;
							}
							catch (Exception)
							{
							}
						});
						thread.IsBackground = true;
						thread.Start();
						while (sw.ElapsedMilliseconds < 5000)
							if (thread.Join(1)) break;
						MySqlConnection.ClearAllPools();
						return connected;
					}

				case DBProviderType.SQLite:
					// Create a temp db and see if it can be opened
					bool sqliteConnect = false;
					// GetTempFileName creates an empty .tmp file. That file remains after the
					// extension change, and only the .db3 copy is deleted.
					var filePath = Path.ChangeExtension(Path.GetTempFileName(), "db3");
					SQLiteConnection.CreateFile(filePath);
					if (File.Exists(filePath))
					{

						var sqliteBuilder = new SQLiteConnectionStringBuilder();
						sqliteBuilder.DataSource = filePath;
						sqliteBuilder.Version = 3;

						using (var conn = new SQLiteConnection(sqliteBuilder.ConnectionString))
						{
							try
							{
								conn.Open();
								sqliteConnect = conn.State == ConnectionState.Open;
							}
							catch { }
						}

						// Pools must be cleared first, or the pooled handle would keep the file
						// locked and File.Delete would fail.
						SQLiteConnection.ClearAllPools();
						File.Delete(filePath);

					}
					return sqliteConnect;

				}

			}
			catch (Exception)
			{
			}

			return false;

		}

		public void BeginTransaction(IsolationLevel IsoLevel = IsolationLevel.Serializable)
		{
			if (_currentTransaction != null) throw new InvalidOperationException("Transaction cannot be started on this connection while one already exists.");
			// If the connection is closed, no transaction starts and no exception is raised. Later
			// commit and rollback calls will then throw.
			if (_connection.State == ConnectionState.Open)
			{
				_currentTransaction = _connection.BeginTransaction(IsoLevel);
				_command.Transaction = _currentTransaction;
			}
		}

		public void RollbackTransaction()
		{
			if (_currentTransaction == null) throw new InvalidOperationException("Cannot rollback transaction until one has been started.");
			if (_connection.State == ConnectionState.Open)
			{
				_currentTransaction.Rollback();
				_currentTransaction.Dispose();
				_currentTransaction = null;
				_command.Transaction = null;
			}
		}

		public void CommitTransaction()
		{
			if (_currentTransaction == null) throw new InvalidOperationException("Cannot commit transaction until one has been started.");
			if (_connection.State == ConnectionState.Open)
			{
				// Commit does not reset _command.Transaction, unlike rollback.
				_currentTransaction.Commit();
				_currentTransaction.Dispose();
				_currentTransaction = null;
			}
		}

		public bool Execute(string queryString)
		{
			return Execute(queryString, null);
		}

		public bool Execute(string queryString, SqlParams sqlParams)
		{

			_lastError = null;

			// _lastError is reset at the start, so after a call it describes only that call.
			bool success = ConnectionOpen;
			if (success)
			{

				try
				{
					_command.Parameters.Clear();
					ProcessParameters(ref queryString, sqlParams);
					_command.CommandText = queryString;
					_command.ExecuteNonQuery();
				}
				catch (Exception e)
				{
					_lastError = e;
					success = false;
					if (_showErrors)
					{
						// The message wording is picked by a keyword search anywhere in the query
						// text, so an UPDATE containing a SELECT still reads as "write".
						string msg = "Cannot execute database: {0}";
						if (queryString.IndexOf("UPDATE ", StringComparison.OrdinalIgnoreCase) >= 0 ||
						    queryString.IndexOf("DELETE ", StringComparison.OrdinalIgnoreCase) >= 0)
						{
							msg = "Cannot write database: {0}";
						}
						else if (queryString.IndexOf("SELECT ", StringComparison.OrdinalIgnoreCase) >= 0)
						{
							msg = "Cannot read database: {0}";
						}
						System.Windows.Forms.MessageBox.Show(String.Format(msg, e.Message + "\n\n" + queryString));
					}
				}

			}

			return success;

		}

		public bool ExecuteMultiple(string queryString)
		{
			return ExecuteMultiple(queryString, null);
		}

		public bool ExecuteMultiple(string queryString, SqlParams sqlParams)
		{

			// Split the queryString and execute multiple times.
			bool success = false;
			// A doubled ";;" is shielded with a NUL character before splitting, so it survives as
			// a literal. It is put back as ";;", and ProcessParameters later collapses it to ";".
			foreach (var query in queryString.Replace(";;", "\0").Split(';'))
			{
				var q = query.Trim().Replace("\0", ";;");
				if (q.Length > 0)
				{
					// Execution stops at the first failing statement. An input made only of blank
					// statements returns false.
					if (!(success = Execute(q, sqlParams)))
						break;
				}
			}

			return success;

		}

		public DbDataReader ExecuteReader(string queryString)
		{
			return ExecuteReader(queryString, null, CommandBehavior.Default);
		}

		public DbDataReader ExecuteReader(string queryString, CommandBehavior cmdBehavior = CommandBehavior.Default)
		{
			return ExecuteReader(queryString, null, cmdBehavior);
		}

		public DbDataReader ExecuteReader(string queryString, SqlParams sqlParams, CommandBehavior cmdBehavior = CommandBehavior.Default)
		{

			try
			{

				_command.Parameters.Clear();

				// Parameters are cleared before the open-state check, so a closed connection still
				// loses the previous parameters. In that case null is returned with no message.
				if (_connection.State == ConnectionState.Open)
				{
					ProcessParameters(ref queryString, sqlParams);
					_command.CommandText = queryString;
					return _command.ExecuteReader(cmdBehavior);
				}
			}
			catch (Exception sqlexc)
			{
				if (_showErrors)
					MessageBox.Show(sqlexc.Message + "\n\n" + queryString, "Error occurred while executing data reader.", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			return null;

		}

		public object ExecuteScalar(string queryString)
		{
			return ExecuteScalar(queryString, null);
		}

		public object ExecuteScalar(string queryString, SqlParams sqlParams)
		{

			object retValue = null;

			try
			{

				_command.Parameters.Clear();

				if (_connection.State == ConnectionState.Open)
				{
					ProcessParameters(ref queryString, sqlParams);
					_command.CommandText = queryString;
					retValue = _command.ExecuteScalar();
				}
			}
			catch (Exception sqlexc)
			{

				retValue = null;
				if (_showErrors)
					MessageBox.Show(sqlexc.Message + "\n\n" + _command.CommandText, "Error executing SQL statement", MessageBoxButtons.OK, MessageBoxIcon.Error);

			}

			return retValue;

		}

		public DataTable ReadDataTable(string queryString)
		{
			return ReadDataTable(queryString, null, false);
		}

		public DataTable ReadDataTable(string queryString, bool schemaOnly)
		{
			return ReadDataTable(queryString, null, schemaOnly);
		}

		public DataTable ReadDataTable(string queryString, SqlParams sqlParams)
		{
			return ReadDataTable(queryString, sqlParams, false);
		}

		public DataTable ReadDataTable(string queryString, SqlParams sqlParams, bool schemaOnly)
		{

			_lastError = null;

			DataTable dt = new DataTable();

			if (ConnectionOpen && !String.IsNullOrWhiteSpace(queryString))
			{

				DbDataReader reader = null;

				try
				{

					_command.Parameters.Clear();

					ProcessParameters(ref queryString, sqlParams);
					_command.CommandText = queryString;
					// The first schema-only read loads the column definitions before any rows
					// arrive. This lets the string length cap be widened before the second read
					// fills the table.
					reader = _command.ExecuteReader(CommandBehavior.SchemaOnly);
					dt.Load(reader);

					// for SQL server some string fields have values that exceed our 65500 max limit and result in invalid db problems
					foreach (DataColumn col in dt.Columns)
						if (col.DataType == typeof(string) && col.MaxLength == 65500)
							col.MaxLength = int.MaxValue;

					// When schemaOnly is true this second load adds no rows, and the table keeps
					// only its columns.
					reader = _command.ExecuteReader(schemaOnly ? CommandBehavior.SchemaOnly : CommandBehavior.Default);
					dt.Load(reader);
					// The first reader is overwritten without being closed here. Only the last
					// reader is released in the finally block.
					reader.Close();

				}
				catch (Exception e)
				{
					_lastError = e;
					if (_showErrors)
						MessageBox.Show("Error occurred while reading DataTable:\n\n" + e, "Cannot Read Database", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				finally
				{
					if (reader != null) reader.Dispose();
				}

			}

			return dt;

		}


		public bool ReadBoolean(string queryString)
		{
			return ReadBoolean(queryString, null);
		}

		public bool ReadBoolean(string queryString, SqlParams sqlParams)
		{

			_lastError = null;

			bool success = ConnectionOpen;
			if (success)
			{
				object val = ExecuteScalar(queryString, sqlParams);
				if (val == null || val is DBNull)
					return false;
				int intVal = 0;
				bool boolVal = false;
				// A numeric result counts as true only when it equals 1, so 2 or -1 read as false.
				// Non-numeric text falls back to bool parsing.
				if (int.TryParse(val.ToString(), out intVal))
					return (intVal == 1);
				if (bool.TryParse(val.ToString(), out boolVal))
					return boolVal;
			}

			// Reaching this point means a closed connection, or a value that was neither an
			// integer nor a boolean, and both return false.
			return false;

		}

		public int ReadInt(string queryString)
		{
			return ReadInt(queryString, null);
		}

		public int ReadInt(string queryString, SqlParams sqlParams)
		{

			// int.MinValue marks "no value", whether from a null, a DBNull or a failed conversion.
			// FieldExists relies on that marker.
			int intVal = Int32.MinValue;

			object val = ExecuteScalar(queryString, sqlParams);
			if (val != null && !(val is DBNull))
			{
				try
				{
					intVal = Convert.ToInt32(val);
				}
				catch (Exception e)
				{
					intVal = int.MinValue;
					if (_showErrors)
					{
						string msg = "Error converting returned value to Int32 in ReadInt().";
						MessageBox.Show(e.Message + "\n\n" + _command.CommandText, msg, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}

			return intVal;

		}

		public object ReadObject(string queryString)
		{
			return ReadObject(queryString, null);
		}

		public object ReadObject(string queryString, SqlParams sqlParams)
		{
			return ExecuteScalar(queryString, sqlParams);
		}

		public string ReadString(string queryString)
		{
			return ReadString(queryString, null);
		}

		public string ReadString(string queryString, SqlParams sqlParams)
		{
			var value = ExecuteScalar(queryString, sqlParams);
			// Any non-string result, including null or DBNull, comes back as an empty string,
			// never null.
			return (value is string) ? (String)value : "";
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// This method first replaces all escaped double curly braces and semi-colons in the query
		/// with single curly braces and semi-colons.  For MySql and SQLite it rewrites a leading
		/// "SELECT TOP n" into a LIMIT clause.  Last, it builds a parameter for each occurrence of
		/// each ZendeLiaSqlParam in the sqlParams collection and appends it to the internal query command.
		/// </summary>
		/// <param name="queryString">The SQL string to be processed.</param>
		/// <param name="sqlParams">An optional list of SQL parameters to be processed</param>
		private void ProcessParameters(ref string queryString, SqlParams sqlParams)
		{

			// First replace all escaped double braces and semicolons.
			queryString = StringEx.Replace(queryString, new string[] { "{{", "}}", ";;" }, new string[] { "{", "}", ";" });

			// MySql, and SQLite don't support "SELECT TOP " when paging so we need to adjust the query
			if (_providerType == DBProviderType.MySql || _providerType == DBProviderType.SQLite)
			{

				// Only the first "SELECT TOP" is rewritten, and the match is case-sensitive. The
				// count is read starting one character past the literal, which assumes exactly one
				// space before the number. Scanning stops at the next space, so a count at the
				// very end of the query runs past the string and throws.
				int topIndex = queryString.IndexOf("SELECT TOP");
				if (topIndex >= 0)
				{

					// Look for a space after the top count
					StringBuilder countText = new StringBuilder();
					int countOffset = 1;
					char c = queryString["SELECT TOP".Length + countOffset];
					while (c != ' ')
					{
						countText.Append(c);
						c = queryString["SELECT TOP".Length + (++countOffset)];
					}

					int limit;
					if (int.TryParse(countText.ToString(), out limit))
					{

						// Strip off the top clause and add LIMIT at the bottom
						queryString = queryString.Replace(" TOP " + limit.ToString(), null);
						queryString = queryString + " LIMIT " + limit.ToString();

					}

				}

			}

			// Now process the params
			if (sqlParams != null)
			{

				// Keep a record of the indices of parameters in the collection and the index into the query string.  This is used
				// for Pervasive which doesn't support actual 'named' parameters.
				Dictionary<int, DbParameter> parmDict = new Dictionary<int, DbParameter>();

				foreach (ZendeLiaSqlParam parm in sqlParams)
				{

					// For each parm find all the occurrences within the query and build a parameter for each
					int parmIndex = -1;
					// Every occurrence of each name is found, matched case-insensitively, and
					// keyed by its offset in the query. A parameter name that is a prefix of
					// another, such as "@id" inside "@id2", is rejected by the following-character
					// check. A name followed by an underscore is still accepted, because only
					// letters and digits count as name characters.
					while((parmIndex = queryString.IndexOf(parm.Name, parmIndex + 1, StringComparison.OrdinalIgnoreCase)) >= 0)
					{

						// We can only add a parameter represented by this index in the query if the 
						// index of the parmName + parmName.Length is at least 1 character less than all of the query.  This is
						// because we have to be able to look at the value at the following index and if it's
						// one of the valid name chars for a parameter... let's say '@_test' then if we accidentally
						// add a parameter 'test' because it appears as a sub string of a parm name then we need to skip it.
						if (parmIndex + parm.Name.Length > queryString.Length - 1 || !char.IsLetterOrDigit(queryString[parmIndex + parm.Name.Length]))
						{

							// The parameter name is used as given
							string paramName = parm.Name;

							// This is a one-off for Pervasive which doesn't support named parameters.  Since we may have
							// multiple instances of the same parameter name we'll use parameter index instead.
							if (_providerType != DBProviderType.Pervasive && _command.Parameters.Contains(paramName))
								continue;

							// Determine what the value to be used is - if Serialize = true use a stream, otherwise use the ZendeLiaSqlParam.Value
							object value = parm.Value;

							// If param requires serialization then do that now
							if (parm.Serialize)
							{
								if (parm.Value == null || parm.Value == DBNull.Value)
								{
									value = DBNull.Value;
								}
								else
								{
									IFormatter formatter = new BinaryFormatter();
									using (var stream = new MemoryStream())
									{
										formatter.Serialize(stream, parm.Value);
										value = stream.ToArray();
									}
								}
							}

							// Add a new parameter representing this occurrence in the sqlParams list and associate it with the index
							// in the query string where is should be inserted.
							DbParameter newParam = _command.CreateParameter();
							newParam.ParameterName = paramName;
							// Serialized values are always sent as binary, whatever DataType the
							// parameter declares.
							newParam.DbType = parm.Serialize ? DbType.Binary : parm.DataType;
							newParam.Value = value;
							// The dictionary is keyed by query offset. Two different parameter
							// names matching at the same offset would make Add throw.
							parmDict.Add(parmIndex, newParam);

						}

					}

				}

				// Only used by Pevrasive ADO.NET provider - we need to convert all parameters to '?' characters in the 
				// query string so that the parameters are used according to the index..
				if (_providerType == DBProviderType.Pervasive)
					foreach (var key in parmDict.OrderByDescending(x => x.Key))
					{

						// Remove the original param text and insert a ? in it's place
						queryString = queryString.Remove(key.Key, key.Value.ParameterName.Length).Insert(key.Key, "?");

					}

				// Finally, add the parameters to the command object
				foreach (var key in parmDict.OrderBy(x => x.Key))
					_command.Parameters.Add(key.Value);

			}
		}

        #endregion

        #region Public Static Methods for Historian Interface

        public static bool GetOptionBoolean(string serverName, string dbName, string strOptionName)
		{
			return GetOptionBoolean(StaticMembers.providerType, serverName, dbName, strOptionName);
		}

		public static bool GetOptionBoolean(DBProviderType providerType, string serverName, string dbName, string strOptionName)
		{
			string val = GetOptionString(providerType, serverName, dbName, strOptionName);
			int valInt = 0;
			// Any nonzero integer counts as true. Text that is not an integer, such as "true",
			// reads as false.
			if (!string.IsNullOrWhiteSpace(val) && int.TryParse(val, out valInt) && valInt != 0)
				return true;
			else
				return false;
		}

		public static int GetOptionInt32(string serverName, string dbName, string strOptionName)
		{
			return GetOptionInt32(StaticMembers.providerType, serverName, dbName, strOptionName);
		}

		public static int GetOptionInt32(DBProviderType providerType, string serverName, string dbName, string strOptionName)
		{
			string val = GetOptionString(providerType, serverName, dbName, strOptionName);
			int valInt = 0;
			if (!string.IsNullOrWhiteSpace(val) && int.TryParse(val, out valInt))
				return valInt;
			else
				return 0;
		}

		public static double GetOptionDouble(string serverName, string dbName, string strOptionName)
		{
			return GetOptionDouble(StaticMembers.providerType, serverName, dbName, strOptionName);
		}

		public static double GetOptionDouble(DBProviderType providerType, string serverName, string dbName, string strOptionName)
		{
			string val = GetOptionString(providerType, serverName, dbName, strOptionName);
			double valDouble = 0;
			if (!string.IsNullOrWhiteSpace(val) && double.TryParse(val, out valDouble))
				return valDouble;
			else
				return 0;
		}

		public static string GetOptionString(string serverName, string dbName, string strOptionName)
		{
			return GetOptionString(StaticMembers.providerType, serverName, dbName, strOptionName);
		}

		/// <summary>
		/// A closed connection returns null, while a missing option row returns an empty string.
		/// </summary>
		public static string GetOptionString(DBProviderType providerType, string serverName, string dbName, string strOptionName)
		{
			using (Sql sql = new Sql(providerType, serverName, dbName, false))
			{
				if (sql.ConnectionOpen)
					return sql.ReadString("SELECT Value FROM Options WHERE OptionName = @optionName", new SqlParams("@optionName", strOptionName, DbType.String));
			}
			return null;
		}

		public static bool SetOption(string serverName, string dbName, string strOptionName, bool ValueBoolean)
		{
			return SetOption(StaticMembers.providerType, serverName, dbName, strOptionName, ValueBoolean);
		}

		public static bool SetOption(DBProviderType providerType, string serverName, string dbName, string strOptionName, bool ValueBoolean)
		{
			return SetOption(providerType, serverName, dbName, strOptionName, ValueBoolean ? "1" : "0");
		}

		public static bool SetOption(string serverName, string dbName, string strOptionName, Int32 ValueInt32)
		{
			return SetOption(StaticMembers.providerType, serverName, dbName, strOptionName, ValueInt32);
		}

		public static bool SetOption(DBProviderType providerType, string serverName, string dbName, string strOptionName, Int32 ValueInt32)
		{
			return SetOption(providerType, serverName, dbName, strOptionName, ValueInt32.ToString());
		}

		public static bool SetOption(string serverName, string dbName, string strOptionName, double ValueDouble)
		{
			return SetOption(StaticMembers.providerType, serverName, dbName, strOptionName, ValueDouble);
		}

		public static bool SetOption(DBProviderType providerType, string serverName, string dbName, string strOptionName, double ValueDouble)
		{
			// This uses current-culture formatting, so the decimal separator depends on the
			// machine.
			return SetOption(providerType, serverName, dbName, strOptionName, ValueDouble.ToString());
		}

		public static bool SetOption(string serverName, string dbName, string strOptionName, string ValueString)
		{
			return SetOption(StaticMembers.providerType, serverName, dbName, strOptionName, ValueString);
		}

		public static bool SetOption(DBProviderType providerType, string serverName, string dbName, string strOptionName, string ValueString)
		{
			using (Sql sql = new Sql(providerType, serverName, dbName, false))
			{
				if (sql.ConnectionOpen)
					return SetOption(sql, strOptionName, ValueString);
			}
			return false;
		}

		// Helper for the above SetOption methods
		public static bool SetOption(Sql sql, string OptionName, string ValueString)
		{

			if (sql.ConnectionOpen)
			{

				//Does option already exist?
				object val = sql.ReadObject("SELECT 1 FROM Options WHERE OptionName = @optionName", new SqlParams("@optionName", OptionName, DbType.String));
				// An existing row is updated, or deleted when the value is null. A missing row is
				// inserted, unless the value is null, which is a no-op that succeeds.
				if (val != null)
				{
					if (ValueString != null)
					{
						SqlParams parms = new SqlParams(new ZendeLiaSqlParam("@optionName", OptionName, DbType.String), new ZendeLiaSqlParam("@value", ValueString, DbType.String));
						return sql.Execute("UPDATE Options SET Value = @value WHERE OptionName = @optionName", parms);
					}
					else
					{
						return sql.Execute("DELETE FROM Options WHERE OptionName = @optionName", new SqlParams("@optionName", OptionName, DbType.String));
					}
				}
				else
				{
					if (ValueString != null)
					{
						SqlParams parms = new SqlParams(new ZendeLiaSqlParam("@optionName", OptionName, DbType.String), new ZendeLiaSqlParam("@value", ValueString, DbType.String));
						return sql.Execute("INSERT INTO Options(OptionName, Value) VALUES (@optionName, @value)", parms);
					}
					else
					{
						return true; // If the value is null then there's nothing to insert...
					}
				}

			}

			return false;
		}
		#endregion


		#region Private Static Fields and Properties

		/// <summary>
		/// This runs a DNS lookup once during type initialization. If it fails, the type cannot
		/// initialize.
		/// </summary>
		static System.Net.IPAddress[] _localIPs = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList;

        #endregion

    }

    #endregion

}
