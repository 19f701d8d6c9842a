/*
 * Turns content dragged into the window, or handed in as a ready list, into saved database rows
 * and list items, and turns stored rows back into items. DragEnter picks one data format by
 * priority and keeps the event. DragOver answers from the flag DragEnter set. Drop reads the kept
 * event into the shared commonFileInfoList, applies the limits, saves the batch through a
 * SaveDrag* method found by reflection, then adds the items and reports the result. Because the
 * instance from GetInstance keeps the event, format and list between calls, DragEnter has to
 * precede Drop for dragged data. TransTableInfo works the other way: it checks a stored row's
 * files and deletes rows that fail.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TransferStation.Models;

namespace DalleDex.Common
{
    public class DragEventControl
    {
        /// <summary>
        /// Holds the object returned by GetInstance. All the drag state below lives on it, so every
        /// caller that shares the instance shares one pending drag.
        /// </summary>
        private static DragEventControl instance;
        /// <summary>
        /// Guards the pending-drag fields across DragEnter, SetQuickAccessData, the checking and
        /// saving part of Drop, and RevievedFileInfoToAddItem.
        /// </summary>
        private object locker = new object();
        private const int HALF_VALUE = 2;
        /// <summary>
        /// Data format chosen by DragEnter. GetDragInData uses it to pick the reader, and
        /// SaveDragInData uses it to decide whether saving runs on a worker thread. It is empty
        /// when no format was chosen.
        /// </summary>
        private string format = string.Empty;
        /// <summary>
        /// Set by DragEnter and DragOver. It is true while the current drag carries an accepted
        /// format and false after DragOver refuses the drag.
        /// </summary>
        public bool canDrop = true;
        /// <summary>
        /// The batch waiting to be added. The Drag*Enter readers build it, or SetQuickAccessData
        /// passes it in, and the SaveDrag* methods rewrite it. It goes back to null after Drop or
        /// whenever a step fails, and null means there is nothing to add.
        /// </summary>
        public List<CommonFileInfo> commonFileInfoList;
        /// <summary>
        /// Event kept from DragEnter so Drop can read the data later. It is null when the drag was
        /// refused, when reading failed, or when the batch came from SetQuickAccessData.
        /// </summary>
        private DragEventArgs dragEvent;
        /// <summary>
        /// True once DragEnter has found a supported format. DragOver and GetDragInData both depend
        /// on it, and Drop clears it.
        /// </summary>
        private bool displayFlag;

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static DragEventControl GetInstance()
        {
            if (instance == null)
            {
                instance = new DragEventControl();
            }

            return instance;
        }

        public void DragEnter(DragEventArgs e)
        {
	    Logger.Debug("[TransferStation] DragEnter start");            
            lock (locker)
            {
                // While a file is being dragged out, the call returns before any state is reset,
                // so the earlier flags, format and event stay as they were.
                if (GlobalStateManager.GetInstance().IsFileDraggingOut)
                {
		    Logger.Debug("[TransferStation] DragEnter return");
                    return;
                }
                // Resetting here means every refusal below leaves displayFlag false, so DragOver
                // then shows no drop effect.
                canDrop = true;
                displayFlag = false;
                format = string.Empty;
                // A payload in this custom format is decoded as Unicode text. If it equals
                // "devicecast", the pending list is cleared and the drag is refused; displayFlag
                // stays false, so DragOver rejects it too.
                if (e.Data.GetDataPresent("HwMultiscreenDataSource"))
                {
                    MemoryStream memoryStream = (MemoryStream)e.Data.GetData("HwMultiscreenDataSource");
                    string keyValue = Encoding.Unicode.GetString(memoryStream.ToArray());
                    if (!string.IsNullOrEmpty(keyValue) && keyValue.Equals("devicecast"))
                    {
                        commonFileInfoList = null;
                        Logger.Error("[TransferStation] input data is forbidden");
                        return;
                    }
                }
                // The event is stored before the format tests so that the readers can use it at
                // drop time.
                dragEvent = e;
                try
                {
                    // A string payload gets the copy effect at once. DragOver sets the effect
                    // again on every move.
                    if (e.Data.GetDataPresent("System.String"))
                    {
                        e.Effects = DragDropEffects.Copy;
                    }

                    // Formats are tried in this order and only the first one present is used. For
                    // example, a drag carrying both a file list and text is handled as files.
                    if (e.Data.GetDataPresent(DataFormats.FileDrop))
                    {
                        displayFlag = true;
                        format = DataFormats.FileDrop;
                    }
                    else if (e.Data.GetDataPresent(DataFormats.Html))
                    {
                        displayFlag = true;
                        format = DataFormats.Html;
                    }
                    else if (e.Data.GetDataPresent(DataFormats.Text))
                    {
                        displayFlag = true;
                        format = DataFormats.Text;
                    }
                    else if (e.Data.GetDataPresent(DataFormats.EnhancedMetafile))
                    {
                        displayFlag = true;
                        format = DataFormats.EnhancedMetafile;
                        // For a metafile drag the bitmap is read now, during enter. GetDragInData
                        // has no branch for this format, so Drop works on the list built here.
                        DragImageEnter(dragEvent);
                    }
                    else
                    {
                        // No supported format: the event is released and the drag is marked
                        // handled with no effect.
                        dragEvent = null;
                        e.Handled = true;
                        e.Effects = DragDropEffects.None;
                    }
                }
                catch
                {
                    // After a failure the event is released, so GetDragInData reads nothing at
                    // drop time.
                    dragEvent = null;
                    Logger.Error("[TransferStation] DragEnter failed");
                }
            }
        }

        /**
         * @Description: drag over event
         * @param  DragEventArgs e
         * @return
         * @lastedit
         */
        public void DragOver(DragEventArgs e)
        {
            // Answers each drag-over only from displayFlag, which DragEnter set. No data is read
            // here and no lock is taken.
            if (!displayFlag)
            {
                e.Handled = true;
                e.Effects = DragDropEffects.None;
                canDrop = false;
                return;
            }
            e.Effects = DragDropEffects.Copy;
            canDrop = true;
            
            return;
        }

        /**
        * @Description: sets the quick access data.
        * @param  fileInfoList
        * @return
        * @lastedit
        */
        public void SetQuickAccessData(List<CommonFileInfo> fileInfoList)
        {
            // Skips drag reading. With dragEvent null, GetDragInData does nothing inside Drop, so
            // the given list goes straight to the limit checks and saving, and Drop's result text
            // is shown as a toast.
            Logger.Debug("[TransferStation] Quick access start");
            lock (locker)
            {
                dragEvent = null;
                commonFileInfoList = fileInfoList;
            }
            MainWindow.GetInstance().ShowToastTip(Drop(OperationType.QUICK));
        }
        
        private void GetDragInData()
        {
            // Reads nothing unless DragEnter chose a format and still holds the event. Each reader
            // replaces commonFileInfoList with a new batch or with null.
            if (displayFlag && (dragEvent != null))
            {
                try
                {
                    // There is no metafile branch because DragImageEnter already built that batch
                    // during DragEnter.
                    if (format == DataFormats.FileDrop)
                    {
                        DragFileEnter(dragEvent);
                    }
                    else if (format == DataFormats.Html)
                    {
                        DragHtmlEnter(dragEvent);
                    }
                    else if (format == DataFormats.Text)
                    {
                        DragTextEnter(dragEvent);
                    }
                }
                catch
                {
                    // An exception here, such as a cast of a payload of an unexpected type, is
                    // only logged. The list keeps whatever the reader had set before it threw.
                    Logger.Error("GetDragInData Failed");
                }
            }
        }
        private void SaveDragInData()
        {
            // Image content is saved on the calling thread. Every other type is saved on a new
            // thread that is joined at once, so in both cases saving is complete when this method
            // returns.
            if (format == DataFormats.EnhancedMetafile)
            {
                SaveDragContent();
            }
            else
            {
                Thread mythread = new System.Threading.Thread(delegate ()
                {
                    SaveDragContent();
                });
                if (mythread == null)
                {
                    commonFileInfoList = null;
                    Logger.Error("create save thread failed!");
                }
                else
                {
                    mythread.Start();
                    mythread.Join();
                }
            }
        }
        public string Drop(OperationType dropType)
        {
            // Runs the drop in a fixed order: read the kept event on a joined worker thread, then,
            // under the lock, apply the limits, save, and add the items. Returns an empty string
            // on success or when there was nothing to add; otherwise it returns a localized tip
            // text.
            Logger.Debug("[TransferStation] Drop start");
            Thread mythread = new System.Threading.Thread(delegate ()
            {
                GetDragInData();
            });
            if (mythread == null)
            {
                Logger.Error("create thread failed!");
            }
            else
            {
                mythread.Start();
                mythread.Join();
            }
            // The lock is taken only after reading has finished. The limit checks therefore see
            // the batch the reader produced.
            lock (locker)
            {
                // Clearing these means a second Drop without a new DragEnter reads nothing.
                displayFlag = false;
                dragEvent = null;
                // Null covers a refused drag, a failed read and a drop where nothing existed. No
                // tip and no report are produced.
                if (commonFileInfoList == null)
                {
                    return "";
                }
                // This limit counts only items already in the list. With 15 present, any drop is
                // refused and reported with 4; with 14 present, a batch of 3 still passes this
                // check.
                if (MainControl.Instance().ListItem.Count >= 15)
                {
                    DataReporter.GetInstance().RecordDragData(dropType, 4, DeviceType.PC, commonFileInfoList);
                    Logger.Error("[Drop] ListItem Count Exceeds the maximum");
                    commonFileInfoList = null;
                    return UITools.GetResourceValue("TRANSFERSTATION_TIPS_STATION_HAS_REACHED_THE_UPPER_LIMIT").ToString();
                }
                // One batch may hold at most 15 entries. Dropping 16 files is refused, reported
                // with 2, and 15 is filled into the message.
                if ((commonFileInfoList != null) && (commonFileInfoList.Count > 15))
                {
                    DataReporter.GetInstance().RecordDragData(dropType, 2, DeviceType.PC, commonFileInfoList);
                    Logger.Error("[Drop] CommonFileInfoList Count Exceeds the maximum");
                    commonFileInfoList = null;
                    return UITools.GetMultiVarString(UITools.GetResourceValue("TRANSFERSTATION_TIPS_SINGLE_GROUP_ONLINE_ERROR").ToString(), new int[] { 15 });
                }
                // The third check, reported with 1, is CommonTools.IsExceedSize on the whole
                // batch. Its message refers to too many characters.
                if (CommonTools.IsExceedSize(commonFileInfoList))
                {
                    DataReporter.GetInstance().RecordDragData(dropType, 1, DeviceType.PC, commonFileInfoList);
                    Logger.Error("[Drop] String Count Exceeds the maximum");
                    commonFileInfoList = null;
                    return UITools.GetResourceValue("TRANSFERSTATION_TIPS_CHARACTERS_EXCEED_THE_UPPER_LIMIT").ToString();
                }
                // Saving needs the save directory. Without one, the batch is dropped with a
                // general failure tip and no report.
                if (string.IsNullOrEmpty(ContentSaveHelper.GetInstance().GetSaveFileDirectory()))
                {
                    Logger.Error("[Drop] get dir is empty");
                    commonFileInfoList = null;
                    return UITools.GetResourceValue("TRANSFERSTATION_TIPS_TRANSFER_FAILED_ADD_FILE_FAILED").ToString();
                }
                Logger.Debug("[Drop] Start Drop");
                // SaveDragInData may set the list to null when saving fails. For files, it may
                // also shrink the list to the entries that were actually saved.
                SaveDragInData();
                if (commonFileInfoList != null)
                {
                    int oldCount = MainControl.Instance().ListItem.Count;
                    MainControl.Instance().AddItemView(commonFileInfoList);
                    // The value 0 is reported only when AddItemView actually grew the list, so a
                    // batch that added nothing is not counted.
                    if (MainControl.Instance().ListItem.Count > oldCount)
                    {
                        DataReporter.GetInstance().RecordDragData(dropType, 0, DeviceType.PC, commonFileInfoList);
                    }
                    commonFileInfoList = null;
                }
                return "";
            }
        }
        /**
        * @Description: recieved file infos to add item.
        * @param 
        * @return
        * @lastedit
        */
        public void RevievedFileInfoToAddItem(List<CommonFileInfo> recieveCommonFileInfos, DeviceType deviceType)
        {
            // Adds items received from another device. While the interface is shrinking, the items
            // are queued in receiveDisplayedList instead of shown. Either way the receipt is
            // reported with 0 and the given device type. A null list is ignored and not reported.
            lock (locker)
            {
                if (recieveCommonFileInfos == null)
                {
                    Logger.Warn("recieveCommonFileInfos is null");
                    return;
                }

                if (MainControl.Instance().interfaceIsShrinking)
                {
                    MainControl.Instance().receiveDisplayedList.Add(recieveCommonFileInfos);
                }
                else
                {
                    MainControl.Instance().AddItemView(recieveCommonFileInfos);
                }

                DataReporter.GetInstance().RecordDragData(OperationType.RECIEVE, 0, deviceType, recieveCommonFileInfos);
            }
        }

        private void DragFileEnter(DragEventArgs e)
        {
            Logger.Debug("[TransferStation] DragFileEnter");
            object data = e.Data.GetData(DataFormats.FileDrop);
            // Starts a fresh batch, replacing whatever an earlier drag left behind.
            commonFileInfoList = new List<CommonFileInfo>();
            if (commonFileInfoList == null)
            {
                Logger.Error("[TransferStation] create common file info failed");
                return;
            }

            string[] pathArray = (string[])data;
            if ((pathArray != null) && (pathArray.Length != 0))
            {
                foreach (string path in pathArray)
                {
                    // Paths that no longer exist as a file or directory are skipped instead of
                    // failing the whole batch.
                    if (!(Directory.Exists(path) || File.Exists(path)))
                    { 
                        Logger.Debug("[TransferStation] file is not exist, path is " + path);
                        continue; //No directory or file
                    }

                    // The display name is the text after the last backslash. For a path ending in
                    // one, such as the drive root "C:\", the last part is empty, so the whole path
                    // is used as the name.
                    string[] stringArray = path.Split('\\');

                    string fileName = stringArray.Last();
                    if (string.IsNullOrEmpty(fileName))
                    {
                        fileName = path;
                    }

                    CommonFileInfo dataInfo = new CommonFileInfo();

                    if (dataInfo == null)
                    {
                        Logger.Error("[TransferStation] new fileInfo failed!");
                        commonFileInfoList = null;
                        return;
                    }
                    // Files and directories alike are recorded as DOC entries, and the size comes
                    // from CommonTools.GetFileSize.
                    dataInfo.FileType = FileTypeEnum.DOC;
                    dataInfo.FileName = fileName;
                    dataInfo.FilePath = path;
                    dataInfo.FileSize = CommonTools.GetFileSize(path, false);

                    commonFileInfoList.Add(dataInfo);
                }
            }

            // When no dropped path existed, no batch is left, so Drop returns without a tip.
            if (commonFileInfoList.Count == 0)
            {
                commonFileInfoList = null;
            }
            return;
        }
        private void DragHtmlEnter(DragEventArgs e)
        {
            Logger.Debug("[TransferStation] DragHtmlEnter");
            // The HTML payload is kept only if it is a non-empty string. A payload of another type
            // makes the cast throw, and GetDragInData catches that.
            object data = e.Data.GetData(DataFormats.Html);
            Logger.Warn("[TransferStation] get html info finish");
            commonFileInfoList = new List<CommonFileInfo>();
            if (commonFileInfoList == null)
            {
                Logger.Error("[TransferStation] create common file info failed");
                return;
            }
            CommonFileInfo dataInfo = new CommonFileInfo();
            if (dataInfo == null)
            {
                Logger.Error("[TransferStation] drag html create file info failed");
                commonFileInfoList = null;
                return;
            }
            dataInfo.FileType = FileTypeEnum.HTML;
            if ((data != null) && ((string)data != ""))
            {
                dataInfo.Html = (string)data;
            }
            // The plain text of the same drag is read too, so one item can carry both markup and
            // text.
            data = e.Data.GetData(DataFormats.UnicodeText);
            Logger.Warn("[TransferStation] get html text info finish");
            string text = (string)data;
            if (!string.IsNullOrEmpty(text))
            {
                // Text longer than 1,048,576 characters is stored whole in FullText without
                // passing through SetTextInfo. Shorter text goes to SetTextInfo, which fills in
                // the item.
                if (text.Length > 1024 * 1024)
                {
                    Logger.Error("[TransferStation] text is over size");
                    dataInfo.FullText = text;
                }
                else
                {
                    CommonTools.SetTextInfo(text, dataInfo);
                }
            }
            else if (!ContentSaveHelper.GetInstance().CheckHtmlHasImage(dataInfo.Html))
            {
                // With no text, the HTML is kept only if CheckHtmlHasImage finds an image in it.
                // Otherwise the drag produces no batch at all.
                dataInfo = null;
                commonFileInfoList = null;
                Logger.Error("[TransferStation] html contains no text or image");
                return;
            }

            commonFileInfoList.Add(dataInfo);
            Logger.Warn("[TransferStation] create html info finish");
        }

        private void DragTextEnter(DragEventArgs e)
        {
            Logger.Debug("[TransferStation] DragTextEnter");
            // DragEnter chose this path by testing DataFormats.Text, but the value is read here as
            // UnicodeText.
            object data = e.Data.GetData(DataFormats.UnicodeText);


            commonFileInfoList = new List<CommonFileInfo>();
            if (commonFileInfoList == null)
            {
                Logger.Error("[TransferStation] new commonFileInfoList failed");
                return;
            }
            CommonFileInfo dataInfo = new CommonFileInfo();
            if (dataInfo == null)
            {
                commonFileInfoList = null;
                Logger.Error("[TransferStation] new fileInfo failed");
                return;
            }
            dataInfo.FileType = FileTypeEnum.TEXT;
            string text = (string)data;
            if (!string.IsNullOrEmpty(text))
            {
                // Uses the same 1,048,576-character split as the HTML reader.
                if (text.Length > 1024 * 1024)
                {
                    Logger.Error("[TransferStation] text is over size");
                    dataInfo.FullText = text;
                }
                else
                {
                    CommonTools.SetTextInfo(text, dataInfo);
                }

                commonFileInfoList.Add(dataInfo);
            }
            else
            {
                // Empty text produces no batch, so Drop returns without a tip.
                dataInfo = null;
                commonFileInfoList = null;
                Logger.Error("[TransferStation] Text contains no text info");
            }
        }

        private void DragImageEnter(DragEventArgs e)
        {
            Logger.Debug("[TransferStation] DragImageEnter");
            // DragEnter chose this path for a metafile, but the value read is in the Bitmap format
            // and is cast to ImageSource.
            object data = e.Data.GetData(DataFormats.Bitmap);
            commonFileInfoList = new List<CommonFileInfo>();

            if (commonFileInfoList == null)
            {
                Logger.Error("[TransferStation] new commonFileInfoList failed");
                return;
            }
            CommonFileInfo dataInfo = new CommonFileInfo();
            if (dataInfo == null)
            {
                commonFileInfoList = null;
                Logger.Error("[TransferStation] new fileInfo failed");
                return;
            }

            dataInfo.FileType = FileTypeEnum.IMAGE;
            // If no bitmap is present, the list stays empty rather than null. SaveDragContent then
            // returns early on the empty list.
            if (data != null)
            {
                dataInfo.Image = (ImageSource)data;
                // Width and Height of an ImageSource are WPF sizes in device-independent units.
                // They are stored as text.
                dataInfo.ImageWidth = dataInfo.Image.Width.ToString();
                dataInfo.ImageHeight = dataInfo.Image.Height.ToString();
                commonFileInfoList.Add(dataInfo);
            }
        }

        public string CreateThubnailImage(string filePath, string thubnailPath)
        {
            Logger.Debug("[TransferStation] create image thubnail begin");
            // The icon path that ChooseDocType returns decides how the thumbnail is built. The
            // video icon uses GetThumbnailByPath passed through ScaleAndClipImage, the image icon
            // uses GetImageThumbnailByPath, and any other type gets no bitmap.
            string imagePath = UICommonTools.ChooseDocType(filePath);
            System.Drawing.Bitmap oImg = null;
            if (imagePath.Contains("2x/ic_Video@2x.png"))
            {
                oImg = CommonTools.ScaleAndClipImage(UICommonTools.GetThumbnailByPath(filePath));

            }
            else if (imagePath.Contains("2x/ic_images@2x.png"))
            {

                oImg = CommonTools.GetImageThumbnailByPath(filePath);
            }

            // Other types and failed loads return an empty string. TransFileInfo stores that
            // result as the row's thumbnail path.
            if (oImg == null)
            {
                return string.Empty;
            }
            try
            {
                // The thumbnail is written in BMP format whatever extension thubnailPath carries.
                // A failed save returns an empty string instead of throwing.
                oImg.Save(thubnailPath, System.Drawing.Imaging.ImageFormat.Bmp);
            }
            catch (Exception ex)
            {
                Logger.Debug("[TransferStation] save thumbnail failed: " + ex.Message);
                return string.Empty;
            }

            return thubnailPath;
        }

        private void SaveDragFile()
        {
            // Builds one database row per dragged file and keeps a parallel list of the items that
            // produced a row. The ids returned by the insert can then be matched to those items by
            // position.
            List<ContentSaveHelper.TableParam> tableParamList = new List<ContentSaveHelper.TableParam>();
            List<CommonFileInfo> savedInfoList = new List<CommonFileInfo>();
            if (tableParamList == null)
            {
                Logger.Error("[TransferStation] create list failed while saving drag text");
                return;
            }
            // FirstItemFlag is 1 only on the first row that is kept and 0 on the rest.
            // TransTableInfo accepts a 0 flag only on file rows, which keeps these follow-up rows
            // valid when they are loaded.
            int firstFlag = 1;
            int index = 0;
            foreach (CommonFileInfo info in commonFileInfoList)
            {

                try
                {
                    string imagePath = UICommonTools.ChooseDocType(info.FilePath);
                    System.Drawing.Bitmap oImg = null;
                    if (imagePath.Contains("2x/ic_Video@2x.png"))
                    {
                        oImg = CommonTools.ScaleAndClipImage(UICommonTools.GetThumbnailByPath(info.FilePath));
                    }
                    else if (imagePath.Contains("2x/ic_images@2x.png"))
                    {
                        oImg = CommonTools.GetImageThumbnailByPath(info.FilePath);
                    }
                    // index advances once SaveThumbnail is called, so the numbers count thumbnail
                    // attempts rather than positions in the list.
                    info.SubImagePath = CommonTools.SaveThumbnail(oImg, index++);
                }
                catch (Exception exp)
                {
                    Logger.Error("SaveDragFile Save Video Thumbnail Fail. error: " + exp.HResult);
                    Logger.Debug("SaveDragFile Save Video Thumbnail Fail. result " + exp.Message);
                    // A file whose thumbnail fails is left out of the database rows and out of
                    // the list that is kept after saving.
                    continue;
                }

                ContentSaveHelper.TableParam tableParam = new ContentSaveHelper.TableParam();
                if (tableParam == null)
                {
                    Logger.Error("[TransferStation] create item failed while saving drag file");
                    return;
                }
                tableParam.DevType = 0;
                tableParam.FirstItemFlag = firstFlag;
                tableParam.DataType = 0;
                tableParam.DataPath = info.FilePath;
                tableParam.SubImagePath = info.SubImagePath;

                try
                {
                    // The write time is stored so that TransFileInfo can later tell whether the
                    // file changed and its thumbnail must be rebuilt. If the time cannot be read,
                    // the row is still saved without it.
                    tableParam.LastWriteTime = File.GetLastWriteTime(tableParam.DataPath).ToString();
                }
                catch
                {
                    Logger.Error("[TransferStation] Image Type File GetLastWriteTime fail");
                }

                tableParamList.Add(tableParam);
                savedInfoList.Add(info);
                firstFlag = 0;
            }
            // If the insert returns no ids, the whole batch is dropped and Drop adds nothing.
            List<long> ids = ContentSaveHelper.GetInstance().InsertVaule(tableParamList);
            if ((ids == null) || (ids.Count < 1))
            {
                commonFileInfoList = null;
                return;
            }
            // Ids go to the kept items by position: the first id to the first saved item, the
            // second id to the second, and so on.
            commonFileInfoList = savedInfoList;
            for (int i = 0; i < ids.Count; i++)
            {
                commonFileInfoList[i].Id = ids[i];
            }
        }


        private void SaveDragText()
        {
            List<ContentSaveHelper.TableParam> tableParamList = new List<ContentSaveHelper.TableParam>();
            // Saves one text item as a single row with DataType 1. Only element 0 of the batch is
            // used.
            ContentSaveHelper.TableParam tableParam = new ContentSaveHelper.TableParam();
            if ((tableParamList == null) || (tableParam == null))
            {
                Logger.Error("[TransferStation] create list and item failed while saving drag text");
                commonFileInfoList = null;
                return;
            }
            tableParam.DevType = 0;
            tableParam.FirstItemFlag = 1;
            tableParam.DataType = 1;

            string saveDirPath = ContentSaveHelper.GetInstance().GetSaveFileDirectory();
            // Drop checks the same directory before saving. The text file is named text_ plus the
            // current time to the second.
            if (!string.IsNullOrEmpty(saveDirPath))
            {
                tableParam.DataPath = saveDirPath + "\\text_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt";

                try
                {
                    // The text is written through UnEncryptContent, and TransTextInfo reads it
                    // back with UnDecryptContent, so the two calls have to stay paired.
                    if (!CommonTools.UnEncryptContent(commonFileInfoList[0].FullText, tableParam.DataPath))
                    {
                        commonFileInfoList = null;
                        Logger.Error("[TransferStation] protect content failed");
                        return;
                    }
                }
                catch (Exception exp)
                {
                    Logger.Error("SaveDragText Save Text Fail. result " + exp.HResult);
                    Logger.Debug("SaveDragText Save Text Fail. error " + exp.Message);
                    commonFileInfoList = null;
                    return;
                }
            }
            tableParamList.Add(tableParam);
            List<long> ids = ContentSaveHelper.GetInstance().InsertVaule(tableParamList);
            if ((ids == null) || (ids.Count < 1))
            {
                commonFileInfoList = null;
                Logger.Error("[TransferStation] save text to database failed");
                return;
            }
            // The item takes the new row id and from now on points at the saved text file, not at
            // the dragged data.
            commonFileInfoList[0].Id = ids[0];
            commonFileInfoList[0].FilePath = tableParam.DataPath;
        }
        private void SaveDragHtml()
        {
            // Saves one HTML item as a single row with DataType 3. The markup, the optional plain
            // text and any images each go to their own file.
            List<ContentSaveHelper.TableParam> tableParamList = new List<ContentSaveHelper.TableParam>();
            ContentSaveHelper.TableParam tableParam = new ContentSaveHelper.TableParam();
            if ((tableParamList == null) || (tableParam == null))
            {
                Logger.Error("[TransferStation] create list and item failed while saving drag html");
                commonFileInfoList = null;
                return;
            }
            tableParam.DevType = 0;
            tableParam.FirstItemFlag = 1;
            tableParam.DataType = 3;

            string saveDirPath = ContentSaveHelper.GetInstance().GetSaveFileDirectory();
            if (!string.IsNullOrEmpty(saveDirPath))
            {
                string html = commonFileInfoList[0].Html;
                string imageIds = string.Empty;

                // SaveHtmlEachSeg can rewrite html, saveDirPath and imageIds through ref, and its
                // return value becomes EachSegPath. The updated html and saveDirPath are the ones
                // used from here on.
                tableParam.EachSegPath = ContentSaveHelper.GetInstance().SaveHtmlEachSeg(ref html, ref saveDirPath, ref imageIds);

                // imageIds is a list of saved image paths separated by '|', and TransHtmlInfo
                // splits it the same way. The part before the first '|' is taken as the first
                // image.
                tableParam.SubImagePath = imageIds;
                if (!string.IsNullOrEmpty(tableParam.SubImagePath))
                {
                    // The item takes the first image's name and size, plus a thumbnail built from
                    // it. If SaveThumbnail returns no path, the item points at thumbnail_0.png in
                    // the save directory, which is the same file name TransHtmlInfo looks for.
                    commonFileInfoList[0].SubImagePath = tableParam.SubImagePath.Substring(0, tableParam.SubImagePath.IndexOf('|'));
                    commonFileInfoList[0].FileName = Path.GetFileName(commonFileInfoList[0].SubImagePath);
                    commonFileInfoList[0].FileSize = CommonTools.GetFileSize(commonFileInfoList[0].SubImagePath, false);
                    System.Drawing.Bitmap oImg = CommonTools.GetImageThumbnailByPath(commonFileInfoList[0].SubImagePath);
                    commonFileInfoList[0].SubImagePath = CommonTools.SaveThumbnail(oImg, 0);
                    if (string.IsNullOrEmpty(commonFileInfoList[0].SubImagePath))
                    {
                        commonFileInfoList[0].SubImagePath = saveDirPath + "\\thumbnail_0.png";
                    }
                };
                commonFileInfoList[0].Html = html;
                // The markup goes through EncryptContent, and TransHtmlInfo reads it back with
                // DecryptContent.
                tableParam.DataPath = saveDirPath + "\\html_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt";


                try
                {
                    if (!CommonTools.EncryptContent(html, tableParam.DataPath))
                    {
                        commonFileInfoList = null;
                        return;
                    }

                    // Plain text, when present, is saved as a second file recorded in SubTextPath.
                    // TransHtmlInfo treats a row with neither SubTextPath nor SubImagePath as
                    // invalid.
                    if (commonFileInfoList[0].FullText != string.Empty)
                    {
                        tableParam.SubTextPath = saveDirPath + "\\text_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt";

                        if (!CommonTools.UnEncryptContent(commonFileInfoList[0].FullText, tableParam.SubTextPath))
                        {
                            commonFileInfoList = null;
                            return;
                        }
                    }
                }
                catch(Exception exp)
                {
                    Logger.Error("SaveDragHtml Save SubTextPath Fail result: " + exp.HResult);
                    Logger.Debug("SaveDragHtml Save SubTextPath Fail error: " + exp.Message);
                    commonFileInfoList = null;
                    return;
                }
            }
            tableParamList.Add(tableParam);
            List<long> ids = ContentSaveHelper.GetInstance().InsertVaule(tableParamList);
            if ((ids == null) || (ids.Count < 1))
            {
                Logger.Error("[TransferStation] save html to database failed");
                commonFileInfoList = null;
                return;
            }
            // The rich edit format needs the new row id, so it can only be built after the insert.
            commonFileInfoList[0].UnicodeRichEditFormat = CommonTools.TransHtmlToQQUnicodeRichEditFormat(ids[0], tableParam.EachSegPath);
            commonFileInfoList[0].Id = ids[0];
        }
        private void SaveDragImage()
        {
            List<ContentSaveHelper.TableParam> tableParamList = new List<ContentSaveHelper.TableParam>();
            ContentSaveHelper.TableParam tableParam = new ContentSaveHelper.TableParam();
            if ((tableParamList == null) || (tableParam == null))
            {
                Logger.Error("[TransferStation] create list and item failed while saving drag image");
                commonFileInfoList = null;
                return;
            }
            // The image kept by DragImageEnter has to be a BitmapSource for this cast to succeed.
            System.Windows.Media.Imaging.BitmapSource bitmapSource = (BitmapSource)commonFileInfoList[0].Image;
            tableParam.DevType = 0;
            tableParam.FirstItemFlag = 1;
            tableParam.DataType = 2;

            string saveDirPath = ContentSaveHelper.GetInstance().GetSaveFileDirectory();

            try
            {
                if (!string.IsNullOrEmpty(saveDirPath))
                {
                    // The file name is built from the current time to the second with a .png
                    // extension.
                    commonFileInfoList[0].FileName = "img" + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".png";
                    tableParam.DataPath = saveDirPath + "\\" + commonFileInfoList[0].FileName;

                    // The GDI+ bitmap matches the source size in pixels and uses 32-bit
                    // premultiplied ARGB.
                    System.Drawing.Bitmap bm = new System.Drawing.Bitmap(bitmapSource.PixelWidth, bitmapSource.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                    if (bm == null)
                    {
                        Logger.Error("[TransferStation] create bitmap failed while save image ");
                        commonFileInfoList = null;
                        return;
                    }
                    System.Drawing.Imaging.BitmapData data = bm.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, bm.Size), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                    // Int32Rect.Empty copies the whole source into a buffer of Height times Stride
                    // bytes of the locked bitmap. For example, a 100 by 50 image has a stride of
                    // 400 and fills 20,000 bytes. The bytes are copied as they are, row by row.
                    bitmapSource.CopyPixels(System.Windows.Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);
                    bm.UnlockBits(data);

                    bm.Save(tableParam.DataPath);
                    commonFileInfoList[0].FilePath = tableParam.DataPath;
                    if (File.Exists(tableParam.DataPath))
                    {
                        commonFileInfoList[0].FileSize = CommonTools.GetFileSize(tableParam.DataPath, false);
                    }
                    // The thumbnail is cut from the same in-memory bitmap, so the saved file is
                    // not read back.
                    System.Drawing.Bitmap oImg = CommonTools.ScaleAndClipImage(bm);
                    commonFileInfoList[0].SubImagePath = CommonTools.SaveThumbnail(oImg, 0);
                    tableParam.SubImagePath = commonFileInfoList[0].SubImagePath;
                    // The in-memory image is released from the item once it has been written to
                    // disk.
                    commonFileInfoList[0].Image = null;
                }
            }
            catch (Exception exp)
            {
                Logger.Error("SaveDragImage Save Image Fail result: " + exp.HResult);
                Logger.Debug("SaveDragImage Save Image Fail error: " + exp.Message);
                commonFileInfoList = null;
                return;
            }
            tableParamList.Add(tableParam);
            List<long> ids = ContentSaveHelper.GetInstance().InsertVaule(tableParamList);
            if ((ids == null) || (ids.Count < 1))
            {
                commonFileInfoList = null;
                Logger.Error("[TransferStation] save image to database failed");
                return;
            }
            commonFileInfoList[0].Id = ids[0];
        }

        private string SaveContentMethod(FileTypeEnum type)
        {
            // Maps the file type's numeric value to a method name by position: 0 SaveDragFile, 1
            // SaveDragText, 2 SaveDragImage, 3 SaveDragHtml. These match the DataType values the
            // methods write. An out-of-range value is logged and returns an empty name.
            string[] methodNameArray = { "SaveDragFile", "SaveDragText", "SaveDragImage", "SaveDragHtml" };
            int index = (int)type;
            if ((index < 0) || (index > methodNameArray.Length - 1))
            {
                Logger.Error("[TransferStation] error index:" + index);
                return "";
            }
            return methodNameArray[index];
        }

        private void SaveDragContent()
        {
            if ((commonFileInfoList == null) || (commonFileInfoList.Count == 0))
            {
                Logger.Error("[TransferStation] commonFileInfoList is null");
                return;
            }
            // The first item's type decides for the whole batch, since every reader here builds
            // single-type batches. The lookup searches non-public instance methods by name, so
            // renaming a SaveDrag* method without updating the name array stops that type from
            // saving.
            MethodInfo methodInfo = typeof(DragEventControl).GetMethod(SaveContentMethod(commonFileInfoList[0].FileType), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (methodInfo == null)
            {
                Logger.Error("[TransferStation] GetMethod is null");
                return;
            }
            // The method is invoked with no arguments, because every SaveDrag* method works on
            // commonFileInfoList directly.
            methodInfo.Invoke(this, null);
        }
        private CommonFileInfo TransFileInfo(ContentSaveHelper.TableParam tableInfo)
        {
            // Rebuilds a file item from a stored row. The stored path must still exist as a file
            // or a directory; otherwise the row is deleted and null is returned.
            if (!File.Exists(tableInfo.DataPath) && !Directory.Exists(tableInfo.DataPath))
            {
                DeleteInvalidTableParam(tableInfo);
                Logger.Error("[TransferStation] file is not exist");
                return null;
            }

            // File rows never carry a sub text path, so a file row that has one is deleted as
            // invalid.
            if (!string.IsNullOrEmpty(tableInfo.SubTextPath))
            {
                DeleteInvalidTableParam(tableInfo);
                Logger.Error("[TransferStation] sub text is not exist");
                return null;
            }

            // CheckFilePathIsValid checks thumbanilPath and may rewrite it. The returned item
            // shows this value, not the rebuilt path produced below.
            string thumbanilPath = tableInfo.SubImagePath;
            if (!string.IsNullOrEmpty(tableInfo.SubImagePath))
            {

                if (!ContentSaveHelper.GetInstance().CheckFilePathIsValid(tableInfo.Id, ref thumbanilPath))
                {
                    DeleteInvalidTableParam(tableInfo);
                    Logger.Error("[TransferStation] sub text is not exist");
                    return null;
                }

                string lastWriteTime = "";
                try
                {
                     lastWriteTime = File.GetLastWriteTime(tableInfo.DataPath).ToString();
                }
                catch
                {
                    Logger.Error("[TransferStation] Image Type File GetLastWriteTime fail");
                }

                // If the file's write time differs from the stored one, or cannot be read, the
                // thumbnail is rebuilt at the stored location. The row gets the new time only when
                // the time could be read, so an unreadable time causes a rebuild on every load.
                if (tableInfo.LastWriteTime != lastWriteTime || lastWriteTime == "")
                {
                    tableInfo.SubImagePath = GetInstance().CreateThubnailImage(tableInfo.DataPath, tableInfo.SubImagePath);
                    if (lastWriteTime != "")
                    {
                        tableInfo.LastWriteTime = File.GetLastWriteTime(tableInfo.DataPath).ToString();
                        ContentSaveHelper.GetInstance().UpdateTEXT_RSV1(tableInfo);
                    }
                }
            }
            
            CommonFileInfo fileInfo = new CommonFileInfo();
            if (fileInfo == null)
            {
                Logger.Error("[TransferStation] new file info failed");
                return null;
            }
            
            fileInfo.Id = tableInfo.Id;
            fileInfo.FilePath = tableInfo.DataPath;
            // Restored file rows are always DOC items, which matches what DragFileEnter creates.
            fileInfo.FileType = FileTypeEnum.DOC;
            fileInfo.SubImagePath = thumbanilPath;
            fileInfo.FileName = Path.GetFileName(fileInfo.FilePath);
            if (string.IsNullOrEmpty(fileInfo.FileName))
            {
                fileInfo.FileName = fileInfo.FilePath;
            }
            fileInfo.FileSize = CommonTools.GetFileSize(fileInfo.FilePath, false);
            return fileInfo;
        }
        private CommonFileInfo TransTextInfo(ContentSaveHelper.TableParam tableInfo)
        {
            // CheckFilePathIsValid checks the text file path and may rewrite it. A non-empty
            // SubTextPath makes a text row invalid.
            string textPath = tableInfo.DataPath;
            if (!ContentSaveHelper.GetInstance().CheckFilePathIsValid(tableInfo.Id, ref textPath))
            {
                DeleteInvalidTableParam(tableInfo);
                Logger.Error("[TransferStation] text is not exist");
                return null;
            }
            if (!string.IsNullOrEmpty(tableInfo.SubTextPath))
            {
                DeleteInvalidTableParam(tableInfo);
                Logger.Error("[TransferStation] sub text is not exist");
                return null;
            }
            CommonFileInfo fileInfo = new CommonFileInfo();
            if (fileInfo == null)
            {
                Logger.Error("[TransferStation] new file info failed");
                return null;
            }
            fileInfo.Id = tableInfo.Id;
            fileInfo.FilePath = textPath;
            string text = CommonTools.UnDecryptContent(fileInfo.FilePath);
            // A file that reads back empty also gets its row removed.
            if (string.IsNullOrEmpty(text))
            {
                DeleteInvalidTableParam(tableInfo);
                Logger.Error("[TransferStation] get text info failed");
                return null;
            }
            CommonTools.SetTextInfo(text, fileInfo);
            fileInfo.FileType = FileTypeEnum.TEXT;
            return fileInfo;
        }
        private CommonFileInfo TransImageInfo(ContentSaveHelper.TableParam tableInfo)
        {
            // The image has to pass the check. A thumbnail is optional, but when one is recorded
            // it must pass as well.
            string imgPath = tableInfo.DataPath;
            if (!ContentSaveHelper.GetInstance().CheckFilePathIsValid(tableInfo.Id, ref imgPath))
            {
                DeleteInvalidTableParam(tableInfo);
                Logger.Error("[TransferStation] image is not exist");
                return null;
            }

            string thumbanilPath = tableInfo.SubImagePath;
            if ( !string.IsNullOrEmpty(tableInfo.SubImagePath)  && !ContentSaveHelper.GetInstance().CheckFilePathIsValid(tableInfo.Id, ref thumbanilPath))
            {
                DeleteInvalidTableParam(tableInfo);
                Logger.Error("[TransferStation] sub image is not exist");
                return null;
            }
            CommonFileInfo fileInfo = new CommonFileInfo();
            if (fileInfo == null)
            {
                Logger.Error("[TransferStation] create file info failed");
                return null;
            }
            fileInfo.Id = tableInfo.Id;
            fileInfo.FileType = FileTypeEnum.IMAGE;
            fileInfo.FilePath = imgPath;
            fileInfo.SubImagePath = thumbanilPath;
            fileInfo.FileName = Path.GetFileName(fileInfo.FilePath);
            fileInfo.FileSize = CommonTools.GetFileSize(fileInfo.FilePath, false);
            return fileInfo;
        }
        private CommonFileInfo TransHtmlInfo(ContentSaveHelper.TableParam tableInfo)
        {
            // Rebuilds an HTML item from the markup file, the optional text file and the list of
            // images separated by '|'. Any failed check deletes the row.
            string htmlPath = tableInfo.DataPath;
            if (!ContentSaveHelper.GetInstance().CheckFilePathIsValid(tableInfo.Id,ref htmlPath))
            {
                DeleteInvalidTableParam(tableInfo);
                Logger.Error("[TransferStation] html is not exist");
                return null;
            }

            CommonFileInfo fileInfo = new CommonFileInfo();
            if (fileInfo == null)
            {
                Logger.Error("[TransferStation] create file info failed");
                return null;
            }

            fileInfo.Id = tableInfo.Id;
            fileInfo.FileType = FileTypeEnum.HTML;
            fileInfo.FilePath = htmlPath;
            fileInfo.Html = CommonTools.DecryptContent(fileInfo.FilePath);

            // A row needs markup that decrypts to something, plus either a text file or images.
            // This mirrors DragHtmlEnter, which drops HTML that has neither.
            if (string.IsNullOrEmpty(fileInfo.Html) || (string.IsNullOrEmpty(tableInfo.SubTextPath) && string.IsNullOrEmpty(tableInfo.SubImagePath)))
            {
                DeleteInvalidTableParam(tableInfo);
                Logger.Error("[TransferStation] html info is not exist");
                return null;
            }

            if (!string.IsNullOrEmpty(tableInfo.SubTextPath))
            {
                htmlPath = tableInfo.SubTextPath;
                if (!ContentSaveHelper.GetInstance().CheckFilePathIsValid(tableInfo.Id, ref htmlPath))
                {
                    DeleteInvalidTableParam(tableInfo);
                    Logger.Error("[TransferStation] text is not exist");
                    return null;
                }
                string text = CommonTools.UnDecryptContent(htmlPath);
                if (string.IsNullOrEmpty(text))
                {
                    DeleteInvalidTableParam(tableInfo);
                    Logger.Error("[TransferStation] get text info failed");
                    return null;
                }
                CommonTools.SetTextInfo(text, fileInfo);
            }

            if (!string.IsNullOrEmpty(tableInfo.SubImagePath))
            {
                // For example, "D:\s\a.png|D:\s\b.png|" splits into two paths and a trailing empty
                // element. The first path is checked, and may be rewritten through ref, before the
                // loop; the loop skips empty elements.
                string[] SubImagePathArray = tableInfo.SubImagePath.Split('|');
                if (!ContentSaveHelper.GetInstance().CheckFileDirIsValid(tableInfo.Id, ref SubImagePathArray[0]))
                {
                    DeleteInvalidTableParam(tableInfo);
                    Logger.Error("[TransferStation] first sub image is not exist");
                    return null;
                }
                foreach (string path in SubImagePathArray)
                {
                    htmlPath = path;
                    if (!string.IsNullOrEmpty(path) && !ContentSaveHelper.GetInstance().CheckFileDirIsValid(tableInfo.Id, ref htmlPath))
                    {
                        DeleteInvalidTableParam(tableInfo);
                        Logger.Error("[TransferStation] sub image is not exist");
                        return null;
                    }
                }
                // The thumbnail is expected as thumbnail_0.png in the first image's folder. For
                // "D:\s\a.png" that is "D:\s\thumbnail_0.png".
                string thumbnailpath = SubImagePathArray[0].Substring(0, SubImagePathArray[0].LastIndexOf('\\')) + "\\thumbnail_0.png";
                if (!ContentSaveHelper.GetInstance().CheckFileDirIsValid(tableInfo.Id, ref thumbnailpath))
                {
                    DeleteInvalidTableParam(tableInfo);
                    Logger.Error("[TransferStation] thumbnail is not exist");
                    return null;
                }
                fileInfo.SubImagePath = thumbnailpath;
                fileInfo.FileName = Path.GetFileName(SubImagePathArray[0]);
                fileInfo.FileSize = CommonTools.GetFileSize(SubImagePathArray[0], false);
            }

            // Built from the row id and EachSegPath, the same way SaveDragHtml does after
            // inserting.
            fileInfo.UnicodeRichEditFormat = CommonTools.TransHtmlToQQUnicodeRichEditFormat(tableInfo.Id, tableInfo.EachSegPath);
            return fileInfo;
        }

        private void DeleteInvalidTableParam(ContentSaveHelper.TableParam tableInfo)
        {
            // Removes a single row by its id. Every Trans* check that fails calls this.
            List<long> ids = new List<long>();
            if (ids == null)
            {
                Logger.Error("[TransferStation] create id list failed while delete invalid table param");
                return;
            }
            ids.Add(tableInfo.Id);
            ContentSaveHelper.GetInstance().DeleteValueWithID(ids);
        }

        public CommonFileInfo TransTableInfo(ContentSaveHelper.TableParam tableInfo)
        {
            // Entry point for turning a stored row back into an item. A 0 first-item flag is
            // allowed only on file rows, since only SaveDragFile writes follow-up rows; any other
            // row with a 0 flag is deleted.
            if ((tableInfo.FirstItemFlag == 0) && (tableInfo.DataType != 0))
            {
                Logger.Error("[TransferStation] first item flag has been changed");
                DeleteInvalidTableParam(tableInfo);
                return null;
            }
            // DataType is cast to FileTypeEnum, so the stored numbers must match the enum values
            // that SaveContentMethod relies on. A type with no case here has its row deleted and
            // returns null.
            switch ((FileTypeEnum)tableInfo.DataType)
            {
                case FileTypeEnum.DOC:
                        return TransFileInfo(tableInfo);
                case FileTypeEnum.TEXT:
                        return TransTextInfo(tableInfo);
                case FileTypeEnum.IMAGE:
                        return TransImageInfo(tableInfo);
                case FileTypeEnum.HTML:
                        return TransHtmlInfo(tableInfo);
                default:
                    DeleteInvalidTableParam(tableInfo);
                    break;
            }
            return null;
        }
    }
}
