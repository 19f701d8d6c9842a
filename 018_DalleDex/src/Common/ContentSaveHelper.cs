/*
 * Stores records of saved content in a per-user SQLite table and manages the matching files under
 * a per-user content directory. One shared instance comes from GetInstance, and Init must run
 * first: it validates the two directories supplied by IPCHelper, opens the connection, creates the
 * table, records the history boundary and trims old groups. Rows are grouped: a row with
 * FIRST_ITEM_FLAG 1 starts a group, the rows after it by ID belong to it, and group directories
 * are named by numeric ID. Path columns and the last-write time are stored DPAPI-protected as hex,
 * and all SQL passes through ExecuteCmd under one shared lock. HTML input is split into text files
 * and images, and each image is downloaded on its own worker thread.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows.Forms;

namespace DalleDex.Common
{
    /// <summary>
    /// Used as a singleton. The data methods depend on Init having succeeded: while dbConnection is
    /// null, ExecuteCmd logs and returns null, and callers then see empty results.
    /// </summary>
    public class ContentSaveHelper
    {
        private const int MAX_NAME = 1024;

        private const int OFFSET_TWO = 2;

        /// <summary>
        /// Number of groups (rows with FIRST_ITEM_FLAG = 1) that RecordHistroy keeps; older groups
        /// and their numbered directories are removed.
        /// </summary>
        public const int MAX_HISTORY_NUM = 50;

        private const int USER_NAME_LEN = 32;

        private const int MAX_CONNECTION_NUM = 512;

        /// <summary>
        /// Set by CheckSaveFileDirPath to the full, verified database directory; it stays empty
        /// until Init validates it.
        /// </summary>
        private static string dataBaseFileDir = string.Empty;

        /// <summary>
        /// Verified root for saved files. Per-record subdirectories inside it are named by ID, and
        /// there is also a 'temp' directory. The deletion and path-check methods test paths against
        /// this value by substring.
        /// </summary>
        private static string contentFileDir = string.Empty;

        private static string dbFileName = "transferStation.db";

        private static string dbTableName = "content";

        private static string LOGGER_TAG = "TRANSFER_STATION_DATA_SAVE_HELPER ";

        /// <summary>
        /// Count of the INT_RSVn and TEXT_RSVn columns. It must match the ten of each in
        /// GetColumnNamesArray, because AssembleInsertString emits this many values for each set
        /// and GetSelectedTableInfo reads columns 1..maxRevCnt by name.
        /// </summary>
        private static int maxRevCnt = 10;

        /// <summary>
        /// Sequence value captured during Init. Rows with an ID at or below it are history from
        /// before this session, and rows above it were added since; DeleteAll(false) and
        /// GetHistoryTable both split on this value.
        /// </summary>
        private long historyEndId;

        private static ContentSaveHelper contentSaveHelper = null;

        /// <summary>
        /// Single connection shared by every query. It is null before Init and after UnInit, and
        /// ExecuteCmd and the transaction methods check for that.
        /// </summary>
        private SQLiteConnection dbConnection;

        /// <summary>
        /// One lock guards singleton creation, every ExecuteCmd call and the HTML rewrite done by
        /// the download threads in DownLoadImageFile.
        /// </summary>
        private static object contentSaveHelperLock = new object();

        #region 数据库连接

        /// <summary>
        /// Only meaningful after CheckSaveFileDirPath has set dataBaseFileDir.
        /// </summary>
        private string GetDbFileFullPath()
        {
            return dataBaseFileDir + "\\" + dbFileName;
        }

        /// <summary>
        /// Both directories come from IPCHelper. Each is normalized with Path.GetFullPath, must
        /// already exist, and must contain 'TransferStation\' followed by the current user name
        /// somewhere in its path. The database directory is stored before the file directory is
        /// checked, so a failure on the second check leaves dataBaseFileDir updated but still
        /// returns false. If GetFullPath throws on a malformed path, the exception is caught and
        /// the directory is reported as invalid.
        /// </summary>
        private bool CheckSaveFileDirPath()
        {
            string userCurName = IPCHelper.GetInstance().GetUserName();
            string curSaveDbPath = IPCHelper.GetInstance().GetSaveDbPath();
            string curSaveDbFullPath;
            try
            {
                curSaveDbFullPath = Path.GetFullPath(curSaveDbPath);
                if (!Directory.Exists(curSaveDbFullPath)
                    || !curSaveDbFullPath.Contains("TransferStation\\" + userCurName))
                {
                    Logger.Error(LOGGER_TAG + "TransferStation dataBase dir is not illegal!");
                    return false;
                }

                dataBaseFileDir = curSaveDbFullPath;
            }
            catch
            {
                Logger.Error(LOGGER_TAG + "TransferStation dataBase dir is invalid!");
                return false;
            }

            string curSaveFilePath = IPCHelper.GetInstance().GetSaveFilePath();
            try
            {
                curSaveDbFullPath = Path.GetFullPath(curSaveFilePath);
                if (!Directory.Exists(curSaveDbFullPath)
                    || !curSaveDbFullPath.Contains("TransferStation\\" + userCurName))
                {
                    Logger.Error(LOGGER_TAG + "TransferStation save file dir is not illegal!");
                    return false;
                }

                contentFileDir = curSaveDbFullPath;
            }
            catch
            {
                Logger.Error(LOGGER_TAG + "TransferStation save file dir is invalid!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates an empty SQLite file only when none exists. An existing file is reused as it is,
        /// and CreateTable later adds the table if it is absent.
        /// </summary>
        private bool CreateDataBase()
        {
            if (!CheckSaveFileDirPath())
            {
                Logger.Error(LOGGER_TAG + "check save file dir failed!");
                return false;
            }

            string dataBaseFile = GetDbFileFullPath();
            if (!File.Exists(dataBaseFile))
            {
                try
                {
                    SQLiteConnection.CreateFile(dataBaseFile);
                    Logger.Debug(LOGGER_TAG + "Create TransferStation DataBase File Successed!");
                }
                catch (Exception e)
                {
                    Logger.Error(LOGGER_TAG + "TransferStation Crete DataBase File Failed " + e.ToString());
                    return false;
                }
            }

            Logger.Debug(LOGGER_TAG + "CreateDataBase over");
            return true;
        }

        /// <summary>
        /// If ExecuteCmd fails and returns null, Convert.ToInt32 yields 0, so a broken connection
        /// reads as an empty table. Callers use this count as an upper bound on the number of rows
        /// they read.
        /// </summary>
        private int GetTableRowsNum(string table)
        {
            string cmdString = string.Format("SELECT COUNT(*) FROM {0} ", table);
            int result = Convert.ToInt32(ExecuteCmd(cmdString,
                SQLiteExecuteType.ExecuteTypeScalar, CommandBehavior.Default));
            Logger.Debug(LOGGER_TAG + "rowCnt is " + result);
            return result;
        }

        /**
         * 执行操作方法
         */
        private object ExecuteCmd(string cmdString, SQLiteExecuteType executeType,
            CommandBehavior commandBehavior)
        {
            // For NonQuery the result is the boxed affected-row count, for Scalar it is the first
            // column of the first row, and for Reader it is an open SQLiteDataReader that the
            // caller casts and reads. Any exception is logged and null is returned, so every
            // caller must treat null as no result. Each statement runs under
            // contentSaveHelperLock, which serializes concurrent callers.
            object result = null;
            if (null == dbConnection)
            {
                Logger.Error(LOGGER_TAG + "data base connection is null");
                return result;
            }

            lock (contentSaveHelperLock)
            {
                try
                {
                    using (SQLiteCommand cmd = dbConnection.CreateCommand())
                    {
                        cmd.CommandText = cmdString;
                        switch (executeType)
                        {
                            case SQLiteExecuteType.ExecuteTypeNonQuery:
                                return cmd.ExecuteNonQuery(commandBehavior);
                            case SQLiteExecuteType.ExecuteTypeScalar:
                                return cmd.ExecuteScalar(commandBehavior);
                            case SQLiteExecuteType.ExecuteTypeReader:
                                return cmd.ExecuteReader(commandBehavior);
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(LOGGER_TAG + "ExecuteCmd failed result: " + e.HResult);
                    Logger.Debug(LOGGER_TAG + "ExecuteCmd failed error: " + e.Message);
                }
            }

            return result;
        }

        #endregion

        #region 数据库操作

        /// <summary>
        /// Names are in schema order. Index 0 is the autoincrement ID, and AssembleInsertString
        /// starts at index 1 so that SQLite assigns the ID. This array must stay index-aligned with
        /// GetColumnTypeArray.
        /// </summary>
        private static string[] GetColumnNamesArray()
        {
            string[] names =
            {
                "ID", "DEV_TYPE", "FIRST_ITEM_FLAG", "DATA_TYPE", "DATA_PATH", "SUB_IMG_PATH", "SUB_TEXT_PATH",
                "EACH_SEG_PATH", "INT_RSV1", "INT_RSV2", "INT_RSV3", "INT_RSV4", "INT_RSV5", "INT_RSV6",
                "INT_RSV7", "INT_RSV8", "INT_RSV9", "INT_RSV10", "TEXT_RSV1", "TEXT_RSV2", "TEXT_RSV3", 
                "TEXT_RSV4", "TEXT_RSV5", "TEXT_RSV6", "TEXT_RSV7", "TEXT_RSV8", "TEXT_RSV9", "TEXT_RSV10"
            };
            return names;
        }

        /// <summary>
        /// One type per name, matched by position, 28 entries in all: ID, DEV_TYPE, FIRST_ITEM_FLAG
        /// and DATA_TYPE are INTEGER, the four path columns are TEXT, the ten INT_RSV columns are
        /// INTEGER and the ten TEXT_RSV columns are TEXT.
        /// </summary>
        private static string[] GetColumnTypeArray()
        {
            string[] types = new string[]{
                "INTEGER", "INTEGER", "INTEGER", "INTEGER", "TEXT", "TEXT", "TEXT", "TEXT",
                "INTEGER", "INTEGER", "INTEGER", "INTEGER", "INTEGER", "INTEGER", "INTEGER", "INTEGER", "INTEGER", "INTEGER",
                "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT"
            };
            return types;
        }

        /// <summary>
        /// Reads the AUTOINCREMENT counter that SQLite keeps in SQLITE_SEQUENCE for this table.
        /// That counter is the largest ID ever assigned, not the largest ID still present. The
        /// method returns 0 when the table has never had an insert or the query fails. InsertVaule
        /// calls it right after each insert to learn the new row's ID, and GetSaveFileDirectory
        /// adds 1 to it to predict the next ID.
        /// </summary>
        private long GetMaxId()
        {
            string cmdString = "SELECT SEQ FROM SQLITE_SEQUENCE WHERE NAME='" + dbTableName + "';";
            SQLiteDataReader reader = (SQLiteDataReader)ExecuteCmd(cmdString,
                SQLiteExecuteType.ExecuteTypeReader, CommandBehavior.Default);
            long lastInsertRowId = 0;
            try
            {
                if (null != reader && reader.Read())
                {
                    lastInsertRowId = long.Parse(reader[0].ToString());
                }
            }
            catch (Exception e)
            {
                Logger.Error(LOGGER_TAG + "TransferStataion Data Base Get Last Insert RowID Failed " + e.ToString());
            }

            return lastInsertRowId;
        }

        /// <summary>
        /// Collects the first column of each row as a long and reads no more rows than the table's
        /// current row count. A null reader gives an empty list.
        /// </summary>
        private List<long> GetAllID(string cmdString)
        {
            List<long> idList = new List<long>();
            SQLiteDataReader reader = (SQLiteDataReader)ExecuteCmd(cmdString,
                SQLiteExecuteType.ExecuteTypeReader, CommandBehavior.Default);
            int maxIdx = GetTableRowsNum(dbTableName);
            if (reader != null)
            {
                for (int i = 0; reader.Read() && i < maxIdx; i++)
                {
                    long id = long.Parse(reader[0].ToString());
                    idList.Add(id);
                }
            }

            return idList;
        }

        #endregion

        #region 工具函数

        // 数据库字符加密
        private string EncryptDatabaseData(string data)
        {
            // Empty input stays empty, so an empty path column decrypts back to an empty string.
            if (string.IsNullOrEmpty(data))
            {
                return string.Empty;
            }

            try
            {
                // Protects the UTF-16 bytes with DPAPI for the current Windows user and writes
                // them as lowercase hex with no separators, two characters per byte. Only the same
                // user can reverse this in DecryptDatabaseData. Any protection failure is stored
                // as an empty string.
                byte[] rgbHash = ProtectedData.Protect(Encoding.Unicode.GetBytes(data), null, DataProtectionScope.CurrentUser);
                return BitConverter.ToString(rgbHash).Replace("-", string.Empty).ToLower();
            }
            catch
            {
                Logger.Error(LOGGER_TAG + "encrypt data failed!");
                return string.Empty;
            }
        }

        // 数据库字符解密
        private string DecryptDatabaseData(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return string.Empty;
            }

            // Hex of odd length cannot be split into whole bytes, so it is rejected. This branch
            // and the failure paths below return a single space, not an empty string, and callers
            // receive that as a non-empty value.
            if (0 == data.Length || 0 < data.Length % 2)
            {
                Logger.Error(LOGGER_TAG + "data length is invalid while decrypt data!");
                return " ";
            }

            byte[] resultData = new byte[data.Length >> 1];
            if (null == resultData)
            {
                Logger.Error(LOGGER_TAG + "create decrypt data buffer failed!");
                return " ";
            }
            
            try
            {
                // Each byte comes from two hex characters: for the data "0a1b" the loop reads "0a"
                // and then "1b", giving bytes 10 and 27. A pair that is not hex throws and falls
                // into the catch.
                for (int i = 0; i < resultData.Length; i++)
                {
                    int tmp = Convert.ToInt32(data.Substring(i << 1, 2), 16);
                    resultData[i] = (byte)tmp;
                }

                // Unprotect fails for data protected under another user or machine, and that also
                // yields the single-space result.
                byte[] res = ProtectedData.Unprotect(resultData, null, DataProtectionScope.CurrentUser);
                return Encoding.Unicode.GetString(res);
            }
            catch
            {
                Logger.Error(LOGGER_TAG + "decrypt data failed!");
                return " ";
            }
        }

        // 拼接插入命令
        private string AssembleInsertString(TableParam param)
        {
            // Builds the text that InsertVaule places between 'INSERT INTO content( ' and the
            // closing ')': the column list from index 1 on, then ') VALUES (', then 27 quoted
            // values in the same order. The three integer values are written quoted, and SQLite's
            // INTEGER column affinity stores them as numbers.
            string curString = "";
            string[] namesArray = GetColumnNamesArray();
            int maxColumn = namesArray.Length;

            // Starting at index 1 leaves ID out, so SQLite assigns it through AUTOINCREMENT.
            curString += namesArray[1];
            for (int i = 2; i < maxColumn; i++)
            {
                curString += ", " + namesArray[i];
            }
            curString += " ) VALUES (";

            curString += "'" + param.DevType + "'";
            curString += ",'" + param.FirstItemFlag + "'";
            curString += ",'" + param.DataType + "'";

            // The four path columns hold DPAPI hex, which contains only hex digits and so never
            // contains a quote.
            curString += ", '" + EncryptDatabaseData(param.DataPath) + "'";
            curString += ", '" + EncryptDatabaseData(param.SubImagePath) + "'";
            curString += ", '" + EncryptDatabaseData(param.SubTextPath) + "'";
            curString += ", '" + EncryptDatabaseData(param.EachSegPath) + "'";

            // Fills INT_RSV1 through INT_RSV10 with 0.
            for (int i = 0; i < maxRevCnt; i++)
            {
                curString += ", '0'";
            }

            // TEXT_RSV1 carries the protected LastWriteTime, and TEXT_RSV2 through TEXT_RSV10 are
            // left empty. The value count is 3 + 4 + 10 + 10 = 27, one for each column after ID.
            for (int i = 0; i < maxRevCnt; i++)
            {
                if (0 == i)
                {
                    curString += ", '" + EncryptDatabaseData(param.LastWriteTime) + "'";
                }
                else
                {
                    curString += ", ''";
                }
            }

            return curString;
        }

        /// <summary>
        /// Loads every ID and looks for the given one. List.Find returns 0 when nothing matches, so
        /// a hit is recognized by a non-zero result; AUTOINCREMENT IDs start at 1.
        /// </summary>
        private bool IsIdValid(long id)
        {
            string UPDATECmd = "SELECT ID FROM " + dbTableName;
            List<long> tmpList = GetAllID(UPDATECmd);
            if (tmpList.Find(obj => obj == id) != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Setting the field to null lets a later Init reopen the database, because Init returns
        /// early only while a connection exists.
        /// </summary>
        private void CloseConnection()
        {
            if (null != dbConnection)
            {
                dbConnection.Close();
                dbConnection = null;
            }
        }

        /// <summary>
        /// Maps up to maxCnt rows into TableParam objects, decrypting the four path columns and
        /// turning TEXT_RSV1 back into LastWriteTime. Columns are looked up by name, so the SELECT
        /// must include all of them; the callers here use SELECT *. A null reader gives an empty
        /// list, not null.
        /// </summary>
        private List<TableParam> GetSelectedTableInfo(SQLiteDataReader reader,
            int maxCnt)
        {
            List<TableParam> paramList = new List<TableParam>();
            if (null == reader)
            {
                Logger.Error(LOGGER_TAG + "reader is null , return null list!");
                return paramList;
            }
            
            for (int i = 0; reader.Read() && i < maxCnt; i++)
            {
                TableParam param = new TableParam();

                param.Id = reader.GetInt64(reader.GetOrdinal("ID"));
                param.DevType = reader.GetInt32(reader.GetOrdinal("DEV_TYPE"));
                param.FirstItemFlag = reader.GetInt32(reader.GetOrdinal("FIRST_ITEM_FLAG"));
                param.DataType = reader.GetInt32(reader.GetOrdinal("DATA_TYPE"));
                param.DataPath = DecryptDatabaseData(
                    reader.GetString(reader.GetOrdinal("DATA_PATH")));
                param.SubImagePath = DecryptDatabaseData(
                    reader.GetString(reader.GetOrdinal("SUB_IMG_PATH")));
                param.SubTextPath = DecryptDatabaseData(
                    reader.GetString(reader.GetOrdinal("SUB_TEXT_PATH")));
                param.EachSegPath = DecryptDatabaseData(
                    reader.GetString(reader.GetOrdinal("EACH_SEG_PATH")));
                param.LastWriteTime = DecryptDatabaseData(
                    reader.GetString(reader.GetOrdinal("TEXT_RSV1")));
                reader.GetString(reader.GetOrdinal("EACH_SEG_PATH"));
                for (int j = 1; j <= maxRevCnt; j++)
                {
                    string intRsv = "INT_RSV" + j.ToString();
                    reader.GetInt32(reader.GetOrdinal(intRsv));
                }
                for (int j = 1; j <= maxRevCnt; j++)
                {
                    string textRsv = "TEXT_RSV" + j.ToString();
                    reader.GetString(reader.GetOrdinal(textRsv));
                }
                paramList.Add(param);
            }

            return paramList;
        }

        #endregion

        // 创建数据库表
        private void CreateTable()
        {
            // Builds 'CREATE TABLE IF NOT EXISTS content( ID INTEGER PRIMARY KEY AUTOINCREMENT,
            // DEV_TYPE INTEGER, ... )' from the two arrays. AUTOINCREMENT is what makes SQLite
            // maintain the SQLITE_SEQUENCE row that GetMaxId reads. An existing table is left
            // unchanged, so schema edits here do not alter a database file that already exists.
            string[] namesArray = GetColumnNamesArray();
            string[] typesArray = GetColumnTypeArray();
            string cmdString = "CREATE TABLE IF NOT EXISTS " + dbTableName + "( " + namesArray[0]
                + " " + typesArray[0] + " PRIMARY KEY AUTOINCREMENT";

            for (int i = 1; i < namesArray.Length; i++)
            {
                cmdString += ", " + namesArray[i] + " " + typesArray[i];
            }

            cmdString += " ); ";
            Logger.Debug(LOGGER_TAG + "CreateTable string is " + cmdString);
            ExecuteCmd(cmdString, SQLiteExecuteType.ExecuteTypeNonQuery,
                CommandBehavior.Default);
        }

        /// <summary>
        /// Double-checked locking: the unlocked check skips the lock once the instance exists, and
        /// the second check inside the lock stops two first callers from each creating an instance.
        /// </summary>
        public static ContentSaveHelper GetInstance()
        {
            if (null == contentSaveHelper)
            {
                lock (contentSaveHelperLock)
                {
                    if (null == contentSaveHelper)
                    {
                        contentSaveHelper = new ContentSaveHelper();
                        Logger.Debug(LOGGER_TAG + "Create contentSaveHelper object successed!");
                    }
                }
            }

            return contentSaveHelper;
        }

        /// <summary>
        /// Returns true at once while a connection is open. The order of steps matters: the
        /// directories are validated and the file created before the connection opens, and the
        /// table must exist before GetMaxId, the delete and RecordHistroy run against it.
        /// </summary>
        public bool Init()
        {
            if (null != dbConnection)
            {
                return true;
            }

            if (!CreateDataBase())
            {
                Logger.Error(LOGGER_TAG + "CreateDataBase Failed ");
                return false;
            }
            
            try
            {
                string filePath = GetDbFileFullPath();
                dbConnection = new SQLiteConnection("Data Source=" + filePath);
                if (dbConnection == null)
                {
                    Logger.Error(LOGGER_TAG + "create SQLiteConnection failed!");
                    return false;
                }
                dbConnection.Open();
                Logger.Debug(LOGGER_TAG + "TransferStation Open DataBase Successed!");
            }
            catch (Exception e)
            {
                Logger.Error(LOGGER_TAG + "SQLiteConnection Failed " + e.ToString());
                return false;
            }

            CreateTable();
            // historyEndId becomes the sequence value at startup and marks the last row that
            // counts as history.
            historyEndId = GetMaxId();

            // Removes any row whose ID is above that boundary, so every row present after this
            // step is at or below historyEndId.
            string delCmd = "DELETE FROM " + dbTableName + " WHERE ID > " + historyEndId.ToString() + ";";
            Logger.Debug(LOGGER_TAG + " Delete invalid history cmd is " + delCmd);
            ExecuteCmd(delCmd, SQLiteExecuteType.ExecuteTypeNonQuery, CommandBehavior.Default);

            // 初始化清理老旧历史记录
            RecordHistroy();

            // 设定网络传输最大并发数，防止下载时出错
            ServicePointManager.MaxServicePoints = MAX_CONNECTION_NUM;
            // These ServicePointManager settings apply to the whole process, so they affect every
            // HTTP client in it. They raise the per-host connection limit, which otherwise would
            // cap how many image downloads from SaveHtmlEachSeg can run against one host at the
            // same time.
            ServicePointManager.DefaultConnectionLimit = MAX_CONNECTION_NUM;
            return true;
        }

        /// <summary>
        /// After this call, ExecuteCmd logs and returns null until Init runs again.
        /// </summary>
        public void UnInit()
        {
            Logger.Debug(LOGGER_TAG + "CloseConnection!");
            CloseConnection();
        }

        /// <summary>
        /// Returns the first row the query yields with an ID greater than id, or null when there is
        /// none. There is no ORDER BY, so "first" means the first row SQLite returns.
        /// </summary>
        private TableParam QueryNextItem(long id)
        {
            string cmdString = "SELECT * FROM " + dbTableName + " WHERE ID > " + id.ToString() + "";
            SQLiteDataReader reader = (SQLiteDataReader)ExecuteCmd(cmdString,
                SQLiteExecuteType.ExecuteTypeReader, CommandBehavior.Default);
            List<TableParam> result = GetSelectedTableInfo(reader, 1);
            if (result.Count <= 0)
            {
                return null;
            }

            return result[0];
        }

        /// <summary>
        /// Called after a row has been deleted. If that row was flagged as a group's first item,
        /// the next row returned after it inherits the flag, so the remaining rows still form a
        /// group. If that next row is already flagged, it starts its own group and nothing changes.
        /// Example: rows 5 (first), 6 and 7, with 5 deleted, leave row 6 with FIRST_ITEM_FLAG 1.
        /// </summary>
        private void ChangeFirstFlag(TableParam param)
        {
            if (0 == param.FirstItemFlag)
            {
                return;
            }

            TableParam nextParam = QueryNextItem(param.Id);
            if (null == nextParam)
            {
                Logger.Warn(LOGGER_TAG + " Query next item failed, id is " + param.Id);
                return;
            }
            if (0 == nextParam.FirstItemFlag)
            {
                string cmdString = "UPDATE " + dbTableName + " SET FIRST_ITEM_FLAG = 1";
                cmdString += " WHERE ID = " + nextParam.Id.ToString();
                ExecuteCmd(cmdString, SQLiteExecuteType.ExecuteTypeNonQuery, CommandBehavior.Default);
            }
        }

        /// <summary>
        /// Rewrites only TEXT_RSV1, with the newly protected LastWriteTime, for the row param.Id,
        /// inside its own transaction; the other columns are untouched.
        /// </summary>
        public void UpdateTEXT_RSV1(TableParam param)
        {
            if (null == dbConnection)
            {
                Logger.Error(LOGGER_TAG + "db connection is null, db init failed");
                return;
            }
            SQLiteTransaction tx = dbConnection.BeginTransaction();

            string cmdString = "UPDATE " + dbTableName + " SET TEXT_RSV1 = '" + EncryptDatabaseData(param.LastWriteTime);
            cmdString += "' WHERE ID = " + param.Id.ToString();
            ExecuteCmd(cmdString, SQLiteExecuteType.ExecuteTypeNonQuery, CommandBehavior.Default);

            tx.Commit();
        }

        /// <summary>
        /// With needEmpty false, the directory and everything under it are deleted. With needEmpty
        /// true, it is deleted only if it has no files or subdirectories. A missing directory is
        /// ignored. Only IOException is caught, so other exceptions reach the caller.
        /// </summary>
        private void DeleteDir(string dir, bool needEmpty)
        {
            try
            {
                if (Directory.Exists(dir))
                {
                    if (!needEmpty)
                    {
                        // 删除文件夹下所有内容，包括文件和子文件夹
                        DirectoryInfo dirInfo = new DirectoryInfo(dir);
                        if (null == dirInfo)
                        {
                            Logger.Error(LOGGER_TAG + " create dir info failed while delete dir");
                            return;
                        }

                        dirInfo.Delete(true);
                    }
                    else
                    {
                        // 判断文件夹是否为空，若不为空，不进行删除操作
                        if (Directory.GetDirectories(dir).Length == 0 && Directory.GetFiles(dir).Length == 0)
                        {
                            Directory.Delete(dir);
                        }
                    }
                }
            }
            catch (IOException e)
            {
                Logger.Error(LOGGER_TAG + "DeleteDir fail. result" + e.HResult);
                Logger.Debug(LOGGER_TAG + "DeleteDir fail. error" + e.Message);
            }
        }

        /// <summary>
        /// Missing files are ignored, and only IOException is caught.
        /// </summary>
        private void DeleteFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                try
                {
                    File.Delete(filePath);
                }
                catch (IOException e)
                {
                    Logger.Error(LOGGER_TAG + "DeleteFile fail. result" + e.HResult);
                    Logger.Debug(LOGGER_TAG + "DeleteFile fail. error" + e.Message);
                }
            }
        }

        /// <summary>
        /// Deletes the files a row points to, but only files whose path contains contentFileDir, so
        /// paths outside the content directory are left alone. SubImagePath holds '|'-separated
        /// paths, while SubTextPath and DataPath each hold a single path.
        /// </summary>
        private void RemoveSavedFile(TableParam param)
        {
            if (!string.IsNullOrEmpty(param.SubImagePath))
            {
                // A trailing '|' yields an empty last element, which File.Exists rejects.
                string[] subImgArray = param.SubImagePath.Split('|');
                foreach (string item in subImgArray)
                {
                    if (File.Exists(item))
                    {
                        string fullItemPath = Path.GetFullPath(item);
                        if (fullItemPath.Contains(contentFileDir))
                        {
                            DeleteFile(fullItemPath);
                        }
                    }
                }

                if (param.SubImagePath.Contains(contentFileDir))
                {
                    int indexCode = param.SubImagePath.LastIndexOf(@"\");
                    string delDir = param.SubImagePath.Substring(0, indexCode);
                    DeleteDir(delDir, true);
                }
            }

            if (!string.IsNullOrEmpty(param.SubTextPath)
                && param.SubTextPath.Contains(contentFileDir))
            {
                DeleteFile(param.SubTextPath);
            }

            // && binds tighter than ||, so this reads (DevType != 0 && DataType == 0) || DataType
            // != 0. That is true whenever DevType or DataType is non-zero, and only rows with both
            // values zero skip the DataPath cleanup.
            if (0 != param.DevType && 0 == param.DataType || 0 != param.DataType)
            {
                if (File.Exists(param.DataPath)
                    && param.DataPath.Contains(contentFileDir))
                {
                    DeleteFile(param.DataPath);
                }

                // The parent directory of DataPath is removed recursively when DataType is
                // non-zero, and otherwise only if it is empty.
                if (param.DataPath.Contains(contentFileDir))
                {
                    int indexWeb = param.DataPath.LastIndexOf(@"\");
                    string delWebDir = param.DataPath.Substring(0, indexWeb);
                    bool needEmpty = true;
                    if (0 != param.DataType)
                    {
                        needEmpty = false;
                    }
                    DeleteDir(delWebDir, needEmpty);
                }
            }
        }

        /// <summary>
        /// Deletes rows and their files in reverse list order inside a transaction. When a deleted
        /// row was a group's first item, the open transaction is committed before ChangeFirstFlag
        /// runs, so its query sees the deletion and its UPDATE runs outside any transaction. A new
        /// transaction is opened only if more IDs remain. IDs that no longer exist are logged and
        /// skipped.
        /// </summary>
        public void DeleteValueWithID(List<long> id)
        {
            int needCommitCnt = 0;
            if (null == dbConnection)
            {
                Logger.Error(LOGGER_TAG + "db connection is null, db init failed");
                return;
            }
            DbTransaction tx = dbConnection.BeginTransaction();
            // 倒序删除ID数据
            for (int i = id.Count - 1; i >= 0; i--)
            {
                TableParam param = QueryValue(id[i]);
                if (null == param)
                {
                    Logger.Error(LOGGER_TAG + "TransferStation query id:" + id[i] + " failed");
                    continue;
                }

                // Files are removed before the row, using the paths QueryValue decrypted.
                RemoveSavedFile(param);

                string cmdString = "DELETE FROM " + dbTableName + " WHERE ID = " + id[i].ToString() + ";";
                Logger.Debug(LOGGER_TAG + "DeleteValue cmd is " + cmdString);
                ExecuteCmd(cmdString, SQLiteExecuteType.ExecuteTypeNonQuery, CommandBehavior.Default);
                if (0 == param.FirstItemFlag)
                {
                    needCommitCnt++;
                }
                else
                {
                    tx.Commit();
                    tx = null;
                    ChangeFirstFlag(param);
                    if (i > 0)
                    {
                        tx = dbConnection.BeginTransaction();
                    }
                    needCommitCnt = 0;
                }
            }

            // tx is null here only when the row at index 0 was processed and was a first item,
            // since its transaction was already committed.
            if (null != tx)
            {
                tx.Commit();
            }
        }

        /// <summary>
        /// Finds the first flagged row after id, which marks where the following group begins. Null
        /// means the group starting at id runs to the end of the table.
        /// </summary>
        private TableParam QueryNextGroup(long id)
        {
            string cmdString = "SELECT * FROM " + dbTableName + " WHERE ID > " + id.ToString()
                + " AND FIRST_ITEM_FLAG = 1";
            SQLiteDataReader reader = (SQLiteDataReader)ExecuteCmd(cmdString,
                SQLiteExecuteType.ExecuteTypeReader, CommandBehavior.Default);
            List<TableParam> result = GetSelectedTableInfo(reader, 1);
            if (result.Count <= 0)
            {
                return null;
            }

            return result[0];
        }

        /// <summary>
        /// Each id is taken as the first row of a group. Rows from it up to, but not including, the
        /// next group's first row are deleted; for the last group, deletion runs to the end of the
        /// table. Example: with flagged rows 10 and 14, deleting group 10 removes IDs 10 to 13. The
        /// numeric directory named exactly after the group id is then removed recursively.
        /// </summary>
        public void DeleteGroup(List<long> groupID)
        {
            for (int i = 0; i < groupID.Count; i++)
            {
                // Unknown IDs are skipped; each check scans all IDs in the table.
                if (!IsIdValid(groupID[i]))
                {
                    continue;
                }
                string cmdString = "DELETE FROM " + dbTableName + " WHERE ID >= " + groupID[i];
                TableParam param = QueryNextGroup(groupID[i]);
                if (param != null)
                {
                    cmdString += " AND ID < " + param.Id.ToString();
                }

                Logger.Debug(LOGGER_TAG + " Delete Group cmd is " + cmdString);
                ExecuteCmd(cmdString, SQLiteExecuteType.ExecuteTypeNonQuery, CommandBehavior.Default);
                // If the content root is missing, the method returns, and any later IDs in the
                // list are not processed.
                DirectoryInfo root = new DirectoryInfo(contentFileDir);
                if (null == root)
                {
                    Logger.Error(LOGGER_TAG + " create dir info failed while delete group ");
                    return;
                }

                if (!root.Exists)
                {
                    return;
                }

                DirectoryInfo[] directs = root.GetDirectories();

                foreach (DirectoryInfo d in directs)
                {
                    long dirId;
                    // Only directory names that parse as numbers are treated as group directories,
                    // so others such as 'temp' are never touched.
                    if (long.TryParse(d.Name, out dirId))
                    {
                        if (dirId == groupID[i])
                        {
                            try
                            {
                                d.Delete(true);
                            }
                            catch (IOException e)
                            {
                                Logger.Error(LOGGER_TAG + "DeleteGroup fail. result" + e.HResult);
                                Logger.Debug(LOGGER_TAG + "DeleteGroup fail. error" + e.Message);
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With isDeleteHistory false, only rows added after Init (ID &gt; historyEndId) and
        /// numeric directories above that value are removed. With true, all rows and every numeric
        /// directory above 0 are removed; firstId stays 0 in that case so the directory comparison
        /// covers them all.
        /// </summary>
        public void DeleteAll(bool isDeleteHistory)
        {
            long firstId = 0;
            if (!isDeleteHistory)
            {
                string cmdString = "DELETE FROM " + dbTableName + " WHERE ID > "
                    + historyEndId.ToString() + ";";
                Logger.Debug(LOGGER_TAG + " Delete all cmd is " + cmdString);
                ExecuteCmd(cmdString, SQLiteExecuteType.ExecuteTypeNonQuery,
                    CommandBehavior.Default);
                firstId = historyEndId;
            }
            else
            {
                string cmdString = "DELETE FROM " + dbTableName + ";";
                Logger.Debug(LOGGER_TAG + " Delete all cmd is " + cmdString);
                ExecuteCmd(cmdString, SQLiteExecuteType.ExecuteTypeNonQuery,
                    CommandBehavior.Default);
            }

            DirectoryInfo root = new DirectoryInfo(contentFileDir);
            if (null == root)
            {
                Logger.Error(LOGGER_TAG + " create dir info failed while delete all data");
                return;
            }

            if (!root.Exists)
            {
                return;
            }

            DirectoryInfo[] directs = root.GetDirectories();

            foreach (DirectoryInfo d in directs)
            {
                long dirId;
                if (long.TryParse(d.Name, out dirId))
                {
                    if (dirId > firstId)
                    {
                        try
                        {
                            d.Delete(true);
                        }
                        catch (IOException e)
                        {
                            Logger.Error(LOGGER_TAG + "DeleteAll fail. result" + e.HResult);
                            Logger.Debug(LOGGER_TAG + "DeleteAll fail. error" + e.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the newest MAX_HISTORY_NUM groups, taking idList in the order SQLite returns it.
        /// Example: 53 flagged rows give num = 3, so everything with an ID below idList[3] is
        /// deleted, along with numeric directories below that ID. With 50 or fewer groups the
        /// method does nothing.
        /// </summary>
        public void RecordHistroy()
        {
            string cmdString = "SELECT ID FROM " + dbTableName + " WHERE FIRST_ITEM_FLAG = 1;";
            List<long> idList = GetAllID(cmdString);
            if (idList.Count <= MAX_HISTORY_NUM)
            {
                return;
            }

            int num = idList.Count - MAX_HISTORY_NUM;
            cmdString = "DELETE FROM " + dbTableName + " WHERE ID < " + idList[num].ToString() + ";";

            Logger.Debug(LOGGER_TAG + " Delete history cmd is " + cmdString);
            ExecuteCmd(cmdString, SQLiteExecuteType.ExecuteTypeNonQuery, CommandBehavior.Default);
            DirectoryInfo root = new DirectoryInfo(contentFileDir);
            if (null == root)
            {
                Logger.Error(LOGGER_TAG + " create dir info failed while record history");
                return;
            }

            if (!root.Exists)
            {
                return;
            }

            DirectoryInfo[] directs = root.GetDirectories();
            foreach (DirectoryInfo d in directs)
            {
                long dirId;
                if (long.TryParse(d.Name, out dirId))
                {
                    if (dirId < idList[num])
                    {
                        try
                        {
                            d.Delete(true);
                        }
                        catch (IOException e)
                        {
                            Logger.Error(LOGGER_TAG + "RecordHistroy fail. result" + e.HResult);
                            Logger.Debug(LOGGER_TAG + "RecordHistroy fail. error" + e.Message);
                        }
                    }
                }
            }
        }

        // 插入值返回ID
        public List<long> InsertVaule(List<TableParam> param)
        {
            // Inserts every param in one transaction and returns their new IDs in input order.
            // Null or empty input, or no connection, returns null rather than an empty list.
            if (null == param || param.Count < 1)
            {
                Logger.Error(LOGGER_TAG + "param is null or count is zero");
                return null;
            }

            List<long> rtId = new List<long>();
            if (null == rtId)
            {
                Logger.Error(LOGGER_TAG + "create id list failed while inserting value");
                return null;
            }

            if (null == dbConnection)
            {
                Logger.Error(LOGGER_TAG + "db connection is null, db init failed");
                return null;
            }
            DbTransaction tx = dbConnection.BeginTransaction();

            for (int i = 0; i < param.Count; i++)
            {
                // The statement becomes 'INSERT INTO content( <columns> ) VALUES (<values> )', and
                // AssembleInsertString supplies everything between the two outer parentheses.
                string UPDATECmd = "INSERT INTO " + dbTableName + "( ";
                string dataString = AssembleInsertString(param[i]);
                UPDATECmd += dataString;
                UPDATECmd += " )";
                Logger.Debug(LOGGER_TAG + "TransferStation Data Base Insert cmd is: " + UPDATECmd);
                ExecuteCmd(UPDATECmd, SQLiteExecuteType.ExecuteTypeNonQuery, CommandBehavior.Default);
                // Each ID is read back from SQLITE_SEQUENCE right after its insert on the same
                // connection, which gives the ID just assigned when the insert succeeded.
                long row = GetMaxId();
                rtId.Add(row);
            }
            tx.Commit();

            return rtId;
        }

        // 根据Id查询值
        public TableParam QueryValue(long id)
        {
            // Returns the row with exactly this ID, or null when none exists or the query fails.
            string cmdString = "SELECT * FROM " + dbTableName + " WHERE ID = " + id;
            SQLiteDataReader reader = (SQLiteDataReader)ExecuteCmd(cmdString,
                SQLiteExecuteType.ExecuteTypeReader, CommandBehavior.Default);
            List<TableParam> result = GetSelectedTableInfo(reader, 1);
            if (result.Count <= 0)
            {
                return null;
            }

            return result[0];
        }

        // 全表读
        public List<TableParam> ReadFullTable()
        {
            // Reads every row, capped at the current row count. There is no ORDER BY, so the order
            // is whatever SQLite returns.
            string cmdString = "SELECT * FROM " + dbTableName + ";";
            SQLiteDataReader reader = (SQLiteDataReader)ExecuteCmd(cmdString,
                SQLiteExecuteType.ExecuteTypeReader, CommandBehavior.Default);
            return GetSelectedTableInfo(reader, GetTableRowsNum(dbTableName));
        }

        // 获取历史记录，按时间顺序倒序排序
        public List<TableParam> GetHistoryTable(string sort = "DESC")
        {
            // Only 'ASC', in any case, selects ascending order. Any other value, null included,
            // gives 'DESC', so the caller's string never appears in the SQL.
            string order = "ASC".Equals(sort, StringComparison.OrdinalIgnoreCase) ? "ASC" : "DESC";
            // Covers only rows at or below historyEndId, that is, rows present when Init ran.
            string cmdString = "SELECT * FROM " + dbTableName + " WHERE ID <= " + 
                historyEndId.ToString() + " ORDER BY ID " + order + ";";
            Logger.Debug(LOGGER_TAG + "GetHistoryTable cmd is " + cmdString);
            SQLiteDataReader reader = (SQLiteDataReader)ExecuteCmd(cmdString,
                SQLiteExecuteType.ExecuteTypeReader, CommandBehavior.Default);
            return GetSelectedTableInfo(reader, GetTableRowsNum(dbTableName));
        }

        /// <summary>
        /// Returns contentFileDir\&lt;id&gt;, creating it if needed. An empty string means the root
        /// is missing or creation failed. The numeric name is what DeleteGroup, DeleteAll and
        /// RecordHistroy match against IDs.
        /// </summary>
        public string GetSaveFileDirectoryById(long id)
        {
            if (!Directory.Exists(contentFileDir))
            {
                Logger.Error(LOGGER_TAG + "content save path is not exists");
                return string.Empty;
            }

            string savePath = contentFileDir + "\\" + id.ToString();
            if (!Directory.Exists(savePath))
            {
                try
                {
                    Directory.CreateDirectory(savePath);
                    Logger.Debug(LOGGER_TAG + "Create transfer station DataBase directory Successed!");
                }
                catch (Exception e)
                {
                    Logger.Error(LOGGER_TAG + "TransferStation CreateDirectory failed. result"+ e.HResult);
                    Logger.Debug(LOGGER_TAG + "TransferStation CreateDirectory failed. error" + e.Message);
                    savePath = string.Empty;
                    return savePath;
                }
            }

            return savePath;
        }

        /// <summary>
        /// Uses the 'temp' subdirectory, which the ID-based cleanup methods skip because its name
        /// does not parse as a long.
        /// </summary>
        public string GetRemoteSaveFileDirectory()
        {
            if (!Directory.Exists(contentFileDir))
            {
                Logger.Error(LOGGER_TAG + "content save path is not exists");
                return string.Empty;
            }

            string savePath = contentFileDir + "\\temp";
            if (!Directory.Exists(savePath))
            {
                try
                {
                    Directory.CreateDirectory(savePath);
                    Logger.Warn(LOGGER_TAG + "Create transfer station DataBase directory Successed!");
                }
                catch (Exception e)
                {
                    Logger.Error(LOGGER_TAG + "TransferStation GetRemoteSaveFileDirectory failed. result" 
                        + e.HResult);
                    Logger.Debug(LOGGER_TAG + "TransferStation GetRemoteSaveFileDirectory failed. error" 
                        + e.Message);
                    savePath = string.Empty;
                    return savePath;
                }
            }

            return savePath;
        }

        // 获取该记录的存储路径，不存在则创建
        public string GetSaveFileDirectory()
        {
            // Predicts the next AUTOINCREMENT ID as the sequence value plus one, so files can be
            // placed in their record's directory before the row is inserted. Example: if
            // SQLITE_SEQUENCE holds 41, the directory is '42'. Any other insert made in between
            // would take that ID first.
            long nextId = GetMaxId() + 1;
            return GetSaveFileDirectoryById(nextId);
        }

        /// <summary>
        /// Runs on its own thread for each image. After a download produces a non-empty file, the
        /// image URL in the shared html is replaced by the local path under the lock, because
        /// several threads rewrite the same string. list[idx] is cleared when the download throws,
        /// leaves no file or an empty file, or the saved file fails UICommonTools.IsRealImage, and
        /// FilterInvalidPath later drops cleared slots. The html replacement happens before the
        /// image check, so it also stays for files that check then rejects.
        /// </summary>
        private void DownLoadImageFile(string imgUrl, string imagePath, ref string html,
            ref List<string> list, int idx)
        {
            using (WebClient webClient = new WebClient())
            {
                if (null == webClient)
                {
                    Logger.Error(LOGGER_TAG + "create web client Failed!");
                    return;
                }

                // Uses the system default proxy.
                webClient.Proxy = WebRequest.DefaultWebProxy;
                try
                {
                    webClient.DownloadFile(imgUrl, imagePath);
                    if (!File.Exists(imagePath))
                    {
                        list[idx] = string.Empty;
                        return;
                    }

                    FileInfo fileInfo = new FileInfo(imagePath);
                    if (null == fileInfo || 0 == fileInfo.Length)
                    {
                        list[idx] = string.Empty;
                        return;
                    }

                    lock (contentSaveHelperLock)
                    {
                        html = html.Replace(imgUrl, imagePath);
                    }

                    if (!UICommonTools.IsRealImage(imagePath))
                    {
                        list[idx] = string.Empty;
                    }
                }
                catch
                {
                    list[idx] = string.Empty;
                    Logger.Error(LOGGER_TAG + "download file Failed");
                }
            }
            return;
        }

        private string GetHtmlImgSuffix(string imgUrl)
        {
            int tmp = imgUrl.LastIndexOf(".");
            if (-1 == tmp || tmp < imgUrl.LastIndexOf(@"\") || tmp < imgUrl.LastIndexOf(@"/"))
            {
                Logger.Warn(LOGGER_TAG + "failed to get last index of '.'!");
                return ".png";
            }

            for (tmp = imgUrl.LastIndexOf(".") + 1; tmp < imgUrl.Length; tmp++)
            {
                if (!char.IsLetter(imgUrl[tmp]))
                {
                    break;
                }
            }

            if (tmp == imgUrl.LastIndexOf(".") + 1)
            {
                Logger.Warn(LOGGER_TAG + "the position of '.' is at the end!");
                return ".png";
            }

            return imgUrl.Substring(imgUrl.LastIndexOf("."), tmp - imgUrl.LastIndexOf("."));
        }

        /// <summary>
        /// For HTML with no plain &lt;img&gt; tags: each "v:imagedata" is replaced by "img width="
        /// followed by digits read after "width:". Searching starts at index 0, so a match at
        /// position 0 ends the loop. The width string is cleared for each match.
        /// </summary>
        private void ChangeImageInfo(ref string html)
        {
            string FLAG_WIDTH = "width:";
            string FLAG_V_IMAGE_DATA = "v:imagedata";
            int index = 0;
            string width = string.Empty;
            while (html.IndexOf(FLAG_V_IMAGE_DATA, index) > 0)
            {
                width = string.Empty;
                // The first 'width:' at or after index is used, even if it lies after the matched
                // v:imagedata, and digits are copied until the first non-digit. Example:
                // 'style="width:120pt"' gives width '120', and '<v:imagedata src=...' becomes
                // '<img width=120 src=...'.
                int widthStart = html.IndexOf(FLAG_WIDTH, index);
                int vImageStart = html.IndexOf(FLAG_V_IMAGE_DATA, index);
                if (widthStart > 0)
                {
                    widthStart += FLAG_WIDTH.Length;
                    for (int i = 0; i < vImageStart; i++)
                    {
                        if (html[widthStart + i] < '0' || html[widthStart + i] > '9')
                        {
                            break;
                        }
                        width += html[widthStart + i];
                    }
                }
                string sOld = "img width=" + width;
                html = html.Remove(vImageStart, FLAG_V_IMAGE_DATA.Length);
                html = html.Insert(vImageStart, sOld);
                
                // The next search resumes at the old offset plus the original tag length, measured
                // in the modified string, whose inserted text may be longer or shorter than what
                // it replaced.
                index = vImageStart + FLAG_V_IMAGE_DATA.Length;
            }
        }

        /// <summary>
        /// Returns matches of &lt;img&gt; or &lt;v:imagedata&gt; tags that have a src or
        /// data-imgurl attribute. Each match exposes the URL in the named group imgUrl, which is
        /// unquoted and stops at whitespace, a quote or an angle bracket. When html has no plain
        /// &lt;img src&gt;, ChangeImageInfo first rewrites the v:imagedata tags. The caller's html
        /// is updated through ref, so match positions refer to that rewritten string.
        /// </summary>
        private MatchCollection GetHtmlImgPathByRegex(ref string html)
        {
            string img = @"<img\b[^<>]*?" + @"\bsrc[\s]*=[\s]*[""']?" + @"[\s]*(?<imgUrl>[^\f\n\r\t\v""'<>]*)" +@"[^<>]*?/?[\s]*>";
            Regex reg = new Regex(img, RegexOptions.IgnoreCase);
            if (null == reg)
            {
                Logger.Error(LOGGER_TAG + " create regex failed!");
                return null;
            }
            
            if (reg.Matches(html).Count == 0)
            {
                ChangeImageInfo(ref html);
            }

            string imgInf = @"<(img|v:imagedata)\b[^<>]*?" + @"\b(data-imgurl|src)[\s]*=[\s]*[""']?" + @"[\s]*(?<imgUrl>[^\f\n\r\t\v""'<>]*)" + @"[^<>]*?/?[\s]*>";
            reg = new Regex(imgInf, RegexOptions.IgnoreCase);
            if (null == reg)
            {
                Logger.Error(LOGGER_TAG + " create regex failed!");
                return null;
            }

            return reg.Matches(html);
        }

        // 判断当前网页元素是否有图
        public bool CheckHtmlHasImage(string html)
        {
            // Unlike GetHtmlImgPathByRegex, this accepts only a src attribute and does not rewrite
            // the html.
            string img = @"<(img|v:imagedata)\b[^<>]*?" + @"\bsrc[\s]*=[\s]*[""']?" + @"[\s]*(?<imgUrl>[^\f\n\r\t\v""'<>]*)" + @"[^<>]*?/?[\s]*>";
            Regex reg = new Regex(img, RegexOptions.IgnoreCase);
            if (null == reg)
            {
                Logger.Error(LOGGER_TAG + " create regex failed!");
                return false;
            }

            return reg.Matches(html).Count > 0;
        }

        /// <summary>
        /// Turns the slice from textIdx up to endIdx into plain text: entities are decoded, script
        /// and style blocks removed, remaining tags stripped and whitespace-only lines dropped.
        /// textIdx advances to endIdx even when the text is empty or the write fails. fileIdx
        /// increments only when a file is written, which keeps it equal to the number of paths in
        /// SaveHtmlEachSeg's list. Returns the file path, or an empty string.
        /// </summary>
        private string SaveTextSeg(int endIdx, string savePath, ref int fileIdx, ref int textIdx, string htmlInfo)
        {
            string textInfo = htmlInfo.Substring(textIdx, endIdx - textIdx);
            textInfo = HttpUtility.HtmlDecode(textInfo);
            Regex regScript = new Regex(@"(\<script(.+?)\</script\>)|(\<style(.+?)\</style\>)",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            textInfo = regScript.Replace(textInfo, string.Empty);
            textInfo = Regex.Replace(textInfo, @"<[\s\S]*?>", string.Empty);
            string finalTextInfo = Regex.Replace(textInfo, @"^\s+$[\r\n]*", "", RegexOptions.Multiline);
            textIdx = endIdx;
            if (string.IsNullOrEmpty(finalTextInfo))
            {
                Logger.Warn(LOGGER_TAG + "text is empty, idx is " + fileIdx);
                return string.Empty;
            }

            // Files are named text_<local time to the second>_<fileIdx>.txt; fileIdx keeps names
            // from one call distinct within the same second.
            string textPath = savePath + "\\text_" + DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + fileIdx.ToString() + ".txt";
            try
            {
                File.WriteAllText(textPath, finalTextInfo);
            }
            catch
            {
                Logger.Error(LOGGER_TAG + "save text failed, idx is " + fileIdx);
                return string.Empty;
            }

            fileIdx++;

            return textPath;
        }

        /// <summary>
        /// Hands the matched URL back through imgUrl and builds
        /// img_&lt;timestamp&gt;_&lt;idx&gt;&lt;suffix&gt; under savePath. GetHtmlImgSuffix never
        /// returns an empty string, so a path is always produced.
        /// </summary>
        private string GetImageSavePath(Match match, string savePath, int idx, ref string imgUrl)
        {
            imgUrl = match.Groups["imgUrl"].Value;
            Logger.Debug(LOGGER_TAG + "url path is " + imgUrl);

            string imgSuffix = GetHtmlImgSuffix(imgUrl);
            if (string.IsNullOrEmpty(imgSuffix))
            {
                Logger.Error(LOGGER_TAG + "get suffix failed!");
                return string.Empty;
            }
            return savePath + "\\img_" + DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + idx.ToString() + imgSuffix;
        }

        /// <summary>
        /// Waits for every download thread, then builds two '|'-terminated strings from the slots
        /// left non-empty. allImagePath is overwritten only when at least one image survived;
        /// otherwise the caller's earlier value stays. The return value lists all surviving text
        /// and image paths in order. Example: ['t0.txt', 'i1.png', '', 't3.txt'] gives
        /// 't0.txt|i1.png|t3.txt|'.
        /// </summary>
        private string FilterInvalidPath(List<Thread> threadList,
            List<string> allPathList, ref string allImagePath)
        {
            int idx = 0;
            string retValue = string.Empty;
            string tmpImage = string.Empty;

            foreach (Thread t in threadList)
            {
                t.Join();

                int threadIdx;
                // Each thread's name holds the index of its image in allPathList, as set in
                // SaveHtmlEachSeg.
                if (int.TryParse(t.Name, out threadIdx))
                {
                    if (!string.IsNullOrEmpty(allPathList[threadIdx]))
                    {
                        tmpImage = tmpImage + allPathList[threadIdx] + "|";
                    }
                }
            }

            if (!string.IsNullOrEmpty(tmpImage))
            {
                allImagePath = tmpImage;
            }

            foreach (string str in allPathList)
            {
                if (!string.IsNullOrEmpty(allPathList[idx]))
                {
                    retValue = retValue + allPathList[idx] + "|";
                }

                idx++;
            }

            return retValue;
        }

        /// <summary>
        /// Splits the HTML between the '&lt;!--StartFrag' and '&lt;!--EndFrag' markers into
        /// alternating text files and images, in document order, and downloads each image on its
        /// own thread. Returns the '|'-terminated list of kept paths, sets allImagePath to the kept
        /// image paths, and replaces html with the version whose image URLs point to the local
        /// files. Returns an empty string when the regex cannot be built.
        /// </summary>
        public string SaveHtmlEachSeg(ref string html, ref string savePath, ref string allImagePath)
        {
            string allPath = string.Empty;
            string eachSegPath = string.Empty;
            string tmpHtml = html;
            MatchCollection match = GetHtmlImgPathByRegex(ref tmpHtml);
            if (null == match)
            {
                return allPath;
            }

            List<Thread> threadList = new List<Thread>();
            List<string> allPathList = new List<string>();
            if (null == threadList || null == allPathList)
            {
                Logger.Error(LOGGER_TAG + "create thread list or img path list failed!");
                return allPath;
            }

            string orgHtml = tmpHtml;
            int fileIdx = 0;
            // Text before the first image starts at the StartFrag marker, so anything ahead of it
            // is not saved. The marker itself is stripped as a tag.
            int textStartIdx = orgHtml.IndexOf("<!--StartFrag");

            if (match.Count > 0)
            {

                foreach (Match item in match)
                {
                    // Text up to this match's start becomes one file. textStartIdx then points at
                    // the image tag, which is stripped as markup from the next slice.
                    eachSegPath = SaveTextSeg(item.Index, savePath, ref fileIdx, ref textStartIdx, orgHtml);
                    if (!string.IsNullOrEmpty(eachSegPath))
                    {
                        allPathList.Add(eachSegPath);
                    }

                    string imgUrl = string.Empty;
                    // fileIdx here equals allPathList.Count, so idx is the position this image
                    // path takes in the next line and the slot its thread clears on failure.
                    // Example: if the preceding text was saved as slot 0, the image gets idx 1.
                    string imagePath = GetImageSavePath(item, savePath, fileIdx, ref imgUrl);
                    if (!string.IsNullOrEmpty(imagePath))
                    {
                        allPathList.Add(imagePath);
                        // Before the downloads finish, allImagePath is seeded with the first image
                        // path; FilterInvalidPath replaces it if any image survives.
                        if (string.IsNullOrEmpty(allImagePath))
                        {
                            allImagePath = imagePath + "|";
                        }
                        // A fresh copy for each iteration, so each lambda captures its own index.
                        // tmpHtml and allPathList are captured as shared variables, and the
                        // threads write into them.
                        int idx = fileIdx;
                        Thread t = new Thread(() => DownLoadImageFile(imgUrl, imagePath,
                            ref tmpHtml, ref allPathList, idx));
                        if (null == t)
                        {
                            Logger.Error(LOGGER_TAG + "create thread failed!");
                            continue;
                        }
                        t.Name = idx.ToString();
                        t.Start();
                        threadList.Add(t);
                        fileIdx++;
                    }
                }
            }

            // The tail after the last image, up to the EndFrag marker, becomes the final text
            // file.
            eachSegPath = SaveTextSeg(orgHtml.IndexOf("<!--EndFrag"), savePath,
                ref fileIdx, ref textStartIdx, orgHtml);
            if (!string.IsNullOrEmpty(eachSegPath))
            {
                allPathList.Add(eachSegPath);
            }
            allPath = FilterInvalidPath(threadList, allPathList, ref allImagePath);

            // The returned html carries the URL-to-path replacements and any v:imagedata rewrite.
            html = tmpHtml;
            return allPath;
        }

        /// <summary>
        /// Normalizes filePath in place with Path.GetFullPath, then requires that it exists as a
        /// file or directory and contains contentFileDir followed by a backslash. id is only
        /// checked to be non-negative. Segments such as '..' are resolved before the containment
        /// test.
        /// </summary>
        public bool CheckFilePathIsValid(long id, ref string filePath)
        {
            if (id < 0)
            {
                Logger.Error(LOGGER_TAG + "history id is invalid!");
                return false;
            }

            try
            {
                filePath = Path.GetFullPath(filePath);
            }
            catch
            {
                Logger.Error(LOGGER_TAG + "get full path failed while check path!");
                return false;
            }
            
            string validPath = contentFileDir + "\\";
            if ((!File.Exists(filePath) && !Directory.Exists(filePath)) || !filePath.Contains(validPath))
            {
                Logger.Error(LOGGER_TAG + "file path or id has been changed!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Applies the same normalization and containment test as CheckFilePathIsValid but does not
        /// require the path to exist.
        /// </summary>
        public bool CheckFileDirIsValid(long id, ref string filePath)
        {
            if (id < 0)
            {
                Logger.Error(LOGGER_TAG + "history id is invalid!");
                return false;
            }

            try
            {
                filePath = Path.GetFullPath(filePath);
            }
            catch
            {
                Logger.Error(LOGGER_TAG + "get full path failed while check path!");
                return false;
            }

            string validPath = contentFileDir + "\\";
            if (!filePath.Contains(validPath))
            {
                Logger.Error(LOGGER_TAG + "file dir is invalid!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// One row in memory. Path fields hold plain text here and are protected only when written
        /// by AssembleInsertString or UpdateTEXT_RSV1. LastWriteTime maps to TEXT_RSV1, and Id is
        /// assigned by SQLite and ignored on insert.
        /// </summary>
        public class TableParam
        {
            public long Id { get; set; }

            public int DevType { get; set; }

            /// <summary>
            /// 1 marks the first row of a group, as read by ChangeFirstFlag, QueryNextGroup and
            /// RecordHistroy.
            /// </summary>
            public int FirstItemFlag { get; set; }

            public int DataType { get; set; }

            public string DataPath { get; set; } = string.Empty;

            /// <summary>
            /// RemoveSavedFile splits this value on '|'.
            /// </summary>
            public string SubImagePath { get; set; } = string.Empty;

            public string SubTextPath { get; set; } = string.Empty;

            public string EachSegPath { get; set; } = string.Empty;

            public string LastWriteTime { get; set; } = string.Empty;
        }
    }
}
