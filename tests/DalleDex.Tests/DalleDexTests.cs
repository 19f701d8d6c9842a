/*
 * Tests ContentSaveHelper, the SQLite history of dropped file groups, together with the device
 * sending in IPCHelper, an embedded resource, and the encrypted file helpers in CommonTools. Each
 * test opens the store on a fresh temporary root through TRANSFERSTATION_DIR. OpenStore performs
 * the init steps through reflection and records the highest existing id in historyEndId. Calling
 * OpenStore again with the same root acts as a new run: the tests expect rows from before the
 * reopen to count as history.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using DalleDex.Common;
using Xunit;

// The store is a single instance over the stand-in's folders, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalleDex.Tests
{
    public class DalleDexTests
    {
        /// <summary>
        /// Only builds the path; the folder is not created here.
        /// </summary>
        private static string NewRoot()
        {
            return Path.Combine(Path.GetTempPath(), "dalledex-tests-" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Opens the history store as ContentSaveHelper.Init does, on the folders the native stand-in hands
        /// out under root. Init's own folder check wants "TransferStation\&lt;user&gt;" with a backslash, which
        /// no full path has on Linux, so its later steps are run here one by one.
        /// </summary>
        private static ContentSaveHelper OpenStore(string root = null)
        {
            // Without a root, each call gets a fresh empty one; passing the same root reopens the
            // same database.
            root = root ?? NewRoot();
            Environment.SetEnvironmentVariable("TRANSFERSTATION_DIR", root);
            ContentSaveHelper store = ContentSaveHelper.GetInstance();
            // Releases the previous test's connection before its fields are replaced.
            store.UnInit();
            // The store leaves its readers to the collector; they hold the file until collected, which a
            // new run, being a new process, never sees.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // Both folders come from IPCHelper after TRANSFERSTATION_DIR is set above, so they lie
            // under root.
            string dbDir = IPCHelper.GetInstance().GetSaveDbPath();
            // Static fields take a null target.
            SetField(null, "dataBaseFileDir", dbDir);
            SetField(null, "contentFileDir", IPCHelper.GetInstance().GetSaveFilePath());
            // Opening the connection creates transferStation.db if it does not exist.
            SQLiteConnection connection = new SQLiteConnection("Data Source=" + Path.Combine(dbDir, "transferStation.db"));
            connection.Open();
            SetField(store, "dbConnection", connection);
            // CreateTable runs before GetMaxId, so the query finds a table even in a new file.
            Call(store, "CreateTable");
            // The highest id at open becomes historyEndId; rows up to it belong to earlier runs.
            SetField(store, "historyEndId", Call(store, "GetMaxId"));
            return store;
        }

        private static void SetField(object target, string name, object value)
        {
            // The flags cover both static and instance fields, so one helper sets either kind.
            typeof(ContentSaveHelper).GetField(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance)
                .SetValue(target, value);
        }

        private static object Call(ContentSaveHelper store, string name)
        {
            return typeof(ContentSaveHelper).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(store, null);
        }

        private static ContentSaveHelper.TableParam FileRow(string path, int firstItemFlag)
        {
            // FirstItemFlag 1 marks a group's first row and 0 marks each following row.
            return new ContentSaveHelper.TableParam { DataPath = path, FirstItemFlag = firstItemFlag, LastWriteTime = "2026-12-13 10:00:00" };
        }

        [Fact]
        public void DroppedGroupIsStoredEncryptedAndReadBack()
        {
            ContentSaveHelper store = OpenStore();
            // InsertVaule returns the new ids in insertion order.
            List<long> ids = store.InsertVaule(new List<ContentSaveHelper.TableParam>
            {
                FileRow("/data/a.txt", 1), FileRow("/data/b.txt", 0)
            });

            List<ContentSaveHelper.TableParam> rows = store.ReadFullTable();

            Assert.Equal(ids, rows.Select(row => row.Id));
            Assert.Equal(new[] { "/data/a.txt", "/data/b.txt" }, rows.Select(row => row.DataPath));
            Assert.Equal(new[] { 1, 0 }, rows.Select(row => row.FirstItemFlag));
            Assert.Equal("2026-12-13 10:00:00", rows[1].LastWriteTime);
            string dbFile = Path.Combine(IPCHelper.GetInstance().GetSaveDbPath(), "transferStation.db");
            // The connection is closed before the file is read as text.
            store.UnInit();
            // The plain path must not appear anywhere in the file, so the stored value is
            // encrypted.
            Assert.DoesNotContain("/data/a.txt", File.ReadAllText(dbFile));
        }

        [Fact]
        public void DeletingAGroupHeadMakesTheNextRowTheHead()
        {
            ContentSaveHelper store = OpenStore();
            List<long> ids = store.InsertVaule(new List<ContentSaveHelper.TableParam>
            {
                FileRow("/data/a.txt", 1), FileRow("/data/b.txt", 0), FileRow("/data/c.txt", 0)
            });

            // Deleting a group's head is expected to promote the next row to head, while the third
            // row stays 0.
            store.DeleteValueWithID(new List<long> { ids[0] });

            Assert.Null(store.QueryValue(ids[0]));
            Assert.Equal(1, store.QueryValue(ids[1]).FirstItemFlag);
            Assert.Equal(0, store.QueryValue(ids[2]).FirstItemFlag);
        }

        [Fact]
        public void DeletionsAfterAnIdThatIsGoneAreKept()
        {
            string root = NewRoot();
            ContentSaveHelper store = OpenStore(root);
            long id = store.InsertVaule(new List<ContentSaveHelper.TableParam> { FileRow("/data/a.txt", 1) })[0];

            // Deletes an id that was never inserted, then the real one; the reopen checks that the
            // real delete persisted.
            store.DeleteValueWithID(new List<long> { id + 1 });
            store.DeleteValueWithID(new List<long> { id });
            store = OpenStore(root);

            Assert.Null(store.QueryValue(id));
        }

        [Fact]
        public void HistoryKeepsTheNewestFiftyGroups()
        {
            ContentSaveHelper store = OpenStore();
            List<long> ids = new List<long>();
            // Inserts three more single-row groups than MAX_HISTORY_NUM, so trimming must drop
            // exactly the three oldest ids.
            for (int i = 0; i < ContentSaveHelper.MAX_HISTORY_NUM + 3; i++)
            {
                ids.AddRange(store.InsertVaule(new List<ContentSaveHelper.TableParam> { FileRow("/data/" + i, 1) }));
            }

            store.RecordHistroy();

            Assert.Equal(ids.Skip(3), store.ReadFullTable().Select(row => row.Id));
        }

        /// <summary>
        /// Delete all with the history shown (DeleteAllItem passes IsOpenHistory) also drops earlier runs.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ClearingARunKeepsTheHistoryOfEarlierRunsUnlessItIsShown(bool historyShown)
        {
            string root = NewRoot();
            ContentSaveHelper store = OpenStore(root);
            long earlier = store.InsertVaule(new List<ContentSaveHelper.TableParam> { FileRow("/data/a.txt", 1) })[0];
            // Folder holding the earlier run's files, which later exists only if history was kept.
            string earlierDir = store.GetSaveFileDirectoryById(earlier);
            store = OpenStore(root);
            // The current run's folder, which is expected to be removed in both cases.
            string currentDir = store.GetSaveFileDirectory();
            store.InsertVaule(new List<ContentSaveHelper.TableParam> { FileRow("/data/b.txt", 1) });

            Assert.Equal(new[] { earlier }, store.GetHistoryTable().Select(row => row.Id));
            // true also deletes the earlier run's rows and folder, while false keeps them.
            store.DeleteAll(historyShown);

            Assert.Equal(historyShown ? new long[0] : new[] { earlier }, store.ReadFullTable().Select(row => row.Id));
            Assert.Equal(!historyShown, Directory.Exists(earlierDir));
            Assert.False(Directory.Exists(currentDir));
        }

        [Fact]
        public void SendToAPickedDeviceNamesThePathsTypeAndDevice()
        {
            // Trace file in its own new folder, so only this test's calls are in it.
            string trace = Path.Combine(Directory.CreateDirectory(NewRoot()).FullName, "trace.txt");
            Environment.SetEnvironmentVariable("STANDIN_TRACE", trace);
            // Two devices, each given as "id,name,number" and separated by ";".
            Environment.SetEnvironmentVariable("TRANSFERSTATION_DEVICES", "phone-1,My phone,0;pad-7,My pad,1");
            // The window's device handler needs WPF; the devices are converted as it converts them.
            MethodInfo convert = typeof(IPCHelper).GetMethod("ConvertPtr2DeviceInfo", BindingFlags.NonPublic | BindingFlags.Instance);
            List<DeviceModel> devices = new List<DeviceModel>();
            // Converts each entry the callback receives into a DeviceModel, keeping the order
            // given.
            IPCHelper.WndShowDeviceCallback onDevices = list =>
            {
                for (int i = 0; i < list.deviceCount; i++)
                {
                    devices.Add((DeviceModel)convert.Invoke(IPCHelper.GetInstance(), new object[] { list.devices[i] }));
                }
            };
            IPCHelper.RegisterWndShowDeviceCallback(onDevices);
            // The test reads devices right after this call, so the callback is expected to have
            // run by then.
            IPCHelper.GetInstance().SendDeviceIdGetToFilesystem();
            // Keeps the delegate reachable until after the call that invokes it.
            GC.KeepAlive(onDevices);

            // devices[1] is the second device, with id "pad-7".
            IPCHelper.GetInstance().SendFilesToDevice(new List<string> { "/data/a.txt", "/data/b.png" }, FileTypeEnum.DOC, devices[1].DeviceId);

            Assert.Equal(new[] { "My phone", "My pad" }, devices.Select(device => device.DeviceName));
            // The expected trace line joins the paths with ">>", then gives the type value and,
            // after "///", the device id.
            Assert.Contains("TransferStationUITrans.SendFileInfoAllToFilesystem(/data/a.txt>>/data/b.png>>0///pad-7)", File.ReadAllLines(trace));
        }

        [Fact]
        public void TheTileMenuImageIsBuiltIn()
        {
            // WPF compiles XAML-referenced resources into "<assembly>.g.resources" with lower-case
            // keys.
            Assert.Contains("resources/images/2x/ic_card_menu@2x.png", ResourceKeys(typeof(IPCHelper).Assembly, "DalleDex.g.resources"));
        }

        internal static List<string> ResourceKeys(Assembly assembly, string name)
        {
            using (Stream stream = assembly.GetManifestResourceStream(name))
            using (ResourceReader reader = new ResourceReader(stream))
            {
                // The reader enumerates DictionaryEntry pairs; only their keys are kept.
                return reader.Cast<DictionaryEntry>().Select(entry => (string)entry.Key).ToList();
            }
        }

        [Fact]
        public void SavedHtmlIsEncryptedOnDisk()
        {
            string path = Path.Combine(Directory.CreateDirectory(NewRoot()).FullName, "html_1.txt");
            string html = "<p>hello</p>";

            CommonTools.WriteEncryptedData(html, path);

            // The written file must not contain the text in plain form, and DecryptContent must
            // return it unchanged.
            Assert.DoesNotContain("hello", File.ReadAllText(path));
            Assert.Equal(html, CommonTools.DecryptContent(path));
        }

        [Fact]
        public void SavingTextIntoAFolderThatIsGoneDoesNotThrow()
        {
            // NewRoot does not create the folder, so the target's directory is missing.
            string path = Path.Combine(NewRoot(), "html_1.txt");

            CommonTools.WriteEncryptedData("<p>hello</p>", path);

            // The write must neither throw nor create the file.
            Assert.False(File.Exists(path));
        }

        [Theory]
        [InlineData("<p>text</p><img src=\"http://a/b.png\">", true)]
        [InlineData("<v:imagedata src=\"file:///c/d.jpg\"/>", true)]
        [InlineData("<p>text only</p>", false)]
        public void HtmlWithoutTextIsKeptOnlyWithAnImage(string html, bool hasImage)
        {
            // An img tag or a VML v:imagedata element counts as an image; text alone does not.
            Assert.Equal(hasImage, ContentSaveHelper.GetInstance().CheckHtmlHasImage(html));
        }
    }
}
