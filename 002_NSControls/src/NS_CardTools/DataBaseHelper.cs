/*
 * Persists lists of objects as JSON entries in a single file and reads back the newest ones for
 * the current user. Every operation takes sm_locker, loads the whole file, changes the list in
 * memory and writes it all back, so calls from different threads in this process run one at a
 * time. The same lock also guards creation of the singleton. Entries are tagged with the class's
 * full name and the user id that IPC_Base.GetCurrentUserId returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace NS_CardTools
{
    /// <summary>
    /// Card data cache kept in one JSON file under the launcher's root folder; entries belong to
    /// the user logged in when they were written and are keyed by class and keyword.
    /// </summary>
    public class DataBaseHelper : IDataBaseHelper
    {
        private class DBEntry
        {
            public DateTime CreatedTime;
            public string className;
            public string jsonValue;
            public string userid;
            public string KeyWord;
        }

        private const string DbFileName = "cardCache.json";
        private static DataBaseHelper sm_instance = null;
        private static readonly object sm_locker = new object();

        public static DataBaseHelper GetInstance()
        {
            lock (sm_locker)
            {
                if (sm_instance == null)
                {
                    sm_instance = new DataBaseHelper();
                }
                return sm_instance;
            }
        }

        private string DbPath
        {
            // The file name is appended to the root directory with no separator added.
            get { return GlobalTools.GetRootDir() + DbFileName; }
        }

        public void Objects2DB<T>(List<T> objs, string key = null)
        {
            if (objs == null)
            {
                return;
            }
            lock (sm_locker)
            {
                List<DBEntry> entries = Load();
                string userId = IPC_Base.GetCurrentUserId();
                string className = typeof(T).FullName;
                foreach (T obj in objs)
                {
                    // An entry whose keyword is null is only appended, so without a key the same
                    // class gathers one entry per object per call. With a key, any earlier entry
                    // with the same class, user and keyword is replaced. Within one list, the last
                    // object with a given keyword wins.
                    string keyWord = GetKeyWord(obj, key);
                    if (keyWord != null)
                    {
                        entries.RemoveAll(o => o.className == className && o.userid == userId && o.KeyWord == keyWord);
                    }
                    entries.Add(new DBEntry
                    {
                        CreatedTime = DateTime.Now,
                        className = className,
                        jsonValue = JsonConvert.SerializeObject(obj),
                        userid = userId,
                        KeyWord = keyWord
                    });
                }
                Save(entries);
            }
        }

        /// <summary>
        /// The newest entries of class T for the current user, at most list of them, each with its
        /// object rebuilt from the stored JSON.
        /// </summary>
        public List<DBdata> DB2Objects<T>(int list = 1)
        {
            lock (sm_locker)
            {
                string userId = IPC_Base.GetCurrentUserId();
                string className = typeof(T).FullName;
                List<DBdata> result = new List<DBdata>();
                // Sorted newest first by CreatedTime and cut to list entries; a list of 0 or less
                // gives an empty result.
                foreach (DBEntry entry in Load().Where(o => o.className == className && o.userid == userId)
                    .OrderByDescending(o => o.CreatedTime).Take(list))
                {
                    DBdata data = new DBdata
                    {
                        CreatedTime = entry.CreatedTime,
                        className = entry.className,
                        jsonValue = entry.jsonValue,
                        userid = entry.userid,
                        KeyWord = entry.KeyWord
                    };
                    // An entry whose JSON does not parse into T is still returned, with its obj
                    // left unset.
                    try
                    {
                        data.obj = JsonConvert.DeserializeObject<T>(entry.jsonValue);
                    }
                    catch (Exception ex)
                    {
                        Log.sm_log.Error("DB2Objects parse failed: " + ex.Message);
                    }
                    result.Add(data);
                }
                return result;
            }
        }

        public void ClearCurrentUserData()
        {
            lock (sm_locker)
            {
                string userId = IPC_Base.GetCurrentUserId();
                List<DBEntry> entries = Load();
                // The file is rewritten only when some entry belonged to this user.
                if (entries.RemoveAll(o => o.userid == userId) > 0)
                {
                    Save(entries);
                }
            }
        }

        private static string GetKeyWord(object obj, string key)
        {
            if (obj == null || string.IsNullOrEmpty(key))
            {
                return null;
            }
            Type type = obj.GetType();
            // A public instance property named key is tried first, then a public field. The
            // value's ToString becomes the keyword; a missing member or a null value gives null.
            PropertyInfo property = type.GetProperty(key);
            if (property != null)
            {
                return property.GetValue(obj)?.ToString();
            }
            FieldInfo field = type.GetField(key);
            return field?.GetValue(obj)?.ToString();
        }

        private List<DBEntry> Load()
        {
            try
            {
                if (File.Exists(DbPath))
                {
                    // A missing file, a file holding JSON null and an unreadable file all yield an
                    // empty list.
                    return JsonConvert.DeserializeObject<List<DBEntry>>(File.ReadAllText(DbPath)) ?? new List<DBEntry>();
                }
            }
            catch (Exception ex)
            {
                Log.sm_log.Error("card cache unreadable: " + ex.Message);
            }
            return new List<DBEntry>();
        }

        private void Save(List<DBEntry> entries)
        {
            try
            {
                File.WriteAllText(DbPath, JsonConvert.SerializeObject(entries));
            }
            catch (Exception ex)
            {
                Log.sm_log.Error("card cache not saved: " + ex.Message);
            }
        }
    }
}
