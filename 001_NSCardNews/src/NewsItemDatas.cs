/*
 * Holds one news card's data for binding and loads its images in the background. The constructor
 * splits the card's comma-separated image URL field into valid URLs and gives each one a slot,
 * under the same index, in strUris, bitmapSources and downloadstatus. It then starts FetchImage.
 * FetchImage downloads each slot that is not yet loaded or loading on a worker task, and hands the
 * bytes to the UI dispatcher, where ByteArrayToBitmapImage decodes them into the first, second or
 * third bitmap property and records the outcome. Dispose clears these collections and sets
 * IsDispose, which the bitmap properties and the download task check before touching images.
 */
using NS_CardTools;
using NS_Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace NS_CardNews
{
    /// <summary>
    /// Bindable wrapper around a RecNewsCard; the text properties read and write the wrapped card
    /// directly, so changes made through their setters land on the RecNewsCard itself.
    /// </summary>
    public class NewsItemsData : BindableObject, IDisposable
    {
        public RecNewsCard m_recNewsCard;
        private ItemsStatus itemstatus;
        public bool IsDispose = false;
        public List<NewsItem> m_newItems = new List<NewsItem>();
        /// <summary>
        /// Load state per image slot, keyed by the same index as strUris and bitmapSources.
        /// </summary>
        public Dictionary<int,ImageStatus> downloadstatus = new Dictionary<int, ImageStatus>();
        public List<string> strUris = new List<string>();
        /// <summary>
        /// Slot images; FirstBitmap, SecondBitmap and ThirdBitmp expose indexes 0 to 2.
        /// </summary>
        public ObservableCollection<BitmapImage> bitmapSources = new ObservableCollection<BitmapImage>();
        public NewsItemsData(RecNewsCard recNewsCard)
        {
            m_recNewsCard = recNewsCard;
            string str = m_recNewsCard.imgUrl ?? "";
            int downLoadImgCount = 0;
            // Expected image count by template: 1 for templates 4, 15, 21 and 22, 3 for template
            // 7, and 0 for 16 or any other template. It only decides whether the split below is
            // regrouped.
            switch (m_recNewsCard.template)
            {
                case "4":
                case "15":
                case "21":
                case "22":
                    downLoadImgCount = 1;
                    break;
                case "7":
                    downLoadImgCount = 3;
                    break;
                case "16":
                    downLoadImgCount = 0;
                    break;
            }
            string[] strList = str.Split(',');
            if (strList.Length == 0)
                return;
            if (strList.Length != downLoadImgCount)
            {
                List<string> res = new List<string>();
                string buffer = "";
                foreach (string strUrlSectiion in strList)
                {
                    if (strUrlSectiion.StartsWith("http"))
                    {
                        if(!string.IsNullOrEmpty(buffer))
                        {
                            res.Add(buffer);
                        }
                        buffer = strUrlSectiion;
                    }
                    else
                    {
                        buffer += "," +  strUrlSectiion;
                    }
                }
                if (!string.IsNullOrEmpty(buffer))
                {
                    res.Add(buffer);
                }
                strList = res.ToArray();
            }
            // Slot keys in downloadstatus come from the count of accepted URLs, so a rejected URL
            // leaves no gap and the keys run 0..n-1 in step with strUris and bitmapSources.
            for (int i = 0; i < strList.Length; ++i)
            {
                try
                {
                    if (Uri.IsWellFormedUriString(strList[i], UriKind.RelativeOrAbsolute))
                    {
                        this.downloadstatus.Add(strUris.Count,ImageStatus.unload);
                    }
                    else
                    {
                        CardData.sm_log.Info("wrong uri");
                        continue;
                    }
                }
                catch
                {
                    CardData.sm_log.Info("wrong uri");
                    continue;
                }
                // An empty placeholder image is added so the bitmap setters can later assign by
                // index.
                bitmapSources.Add(new BitmapImage());
                strUris.Add(strList[i]);
            }
            // Downloads start from the constructor, so creating the object begins network work
            // right away.
            FetchImage();
        }

        public void FetchImage()
        {
            // Returns early when no slot is unload or failed, for example when every image already
            // succeeded or is in progress; with no slots at all it also returns.
            if(!downloadstatus.Values.Contains(ImageStatus.failed) && !downloadstatus.Values.Contains(ImageStatus.unload))
            {
                return;
            }
            // The work runs on a thread-pool task, and one WebClientEx serves all slots in order,
            // one download at a time.
            Task task = new Task(() =>
            {
                int index = -1;
                WebClientEx webClient = new WebClientEx();
                try
                {
                    foreach (string thUri in strUris)
                    {
                        index++;
                        // Skipping success and loading slots lets a later call retry only failed
                        // or unloaded images.
                        if (this.downloadstatus[index] == ImageStatus.success || this.downloadstatus[index] == ImageStatus.loading)
                        {
                            continue;
                        }
                        var tempUri = thUri;
                        // Copies of the URL and index are captured so the dispatcher callback sees
                        // this slot's values, not the loop's later ones.
                        var id = index; 
                        byte[] pageData = null;
                        try
                        {
                            // A failed download is swallowed and leaves pageData null, which the
                            // decode step turns into a failed status.
                            pageData = webClient.DownloadData(tempUri);
                        }
                        catch
                        {
                        }
                        // The slot is marked loading after the download returns and stays so until
                        // the dispatcher callback writes the final status.
                        this.downloadstatus[index] = ImageStatus.loading;
                        var isdownload = ImageStatus.failed;
                        // Once disposed, no callback is queued, so the slot stays loading.
                        if(!IsDispose)
                        {
                            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                // Only slots 0 to 2 have a bitmap property; for a higher slot no
                                // decode runs and the status is set to failed.
                                switch (id)
                                {
                                    case 0:
                                        this.FirstBitmap = this.ByteArrayToBitmapImage(pageData, out isdownload, tempUri);
                                        break;
                                    case 1:
                                        this.SecondBitmap = this.ByteArrayToBitmapImage(pageData, out isdownload, tempUri);
                                        break;
                                    case 2:
                                        this.ThirdBitmp = this.ByteArrayToBitmapImage(pageData, out isdownload, tempUri);
                                        break;
                                }
                                this.downloadstatus[id] = isdownload;
                            }), System.Windows.Threading.DispatcherPriority.Background);
                        }
                    }
                }
                catch (Exception) { }
                // Reached after the loop finishes or after the outer catch swallows an exception.
                webClient.Dispose();
            });
            task.Start();
        }

        /// <summary>
        /// Decodes bytes on the UI thread into a frozen BitmapImage. OnLoad caching reads the whole
        /// stream during EndInit, so the image no longer depends on the stream afterward, and
        /// freezing makes it read-only. Any decode error gives null and failed; a null array makes
        /// the MemoryStream constructor throw, ending in the same result. The uri parameter is not
        /// read.
        /// </summary>
        public BitmapImage ByteArrayToBitmapImage(byte[] byteArray, out ImageStatus isdownload, string uri)
        {
            BitmapImage bmpSource = null;
            if (byteArray == null || byteArray.Length < 1)
            {
                isdownload = ImageStatus.failed;
            }
            try
            {
                bmpSource = new BitmapImage();
                bmpSource.CacheOption = BitmapCacheOption.OnLoad;
                bmpSource.BeginInit();
                bmpSource.StreamSource = new MemoryStream(byteArray);
                bmpSource.EndInit();
                bmpSource.Freeze();
                isdownload = ImageStatus.success;
            }
            catch
            {
                bmpSource = null;
                isdownload = ImageStatus.failed;
            }
            return bmpSource;
        }
        public String Title { get => m_recNewsCard.title; set { m_recNewsCard.title = value; OnPropertyChanged("Title"); } }
        public String Source { get => m_recNewsCard.source; set { m_recNewsCard.source = value; OnPropertyChanged("Source"); } }

        public String ImgSource { get => m_recNewsCard.imgUrl; set { m_recNewsCard.imgUrl = value; } }

        public String Type
        { get => m_recNewsCard.type; set => m_recNewsCard.type = value; }

        /// <summary>
        /// Returns Visibility names as strings: shown for type 3, or for type 7 when tagDesc is
        /// non-empty.
        /// </summary>
        public String IsShowTag { get
            {
                if ((Type == "7" && tagDesc != null && tagDesc.Length > 0 )|| Type == "3")
                    return "Visible";
                return "Collapsed"; 
            } 
        }

        //视频类型暂时赋值
        public String tagDesc { get
            {
                // Type 3 takes its label from the IDS_News_Video resource; other types use the
                // card's style label, or empty when there is no style data.
                if (Type == "3")
                    return GlobalTools.GetResourceValue("IDS_News_Video").ToString();
                return m_recNewsCard.uiStyleData?.tagDesc ?? "";
            }
            set 
            {
                m_recNewsCard.uiStyleData.tagDesc = value;
                OnPropertyChanged("tagDesc"); 
            } 
        }
        public String tagColor
        {
            get
            {
                if (Type == "3")
                    return "#ED6F21";
                // Type 3 uses a fixed orange; other types fall back to blue when the card has no
                // style color.
                return m_recNewsCard.uiStyleData?.tagColor ?? "#0A59F7";
            }
            set
            {
                m_recNewsCard.uiStyleData.tagColor = value;
                OnPropertyChanged("tagColor");
            }
        }

        /// <summary>
        /// Setting it pushes the same status to every NewsItem in m_newItems.
        /// </summary>
        public ItemsStatus ItemsStatus
        {
            get => itemstatus;
            set
            {
                itemstatus = value;
                foreach(NewsItem item in this.m_newItems)
                {
                    item.SetItemStatus(value);
                }
            }
        }

        public BitmapImage FirstBitmap 
        { 
            get
            {
                // After Dispose the bitmap getters return null and the setters do nothing, so late
                // download callbacks cannot write into the cleared collection.
                if (this.IsDispose)
                    return null;
                return bitmapSources[0];
            }
            set 
            {
                if (this.IsDispose)
                    return;
                bitmapSources[0] = value;
                OnPropertyChanged("FirstBitmap"); 
            } 
        }
        public BitmapImage SecondBitmap
        {
            get
            {
                // The second and third slots check the count, so cards with fewer images return
                // null.
                if (this.IsDispose || this.bitmapSources.Count < 2)
                    return null;
                return bitmapSources[1];
            }
            set
            {
                if (this.IsDispose || this.bitmapSources.Count < 2)
                    return;
                bitmapSources[1] = value;
                OnPropertyChanged("SecondBitmap");
            }
        }
        public BitmapImage ThirdBitmp
        {
            get
            {
                if (this.IsDispose || this.bitmapSources.Count < 3)
                    return null;
                return bitmapSources[2];
            }
            set
            {
                if (this.IsDispose || this.bitmapSources.Count < 3)
                    return;
                bitmapSources[2] = value;
                OnPropertyChanged("ThirdBitmp");
            }
        }

        public void Dispose()
        {
            // Each entry is set to null, raising a replace change, before Clear empties the
            // collection.
            for (int i = 0; i < bitmapSources.Count; i++)
            {
                this.bitmapSources[i] = null;
            }
            IsDispose = true;
            this.bitmapSources.Clear();
            // A failing NewsItem.Dispose is logged and stops disposal of the remaining items, but
            // the lists below are still cleared.
            try
            {
                foreach (NewsItem item in this.m_newItems)
                {
                    if (item != null)
                        item.Dispose();
                }
            }
            catch
            {
                CardData.sm_log.Info("dispose failed");
            }
            this.m_newItems.Clear();
            this.strUris.Clear();
            this.downloadstatus.Clear();
            // After this the text properties have no card to read.
            m_recNewsCard = null;
        }
    }

    /// <summary>
    /// One feed tab: its flow id, name, loaded cards and selected card.
    /// </summary>
    public class NewsTabData
    {
        public String FlowId;
        public string TabName;

        public bool Isbusy = false;
        public ObservableCollection<NewsItemsData> newsItemsDatas = new ObservableCollection<NewsItemsData>() ;
        public NewsItemsData CurSelectedItem = null;

        public NewsTabData(String flowId)
        {
            FlowId = flowId;
        }

        public bool IsEmpty()
        {
            // Counts a null collection as empty.
            return newsItemsDatas == null || newsItemsDatas.Count == 0;
        }
    }
}
