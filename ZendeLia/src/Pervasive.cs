/*
 * Wraps the Pervasive engine's DTI library (w3dbav78.dll) and its BTRCALL entry (w3btrv7.dll).
 * These are used to list, locate and register databases, work out which server a path lives on,
 * test connectivity and set file owners. Each public DTI operation runs the same bracket:
 * DtiPvStart, then DtiPvConnectServer, then the query, then DtiPvDisconnect and finally DtiPvStop.
 * Two fields are shared by every DTI helper: _dtiStarted records whether PvStart succeeded, and
 * _handle holds the connection, with -1 meaning no server connection. A blank or localhost server
 * name skips the connect call and leaves _handle at -1.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Management;

namespace ZendeLia
{
    class Pervasive
    {
        #region "Enumerations"

        /// <summary>
        /// Operation codes passed as the first argument of BtrCall; B_OPEN, B_CLOSE, B_SET_OWNER
        /// and B_CLEAR_OWNER are the ones used here.
        /// </summary>
        enum BtrOperation : ushort
        {
          B_OPEN = 0,
          B_CLOSE = 1,
          B_INSERT = 2,
          B_UPDATE = 3,
          B_DELETE = 4,
          B_GET_EQUAL = 5,
          B_GET_NEXT = 6,
          B_GET_PREVIOUS = 7,
          B_GET_GT = 8,
          B_GET_GE = 9,
          B_GET_LT = 10,
          B_GET_LE = 11,
          B_GET_FIRST = 12,
          B_GET_LAST = 13,
          B_CREATE = 14,
          B_STAT = 15,
          B_EXTEND = 16,
          B_SET_DIR = 17,
          B_GET_DIR = 18,
          B_BEGIN_TRAN = 19,
          B_END_TRAN = 20,
          B_ABORT_TRAN = 21,
          B_GET_POSITION = 22,
          B_GET_DIRECT = 23,
          B_STEP_NEXT = 24,
          B_STOP = 25,
          B_VERSION = 26,
          B_UNLOCK = 27,
          B_RESET = 28,
          B_SET_OWNER = 29,
          B_CLEAR_OWNER = 30,
          B_BUILD_INDEX = 31,
          B_DROP_INDEX = 32,
          B_STEP_FIRST = 33,
          B_STEP_LAST = 34,
          B_STEP_PREVIOUS = 35,
          B_GET_NEXT_EXTENDED = 36,
          B_GET_PREV_EXTENDED = 37,
          B_STEP_NEXT_EXT = 38,
          B_STEP_PREVIOUS_EXT = 39,
          B_EXT_INSERT = 40,
          B_MISC_DATA = 41,
          B_CONTINUOUS = 42,
          B_SEEK_PERCENT = 44,
          B_GET_PERCENT = 45,
          B_CHUNK_UPDATE = 53,
          B_EXTENDED_STAT = 65,
          KEY_BIAS = 50
        };

        /// <summary>
        /// Status codes returned by BtrCall; only B_NO_ERROR and B_OWNER_ALREADY_SET are checked
        /// here, and other values pass through as unnamed numbers.
        /// </summary>
        enum BtrStatus : short
        {
          B_NO_ERROR = 0,
          B_INVALID_FUNCTION = 1,
          B_IO_ERROR = 2,
          B_FILE_NOT_OPEN = 3,
          B_KEY_VALUE_NOT_FOUND = 4,
          B_DUPLICATE_KEY_VALUE = 5,
          B_END_OF_FILE = 9,
          B_FILE_NOT_FOUND = 12,
          B_RECORD_MANAGER_INACTIVE = 20,
          B_DATALENGTH_ERROR = 22,
          B_OWNER_ALREADY_SET = 50
        };

        #endregion

        #region "Attributes"

        /// <summary>
        /// Set only when PvStart returns 0, and checked by DtiPvStop so that PvStop runs only after
        /// a successful start.
        /// </summary>
        bool _dtiStarted = false;
        /// <summary>
        /// -1 is the no-connection marker: DtiPvDisconnect skips PvDisconnect for it, and the DTI
        /// queries are still issued with it when a blank or localhost name left it unset.
        /// </summary>
        IntPtr _handle = (IntPtr)(-1);

        #endregion

        #region "Native methods"

        [DllImport("kernel32", SetLastError = true)]
        static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(IntPtr hModule);

        [DllImport("kernel32.dll")]
        private static extern uint GetModuleFileName(IntPtr hModule, StringBuilder lpFilename, uint nSize);

        /// <summary>
        /// Every DTI call returns 0 on success, and the class treats any other value as failure
        /// without naming it.
        /// </summary>
        [DllImport("w3dbav78.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern short PvStart (int reserved);

        [DllImport("w3dbav78.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern short PvStop (int reserved);

        [DllImport("w3dbav78.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern short PvConnectServer (string serverName, string userName, string userPassword, ref IntPtr phCon);

        [DllImport("w3dbav78.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern short PvCreateDatabase (IntPtr hCon, string dbName, string dictPath, string dataPath, uint dbFlags);

        [DllImport("w3dbav78.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern short PvDisconnect (IntPtr hCon);

        [DllImport("w3dbav78.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern short PvGetDbNamesData (IntPtr hCon, ref uint pCount);

        [DllImport("w3dbav78.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern short PvGetDbName (IntPtr hCon, uint sequence, ref uint pBufSize, StringBuilder dbName);

        [DllImport("w3dbav78.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern short PvGetServerName (IntPtr hCon, ref uint pBufSize, StringBuilder serverName);

        [DllImport("w3dbav78.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern short PvFreeDbNamesData (IntPtr hCon);

        [DllImport("w3dbav78.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern short PvGetDbDictionaryPath (IntPtr hCon, string dbName, ref uint pBufSize, StringBuilder dictPath);

        [DllImport("w3dbav78.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern short PvGetEngineInformation (IntPtr hCon, ref Char SC, ref uint ApiVer, ref uint Major, ref uint Minor, ref uint ServerClientType);

        [DllImport("w3dbav78.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern short PvCreateDSN (IntPtr hCon, string dsnName, string dsnDesc, string dsnDBQ, uint openMode);

        [DllImport("w3dbav78.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern short PvDeleteDSN (IntPtr hCon, string dsnName);

        #endregion

        #region "Helper methods"

        /// <summary>
        /// Searches the machine-level PATH, not the process PATH, splitting on ';' and dropping
        /// empty entries; the +"" turns a missing variable into an empty string so Split does not
        /// fail. Returns the first directory holding w3btrv7.dll, or null.
        /// </summary>
        static string FindPervasivePath()
        {            
            string[] paths = (System.Environment.GetEnvironmentVariable("PATH", System.EnvironmentVariableTarget.Machine)+"").Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries);

            foreach (string s in paths)
            {
                if (File.Exists(Path.Combine(s, "w3btrv7.dll")))
                    return s;
            }

            return null;
        }

        #endregion

        #region "DTI methods"

        /// <summary>
        /// Returns PvStart's status, or -1 when the library could not be loaded or something threw;
        /// failures are reported in a message box rather than thrown, so callers test only for 0.
        /// </summary>
        short DtiPvStart()
        {
            short r = -1;

            // An earlier start is reported but not treated as fatal; the start sequence still
            // runs.
            if (_dtiStarted)
                MessageBox.Show("Pervasive DTI already started.", "DTI Failure", MessageBoxButtons.OK, MessageBoxIcon.Error);

            string PervasivePath = FindPervasivePath();
            // With no directory found, the combine yields just "w3dbav78.dll", leaving LoadLibrary
            // to the standard DLL search order.
            PervasivePath = Path.Combine(PervasivePath ?? string.Empty, "w3dbav78.dll");

            IntPtr libHand = (IntPtr)0;
            try
            {
                libHand = LoadLibrary(PervasivePath);

                if (libHand != (IntPtr)0)
                {
                    _handle = (IntPtr)(-1);
                    r = PvStart(0);
                    _dtiStarted = (r == 0);

                    // The explicit library handle is released right after PvStart; a failed load
                    // instead throws into the catch below, which also frees a handle if one was
                    // obtained.
                    FreeLibrary(libHand);
                }
                else
                    throw new FileNotFoundException("Error opening file:  w3dbav78.dll", PervasivePath);
            }
            catch (Exception ex)
            {
                if (libHand != (IntPtr)0)
                    FreeLibrary(libHand);

                MessageBox.Show(@"Unable to start Pervasive DTI:  " + ex.ToString(), "DTI Failure", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return r;
        }

        /// <summary>
        /// Calls PvStop only when a start succeeded, and returns -1 otherwise.
        /// </summary>
        short DtiPvStop()
        {
            short r = -1;

            if (_dtiStarted) r = PvStop(0);

            _dtiStarted = r != 0;

            return r;
        }

        short DtiPvCreateDatabase(string dbName, string dictPath)
        {
            // Registers dbName with the dictionary at dictPath over the current connection,
            // passing an empty data path and the fixed flags value 4.
            return PvCreateDatabase(_handle, dbName, dictPath, "", 4 );
        }

        short DtiPvConnectServer(string serverName)
        {
            return DtiPvConnectServer(serverName, "", "");
        }

        /// <summary>
        /// Names that are blank, null or localhost after StandardizedServerName make no connection:
        /// _handle is set to -1 and 0 is returned, so callers carry on as if connected. Otherwise
        /// PvConnectServer writes the new handle into _handle. The one-argument overload passes
        /// empty credentials.
        /// </summary>
        short DtiPvConnectServer(string serverName, string userName, string userPassword)
        {
            serverName = StandardizedServerName(serverName);

            if (!string.IsNullOrWhiteSpace(serverName))
                return PvConnectServer(serverName, userName, userPassword, ref _handle);
            else
            {
                _handle = (IntPtr)(-1);
                return 0;
            }
        }

        /// <summary>
        /// _handle is reset after disconnecting, so a repeated call returns 0 without touching the
        /// engine; GetDbPath and CreateDbName depend on this when they disconnect twice.
        /// </summary>
        short DtiPvDisconnect()
        {
            if (_handle != (IntPtr)(-1))
            {
                short r = PvDisconnect(_handle);
                _handle = (IntPtr)(-1);

                return r;
            }
            else
                return 0;
        }

        /// <summary>
        /// PvGetDbNamesData loads the name list and reports its count; names are then fetched by
        /// 1-based sequence number, and the list is released with PvFreeDbNamesData. Returns an
        /// empty list when the first call fails.
        /// </summary>
        List<string> DtiGetDbnames()
        {
            List<string> dbList = new List<string>();
            uint dbCount = 0;

            if (PvGetDbNamesData(_handle, ref dbCount) == 0)
            {
                for (uint i = 1; i <= dbCount; i++)
                {
                    StringBuilder name = new StringBuilder(20);
                    // The size passed is the capacity plus one, so a 20-character name fits with
                    // its terminating NUL.
                    uint nameLen = (uint)(name.Capacity + 1);

                    // A name is kept only when the call succeeds and reports a non-zero length;
                    // failed entries are skipped without stopping the loop.
                    if ((PvGetDbName(_handle, i, ref nameLen, name) == 0) && (nameLen > 0))
                    {
                        dbList.Add(name.ToString());
                    }
                }

                PvFreeDbNamesData(_handle);
            }
            return dbList;
        }

        /// <summary>
        /// Returns null when the database is not registered or the call fails; CreateDbName treats
        /// a blank result as the name being free.
        /// </summary>
        string DtiPvGetDbDictionaryPath(string dbName)
        {
            StringBuilder dictPath = new StringBuilder(260);
            uint dictPathLen = (uint)(dictPath.Capacity + 1);

            if ((PvGetDbDictionaryPath(_handle, dbName, ref dictPathLen, dictPath) == 0) && (dictPathLen > 0))
                return dictPath.ToString();
            else
                return null;
        }

        /// <summary>
        /// The reported name goes through StandardizedServerName, so an engine reporting localhost
        /// gives null.
        /// </summary>
        string DtiPvGetServerName()
        {
            StringBuilder serverName = new StringBuilder(260);
            uint serverNameLen = (uint)(serverName.Capacity + 1);

            if ((PvGetServerName(_handle, ref serverNameLen, serverName) == 0) && (serverNameLen > 0))
                return StandardizedServerName(serverName.ToString());
            else
                return null;
        }
        #endregion

        #region "Methods"

        /// <summary>
        /// Delegates to Sql.StandardizedServerName and then maps "localhost" in any case to null;
        /// for example, "LocalHost" gives null, which DtiPvConnectServer treats as no remote
        /// connection.
        /// </summary>
        public static string StandardizedServerName(string ServerName)
        {
            ServerName = Sql.StandardizedServerName(ServerName);
            if (ServerName.Equals("localhost", StringComparison.OrdinalIgnoreCase)) ServerName = null;
            return ServerName;
        }

        /// <summary>
        /// Creates its own instance, so each call runs a full start, connect and stop cycle;
        /// matching ignores case, and a server that cannot be reached gives false just like a
        /// missing name.
        /// </summary>
        public static bool DatabaseExists(string serverName, string dbName)
        {
            Pervasive p = new Pervasive();

            foreach (string n in p.GetDbNames(serverName))
            {
                if (n.Equals(dbName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Create a DB name in the specified database path
        /// </summary>
        /// <param name="serverName"></param>
        /// <param name="dbName"></param>
        /// <param name="dbPath"></param>
        /// <returns></returns>
        public bool CreateDbName(string serverName, string dbName, string dbPath)
        {
            bool r = false;
            // Strips trailing backslashes, so \\srv\data\ becomes \\srv\data before the path is
            // resolved below.
            dbPath = dbPath.TrimEnd(new char[] { '\\' });

            if (DtiPvStart() == 0)
            {
                _handle = (IntPtr)(-1);

                if (DtiPvConnectServer(serverName) == 0)
                {
                    // Creation goes ahead only when the name has no dictionary path yet; an
                    // existing name leaves r false.
                    if (string.IsNullOrWhiteSpace(DtiPvGetDbDictionaryPath(dbName)))
                    {
                        short result = -1;
                        string dictPath = null;

                        // The two-argument GetServer puts the lowercased path into dictPath.
                        if (GetServer(dbPath, ref dictPath))
                        {
                            result = DtiPvCreateDatabase(dbName, dictPath);

                            // After a successful create, a DSN is registered; when that first
                            // attempt returns 7019 and the delete succeeds, the DSN is created
                            // once more. The DSN results never affect r.
                            if ((result == 0) && (PvCreateDSN(_handle, dbName, dbName, dbName, 0) == 7019) && (PvDeleteDSN(_handle, dbName) == 0))
                                PvCreateDSN(_handle, dbName, dbName, dbName, 0);
                            else
                            {
                                // Only a create status of 7011 enters this loop. Each pass
                                // restarts the engine, asks for credentials and retries the
                                // create, until the status changes or the user cancels. A connect
                                // that fails with the entered credentials leaves result at 7011,
                                // so the prompt appears again.
                                while (result == 7011)
                                {
                                    DtiPvDisconnect();
                                    // PvStop and PvStart are called directly, so _dtiStarted stays
                                    // set and the final DtiPvStop still stops the engine.
                                    PvStop(0);
                                    PvStart(0);

                                    using (frmSecureLogin l = new frmSecureLogin(serverName))
                                    {
                                        l.InfoText = string.Format("Enter credentials to create database on {0}.", serverName);
                                        if (l.ShowDialog() == DialogResult.OK)
                                        {
                                            if (DtiPvConnectServer(serverName, SecureStringEx.Decrypt(l.Username), SecureStringEx.Decrypt(l.Password)) == 0)
                                            {
                                                result = DtiPvCreateDatabase(dbName, dictPath);

                                                if ((result == 0) && (PvCreateDSN(_handle, dbName, dbName, dbName, 0) == 7019) && (PvDeleteDSN(_handle, dbName) == 0))
                                                    PvCreateDSN(_handle, dbName, dbName, dbName, 0);
                                            }
                                        }
                                        else
                                            break;
                                    }
                                }
                            }
                        }

                        // Success depends only on the create status; when GetServer fails, result
                        // stays -1 and r is false.
                        r = (result == 0);
                    }

                    // Still needed after a credentials retry, because that reconnect replaced
                    // _handle.
                    DtiPvDisconnect();
                }

                DtiPvStop();
            }

            return r;
        }

        /// <summary>
        /// Get available Pervasive database names from server
        /// </summary>
        /// <param name="serverName"></param>
        /// <returns></returns>
        public List<string> GetDbNames(string serverName)
        {
            // Returns an empty list when the engine cannot start or the server cannot be reached,
            // so a failure looks like a server with no databases.
            List<string> l = new List<string>();

            if (DtiPvStart() == 0)
            {
                if (DtiPvConnectServer(serverName) == 0)
                {
                    l = DtiGetDbnames();
                    DtiPvDisconnect();
                }

                DtiPvStop();
            }

            return l;
        }
       
        /// <summary>
        /// Getthe database path from given database name
        /// </summary>
        /// <param name="serverName"></param>
        /// <param name="dbName"></param>
        /// <param name="dbPath"></param>
        /// <returns></returns>
        public bool GetDbPath(string serverName, string dbName, ref string dbPath)
        {
            bool r = false;
            dbPath = null;

            if (DtiPvStart() == 0)
            {
                _handle = (IntPtr)(-1);

                if (DtiPvConnectServer(serverName) == 0)
                {
                    dbPath = DtiPvGetDbDictionaryPath(dbName);

                    if (!string.IsNullOrWhiteSpace(dbPath))
                    {
                        dbPath = dbPath.ToLower();

                        // IsServerUnix opens its own connection, so this one is closed first.
                        DtiPvDisconnect();
                        if (IsServerUnix(serverName))
                        {
                            if (dbPath.StartsWith("/"))
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.Append(@"\\");
                                sb.Append(dbPath.Substring(1).Replace("/", @"\"));
                                dbPath = sb.ToString();
                            }
                        }

                        r = true;
                    }

                    // Closes the connection that IsServerUnix leaves open when it returns true;
                    // with none open, this returns 0 at once.
                    DtiPvDisconnect();
                }

                DtiPvStop();
            }

            return r;
        }
        
        /// <summary>
        /// Get Pervasive server name from path
        /// </summary>
        /// <param name="licensePath"></param>
        /// <param name="dbPath"></param>
        /// <returns></returns>
        public bool GetServer(string licensePath, ref string dbPath)
        {
            // Only the path is kept: the server name is discarded and no engine check is made. The
            // lower-cased path lands in dbPath, which CreateDbName uses as its dictPath.
            string serverName = null;
            return GetServer(licensePath, ref serverName, ref dbPath, false);
        }

        /// <summary>
        /// Get Pervasive server name and database path from path
        /// </summary>
        /// <param name="licensePath"></param>
        /// <param name="serverName"></param>
        /// <param name="dbPath"></param>
        /// <param name="Verify"></param>
        /// <returns></returns>
        public bool GetServer(string licensePath, ref string serverName, ref string dbPath, bool Verify)
        {
            bool r = false;

            // A blank path returns false before the outputs are cleared, so serverName and dbPath
            // keep whatever the caller passed in.
            if (string.IsNullOrWhiteSpace(licensePath)) return r;

            serverName = null;
            dbPath = null;

            Uri u = new Uri(licensePath);

            // For a UNC path such as \\Srv\Share\Db, the host becomes the server name and the
            // local path, lower-cased, becomes dbPath.
            if (u.IsUnc)
            {
                serverName = StandardizedServerName(u.Host);
                dbPath = u.LocalPath.ToLower();
                r = true;
            }
            else
            {
                DriveInfo drive = new DriveInfo(licensePath);

                // A mapped network drive is resolved through WMI. Win32_LogicalDisk's ProviderName
                // gives the share's UNC root for the first two characters, such as Z:, and the
                // rest of the path is appended, so Z:\db mapped to \\srv\share becomes
                // \\srv\share\db. Any exception is swallowed and leaves r false.
                if (drive.DriveType == DriveType.Network)
                {
                    try
                    {
                        ManagementObject mo = new ManagementObject(string.Format("Win32_LogicalDisk.DeviceID='{0}'", u.LocalPath.Substring(0, 2)));
                        u = new Uri((Convert.ToString(mo["ProviderName"]) + u.LocalPath.Remove(0, 2)).ToLower());
                        serverName = StandardizedServerName(u.Host);
                        dbPath = u.LocalPath.ToLower();
                        r = true;
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // A local path leaves serverName null and is only lower-cased; for example,
                    // C:\Data becomes c:\data.
                    dbPath = licensePath.ToLower();
                    r = true;
                }
            }

            // With Verify set, the parsed server name is replaced by the name the engine reports.
            // If connecting to the parsed name fails, a connection with a null name is tried
            // instead, and r ends false only when neither works or the engine cannot start.
            if (r & Verify)
            {
                r = false;

                if (DtiPvStart() == 0)
                {
                    if (DtiPvConnectServer(serverName) == 0)
                    {
                        serverName = DtiPvGetServerName();
                        r = true;
                        DtiPvDisconnect();
                    }

                    if ((!r) && (DtiPvConnectServer(null) == 0))
                    {
                        serverName = DtiPvGetServerName();
                        r = true;
                        DtiPvDisconnect();
                    }

                    DtiPvStop();
                }
            }

            return r;
        }

        /// <summary>
        /// Set the Pervasive file owner
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="Set"></param>
        /// <returns></returns>
        public bool SetOwner (string FileName, int Set)
        {
            bool success = false;

            if (!string.IsNullOrWhiteSpace(FileName))
            {
                // The file name and owner name are NUL-terminated before conversion to ANSI, and
                // the lengths passed include that terminator.
                FileName = FileName + '\0';
                string ownerValue = HelperFunctions.ToBase36String(166831) + '\0';
                // The 128-byte position block is filled by B_OPEN and must be passed to every
                // later call on the same file.
                IntPtr pBlock = Marshal.AllocHGlobal(128);

                BtrStatus b = BtrStatus.B_NO_ERROR;
                IntPtr pData = Marshal.StringToHGlobalAnsi(ownerValue);
                uint dLen = (uint)ownerValue.Length;
                IntPtr pKey = Marshal.StringToHGlobalAnsi(FileName);
                // The byte cast keeps only the low 8 bits of the length, so a 300-character name
                // would pass 44.
                byte kLen = (byte)FileName.Length;

                // B_OPEN takes the file name in the key buffer and the owner name in the data
                // buffer.
                b = BtrCall(BtrOperation.B_OPEN, pBlock, pData, ref dLen, pKey, kLen, (char)0);

                // Each StringToHGlobalAnsi buffer is freed right after the call that uses it, and
                // fresh copies are made for the owner call.
                Marshal.FreeHGlobal(pData);
                Marshal.FreeHGlobal(pKey);

                if (b == BtrStatus.B_NO_ERROR)
                {
                    pData = Marshal.StringToHGlobalAnsi(ownerValue);
                    dLen = (uint)ownerValue.Length;
                    pKey = Marshal.StringToHGlobalAnsi(ownerValue);
                    kLen = (byte)ownerValue.Length;

                    // Set == -1 clears the owner; any other value is cast to char and passed as
                    // the key-number argument of B_SET_OWNER.
                    if (Set == -1)
                        b = BtrCall(BtrOperation.B_CLEAR_OWNER, pBlock, pData, ref dLen, pKey, kLen, (char)0);
                    else
                        b = BtrCall(BtrOperation.B_SET_OWNER, pBlock, pData, ref dLen, pKey, kLen, (char)Set);

                    Marshal.FreeHGlobal(pData);
                    Marshal.FreeHGlobal(pKey);

                    // An owner that is already set counts as success.
                    success = ((b == BtrStatus.B_NO_ERROR) || (b == BtrStatus.B_OWNER_ALREADY_SET));

                    // The file is closed only after a successful open; pBlock is freed in both
                    // cases.
                    BtrCall(BtrOperation.B_CLOSE, pBlock, (IntPtr)0, ref dLen, (IntPtr)0, 0, (char)0);
                }

                Marshal.FreeHGlobal(pBlock);
            }

            return success;
        }

        [DllImport("w3btrv7.dll", EntryPoint = "BTRCALL", CallingConvention = CallingConvention.StdCall)]
        private static extern BtrStatus BtrCall(BtrOperation operation, System.IntPtr posBlock, System.IntPtr dataBuffer, ref uint dataLen, System.IntPtr keyBuffer, byte keyLength, char ckeynum);

        /// <summary>
        /// Makes up to two passes: the first connects to serverName, and the second skips
        /// connecting and queries with _handle at -1. Returns true when PvGetEngineInformation
        /// succeeds and reports server type 4, leaving that connection open for the caller to
        /// close. It never starts the engine itself, so it runs between DtiPvStart and DtiPvStop.
        /// </summary>
        public bool IsServerUnix(string serverName)
        {
            char Sc = (char)0;
            uint ApiVer = 0;
            uint MajorVer = 0;
            uint MinorVer = 0;
            uint ServerClientType = 0;

            for (uint i = 0; i <= 1; i++)
            {
                _handle = (IntPtr)(-1);

                if ((i == 1) || (DtiPvConnectServer(serverName) == 0))
                {
                    if ((PvGetEngineInformation(_handle, ref Sc, ref ApiVer, ref MajorVer, ref MinorVer, ref ServerClientType) == 0) && (ServerClientType == 4))
                        return true;
                    else
                    {
                        // If the first pass made no real connection, as for a blank or localhost
                        // name, the second pass would repeat the same query, so the loop ends
                        // here.
                        if ((i == 0) && (_handle == (IntPtr)(-1)))
                        {
                            DtiPvDisconnect();
                            break;
                        }
                        else
                            DtiPvDisconnect();
                    }                        
                }
            }
            return false;
        }

        /// <summary>
        /// Check for ability to connect to server
        /// </summary>
        /// <param name="ServerName"></param>
        /// <returns></returns>
        public bool CanConnect(string ServerName)
        {
            // A blank or localhost name also gives true, because DtiPvConnectServer reports 0
            // there without connecting.
            bool r = false;

            if (DtiPvStart() == 0)
            {
                if (DtiPvConnectServer(ServerName) == 0)
                {
                    DtiPvDisconnect();
                    r = true;
                }

                DtiPvStop();
            }

            return r;
        }
        #endregion
    }
}
