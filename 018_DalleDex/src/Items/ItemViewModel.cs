/*
 * Turns one CommonFileInfo into bindable display state for a file card. The constructor stores the
 * file and its count, then UpdateContext runs ShowFileInfo, which picks a layout by FileType,
 * followed by UpdateDocNumText, which sets the count badge and the check state. The layout helpers
 * each clear both icon strings before setting one of them along with its visibility flags, the
 * caption and the caption height, so the last helper called decides how the card looks. The check
 * state and the badge come from MainControl's ListCheckedInfo and DicAllInfoCollection, which are
 * read on every update.
 */
using DalleDex.Common;
using System.Collections.ObjectModel;
using System.Windows;
using System.Linq;
using System.Windows.Media.Imaging;

namespace DalleDex.Items
{
    /// <summary>
    /// Each instance backs one card. Every property setter below stores the value and then calls
    /// DoNotify with the property's own name, even when the value has not changed.
    /// </summary>
    public class ItemViewModel : NotifyBase
    {
        /// <summary>
        /// Source data read by ShowFileInfo and UpdateDocNumText. Setting it raises no
        /// notification, so call UpdateContext after replacing it to refresh the card.
        /// </summary>
        public CommonFileInfo commonFileInfo { get; set; }

        public Visibility HoveredBorderVisibility
        {
            get { return hoveredBorderVisibility; }
            set
            {
                hoveredBorderVisibility = value;
                // Hovering also drives SingleCirculationVisibility unless the isITVersion flag is
                // set. When that flag is set, the single-circulation menu keeps its last value,
                // which is Hidden by default.
                if (!MainControl.Instance().isITVersion)
                {
                    // 运营是多设备推送不展示悬浮菜单
                    SingleCirculationVisibility = value;
                }
                DoNotify("HoveredBorderVisibility");
            }
        }

        private Visibility hoveredBorderVisibility = Visibility.Hidden;

        private Visibility singleCirculationVisibility = Visibility.Hidden;
        public Visibility SingleCirculationVisibility
        {
            get { return singleCirculationVisibility; }
            set
            {
                singleCirculationVisibility = value;
                DoNotify("SingleCirculationVisibility");
            }
        }

        private double width;
        /// <summary>
        /// Initial Width of every card, written to the field in the constructor so no notification
        /// is raised; ITEMHEIGHT plays the same role for Height.
        /// </summary>
        public const int ITEMWIDTH = 214;
        private double height;
        public const int ITEMHEIGHT = 92;
        private string itemText;
        public const int TEXTMAXWIDTH = 128;
        public const int TEXTMINWIDTH = 90;
        /// <summary>
        /// Caption heights: IconWordType uses the taller 38 for text content, while
        /// IconFilenameType uses 22 under a file name and size.
        /// </summary>
        public const int TEXTMAXHEIGHT = 38;
        public const int TEXTMINHEIGHT = 22;
        private string typeIcon;
        private string imageIcon;
        private string itemSize;
        private int iconBorderWidth;
        private int iconBorderHeight;//当图标宽高超过表格大小需要此变量
        private double itemTextHeight;
        /// <summary>
        /// Badge widths chosen in UpdateDocNumText by digit count: 20 for a plain number, 26 for
        /// one digit over one digit, 32 for one digit over two or more, and 38 for two or more over
        /// two or more.
        /// </summary>
        public const int NORMALWIDTH = 20;
        public const int ONEANDONEWIDTH = 26;
        public const int ONEANDTWOWIDTH = 32;
        public const int TWOANDTWOWIDTH = 38;
        private Visibility itemSizeVisibility;
        private BitmapImage moreImage;
        /// <summary>
        /// Nullable so the check box can be three-state: true when all grouped files are checked,
        /// false when none are, and null when only some are.
        /// </summary>
        private bool? itemChecked;
        /// <summary>
        /// Default icon border size set in the constructor; DealWithDocType may lower
        /// IconBorderWidth and IconBorderHeight below it for small thumbnails.
        /// </summary>
        public const int ICONWIDTH = 48;
        public const int ICONHEIGHT = 48;
        private Visibility itemCheckedVisibility;
        /// <summary>
        /// Public backing field for DocNum; writing it directly skips the DocNum notification.
        /// </summary>
        public int docNum;
        private string docNumText;
        private double docNumTextWidth;
        private Visibility docNumVisibility;
        private string imageBackGround;
        private Visibility imageBackGroundVisibility;
        private Visibility infoVisibility;
        private bool isAllowClick;
        private Visibility videoIconVisibility;
        private Visibility typeIconVisibility;
        private Visibility imageIconVisibility;
        //所有在线设备信息二维码连接对应的设备信息，传内容时首选显示这个
        private ObservableCollection<DeviceModel> listDeviceInfo;

        public const int BYTESTOREAD = 100;//Bytes

        public double Width
        {
            get { return width; }
            set
            {
                width = value;
                DoNotify("Width");
            }
        }

        public double Height
        {
            get { return height; }
            set
            {
                height = value;
                DoNotify("Height");
            }
        }

        public string ItemText
        {
            get { return itemText; }
            set
            {
                itemText = value;
                DoNotify("ItemText");
            }
        }

        public string TypeIcon
        {
            get { return typeIcon; }
            set
            {
                typeIcon = value;
                DoNotify("TypeIcon");
            }
        }

        public string ImageIcon
        {
            get { return imageIcon; }
            set
            {
                imageIcon = value;
                DoNotify("ImageIcon");
            }
        }

        public string ItemSize
        {
            get { return itemSize; }
            set
            {
                itemSize = value;
                DoNotify("ItemSize");
            }
        }

        public int IconBorderWidth
        {
            get { return iconBorderWidth; }
            set
            {
                iconBorderWidth = value;
                DoNotify("IconBorderWidth");
            }
        }

        public int IconBorderHeight
        {
            get { return iconBorderHeight; }
            set
            {
                iconBorderHeight = value;
                DoNotify("IconBorderHeight");
            }
        }

        public BitmapImage MoreImage
        {
            get { return moreImage; }
            set
            {
                moreImage = value;
                DoNotify("MoreImage");
            }
        }

        public bool? ItemChecked
        {
            get { return itemChecked; }
            set
            {
                itemChecked = value;
                DoNotify("ItemChecked");
            }
        }

        public Visibility ItemCheckedVisibility
        {
            get { return itemCheckedVisibility; }
            set
            {
                itemCheckedVisibility = value;
                DoNotify("ItemCheckedVisibility");
            }
        }

        /// <summary>
        /// Number of files the card stands for. UpdateDocNumText hides the badge when this is 1 or
        /// less.
        /// </summary>
        public int DocNum
        {
            get { return docNum; }
            set
            {
                docNum = value;
                DoNotify("DocNum");
            }
        }

        public string DocNumText
        {
            get { return docNumText; }
            set
            {
                docNumText = value;
                DoNotify("DocNumText");
            }
        }

        public double DocNumTextWidth
        {
            get { return docNumTextWidth; }
            set
            {
                docNumTextWidth = value;
                DoNotify("DocNumTextWidth");
            }
        }

        public Visibility DocNumVisibility
        {
            get { return docNumVisibility; }
            set
            {
                docNumVisibility = value;
                DoNotify("DocNumVisibility");
            }
        }

        public string ImageBackGround
        {
            get { return imageBackGround; }
            set 
            { 
                imageBackGround = value;
                DoNotify("ImageBackGround");
            }
        }

        public Visibility ImageBackGroundVisibility
        {
            get { return imageBackGroundVisibility; }
            set 
            { 
                imageBackGroundVisibility = value;
                DoNotify("ImageBackGroundVisibility");
            }
        }

        public Visibility InfoVisibility
        {
            get { return infoVisibility; }
            set 
            { 
                infoVisibility = value;
                DoNotify("InfoVisibility");
            }
        }

        public Visibility ItemSizeVisibility
        {
            get { return itemSizeVisibility; }
            set
            {
                itemSizeVisibility = value;
                DoNotify("ItemSizeVisibility");
            }
        }

        public Visibility VideoIconVisibility
        {
            get { return videoIconVisibility; }
            set
            {
                videoIconVisibility = value;
                DoNotify("VideoIconVisibility");
            }
        }

        public Visibility TypeIconVisibility
        {
            get { return typeIconVisibility; }
            set
            {
                typeIconVisibility = value;
                DoNotify("TypeIconVisibility");
            }
        }

        public Visibility ImageIconVisibility
        {
            get { return imageIconVisibility; }
            set
            {
                imageIconVisibility = value;
                DoNotify("ImageIconVisibility");
            }
        }

        public double ItemTextHeight
        {
            get { return itemTextHeight; }
            set
            {
                itemTextHeight = value;
                DoNotify("ItemTextHeight");
            }
        }

        public bool IsallowClick
        {
            get { return isAllowClick; }
            set
            {
                isAllowClick = value;
                DoNotify("IsallowClick");
            }
        }

        // 将FileInfo的信息更改至ViewModel的信息
        public void ShowFileInfo()
        {
            Logger.Debug("[ShowFileInfo] CommonFileInfo FileType:" + commonFileInfo.FileType);
            // FileType chooses the layout. DOC and IMAGE show the file or its thumbnail, TEXT
            // shows Text under the text icon, and HTML chooses based on which of Text and
            // SubImagePath are present. Any other type leaves every display property unchanged.
            switch (commonFileInfo.FileType)
            {
                case FileTypeEnum.DOC:
                    DealWithDocType(commonFileInfo);
                    break;
                case FileTypeEnum.TEXT:
                    IconWordType("pack://application:,,,/DalleDex;component/Resources/images/2x/ic_Text@2x.png", commonFileInfo.Text);
                    break;
                case FileTypeEnum.IMAGE:
                    DealWithImage(commonFileInfo);
                    break;
                case FileTypeEnum.HTML:
                    DealWithHtml(commonFileInfo);
                    break;
                default:
                    break;
            }
        }

        private void DealWithDocType(CommonFileInfo commonFileInfo)
        {
            // ChooseDocType returns a relative resource name, which the branches below compare
            // against the image and video icon names before passing the result to IconFilenameType
            // with the file name and size.
            string typeIconName = UICommonTools.ChooseDocType(commonFileInfo.FilePath);
            Logger.Debug("[ShowFileInfo] typeIconName : " + typeIconName);
            if (typeIconName == "2x/ic_images@2x.png")
            {
                // An image file shows its own thumbnail only if IsRealImage accepts the file and a
                // thumbnail path exists. The border takes the thumbnail size capped at 48 per
                // side, so a thumbnail 30 wide and 100 high gives a border width of 30 and a
                // border height of 48.
                if (UICommonTools.IsRealImage(commonFileInfo.FilePath) && !string.IsNullOrEmpty(commonFileInfo.SubImagePath))
                {
                    int width;
                    int height;
                    UICommonTools.GetImageWidthHeight(commonFileInfo.SubImagePath, out width, out height);
                    IconBorderHeight = height < 48 ? height : 48;
                    IconBorderWidth = width < 48 ? width : 48;
                    IconFilenameType(commonFileInfo.SubImagePath, commonFileInfo.FileName,
                        commonFileInfo.FileSize);
                }
                else
                {
                    Logger.Debug("[ShowFileInfo] Not Real Image");
                    // Otherwise the generic image resource icon is used.
                    IconFilenameType("pack://application:,,,/DalleDex;component/Resources/images/" + typeIconName,
                    commonFileInfo.FileName, commonFileInfo.FileSize);
                }
            }
            else if (typeIconName == "2x/ic_Video@2x.png" && !string.IsNullOrEmpty(commonFileInfo.SubImagePath))
            {
                // A video with a thumbnail shows the thumbnail. A video without one falls through
                // to the last branch and gets its resource icon.
                IconFilenameType(commonFileInfo.SubImagePath,
                commonFileInfo.FileName, commonFileInfo.FileSize);
            }
            else
            {
                // Every other document type shows its resource icon, built by appending
                // ChooseDocType's name to the pack URI prefix.
                IconFilenameType("pack://application:,,,/DalleDex;component/Resources/images/" + typeIconName,
                commonFileInfo.FileName, commonFileInfo.FileSize);
            }
        }

        //image使用原图或者缩略图
        private void DealWithImage(CommonFileInfo commonFileInfo)
        {
            string path;
            // Prefers the thumbnail and falls back to the full file path. The caption is FileName,
            // not Text.
            if (string.IsNullOrEmpty(commonFileInfo.SubImagePath))
            {
                path = commonFileInfo.FilePath;
            }
            else
            {
                path = commonFileInfo.SubImagePath;
            }
            IconWordType(path, commonFileInfo.FileName);
        }

        //html有可能是text+subpath；text；subpath
        private void DealWithHtml(CommonFileInfo commonFileInfo)
        {
            // Text plus a thumbnail: the thumbnail is shown with the text if IsRealImage accepts
            // it; otherwise the generic image icon is shown with the text.
            if (!string.IsNullOrEmpty(commonFileInfo.Text) && !string.IsNullOrEmpty(commonFileInfo.SubImagePath))
            {
                bool isRealImage = UICommonTools.IsRealImage(commonFileInfo.SubImagePath);
                if (!isRealImage)
                {
                    IconWordType("pack://application:,,,/DalleDex;component/Resources/images/2x/ic_images@2x.png", commonFileInfo.Text);
                }
                else
                {
                    IconWordType(commonFileInfo.SubImagePath, commonFileInfo.Text);
                }
            }
            else if (!string.IsNullOrEmpty(commonFileInfo.Text))
            {
                // Text only: the text icon with the text as caption.
                IconWordType("pack://application:,,,/DalleDex;component/Resources/images/2x/ic_Text@2x.png", commonFileInfo.Text);
            }
            else if (!string.IsNullOrEmpty(commonFileInfo.SubImagePath))
            {
                // Thumbnail only: the caption falls back to FileName because there is no text. If
                // both Text and SubImagePath are empty, nothing is changed.
                bool isRealImage = UICommonTools.IsRealImage(commonFileInfo.SubImagePath);
                if (!isRealImage)
                {
                    IconWordType("pack://application:,,,/DalleDex;component/Resources/images/2x/ic_images@2x.png", commonFileInfo.FileName);
                }
                else
                {
                    IconWordType(commonFileInfo.SubImagePath, commonFileInfo.FileName);
                }
            }
        }

        public ObservableCollection<DeviceModel> ListDeviceInfo
        {
            get { return listDeviceInfo; }
            set
            {
                listDeviceInfo = value;
                DoNotify("ListDeviceInfo");
            }
        }

        // ItemViewModel构造方法
        public ItemViewModel(CommonFileInfo info,int num)
        {
            // commonFileInfo and docNum must be set before UpdateContext, which reads both. Width,
            // height and the icon border are written to their fields directly, so no notifications
            // are raised for them here.
            commonFileInfo = info;
            width = ITEMWIDTH;
            height = ITEMHEIGHT;
            iconBorderWidth = ICONWIDTH;
            iconBorderHeight = ICONHEIGHT;
            docNum = num;
            // ItemChecked starts false, but UpdateDocNumText may raise it to true or null based on
            // the shared checked list.
            ItemChecked = false;
            ItemCheckedVisibility = Visibility.Collapsed;
            IsallowClick = true;
            listDeviceInfo = new ObservableCollection<DeviceModel>();

            // Fills in the icon, caption and badge. The icon border defaults are already in place,
            // so DealWithDocType can lower them.
            UpdateContext();

            MoreImage = new BitmapImage(new System.Uri("pack://application:,,,/DalleDex;component/Resources/images/2x/ic_card_Menu@2x.png"));
        }

        /// <summary>
        /// Rebuilds display state from commonFileInfo and DocNum, running ShowFileInfo first and
        /// the badge second. Neither step resets IconBorderWidth or IconBorderHeight to 48, so a
        /// cap from an earlier call can remain for non-image files.
        /// </summary>
        public void UpdateContext()
        {
            Logger.Debug("[UpdateContext] ListViewModel Start UpdateContext");

            ShowFileInfo();
            UpdateDocNumText();
        }

        /// <summary>
        /// Layout for a file card: an icon, with the file name and formatted size below it. An
        /// empty path is replaced by the video resource icon.
        /// </summary>
        public void IconFilenameType(string path, string fileName, string fileSize)
        {
            Logger.Debug("[IconFilenameType] path : " + path + " fileName : " + fileName +" fileSize : " + fileSize);
            // Both icon strings are cleared first so an icon from a previous layout cannot linger.
            ImageIcon = string.Empty;
            TypeIcon = string.Empty;
            if (string.IsNullOrEmpty(path))
            {
                path = "pack://application:,,,/DalleDex;component/Resources/images/2x/ic_Video@2x.png";
            }
            // CompareTo uses culture-sensitive ordering. A result of 1, as for a pack URI that
            // starts with this bare prefix and continues past it, routes the path to TypeIcon; any
            // other result routes it to ImageIcon.
            if (path.CompareTo("pack://application:,,,/DalleDex;component/Resources/images/") == 1)
            {
                TypeIcon = path;
                TypeIconVisibility = Visibility.Visible;
                ImageIconVisibility = Visibility.Collapsed;
                VideoIconVisibility = Visibility.Collapsed;
            }
            else
            {
                // A file path or thumbnail is stored in ImageIcon, while VideoIconVisibility is
                // the flag made visible for it.
                ImageIcon = path;
                if (string.IsNullOrEmpty(ImageIcon))
                {
                    TypeIcon = "pack://application:,,,/DalleDex;component/Resources/images/2x/ic_Video@2x.png";
                    ImageIconVisibility = Visibility.Collapsed;
                    TypeIconVisibility = Visibility.Visible;
                    VideoIconVisibility = Visibility.Collapsed;
                }
                else
                {
                    ImageIconVisibility = Visibility.Collapsed;
                    TypeIconVisibility = Visibility.Collapsed;
                    VideoIconVisibility = Visibility.Visible;
                }
            }
            ItemText = fileName;
            // The size string is parsed to bytes by StrSizeToByte and then reformatted by
            // SizeToFormat before display.
            fileSize = CommonTools.SizeToFormat(CommonTools.StrSizeToByte(fileSize));
            ItemSize = fileSize;
            // File cards use the short caption height and show the info and size rows, with the
            // full-card background hidden.
            ItemTextHeight = TEXTMINHEIGHT;
            ImageBackGroundVisibility = Visibility.Hidden;
            InfoVisibility = Visibility.Visible;
            ItemSizeVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Full-card image layout: the path becomes the background, and the info row, size row and
        /// all three icons are hidden.
        /// </summary>
        public void ImageBackgroundType(string path)
        {
            Logger.Debug("[IconFilenameType] path : " + path);
            TypeIcon = string.Empty;
            ImageIcon = string.Empty;
            ImageBackGround = path;
            ImageBackGroundVisibility = Visibility.Visible;
            InfoVisibility = Visibility.Hidden;
            ItemSizeVisibility = Visibility.Hidden;
            ImageIconVisibility = Visibility.Collapsed;
            TypeIconVisibility = Visibility.Collapsed;
            VideoIconVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Layout for text-like content: an icon and a caption at height 38, with no size row.
        /// </summary>
        public void IconWordType(string path, string text)
        {
            Logger.Debug("[IconFilenameType] path : " + path + " text : " + text);
            TypeIcon = string.Empty;
            ImageIcon = string.Empty;
            // Same prefix check as in IconFilenameType, but here a non-resource path is shown
            // through ImageIconVisibility rather than the video flag.
            if(path.CompareTo("pack://application:,,,/DalleDex;component/Resources/images/") == 1)
            {
                TypeIcon = path;
                ImageIconVisibility = Visibility.Collapsed;
                TypeIconVisibility = Visibility.Visible;
            }
            else
            {
                ImageIcon = path;
                TypeIconVisibility = Visibility.Collapsed;
                ImageIconVisibility = Visibility.Visible;
            }

            ItemText = text;
            ItemTextHeight = TEXTMAXHEIGHT;
            InfoVisibility = Visibility.Visible;
            ItemSizeVisibility = Visibility.Collapsed;
            ImageBackGroundVisibility = Visibility.Collapsed;
            VideoIconVisibility = Visibility.Collapsed;

        }

        public void UpdateDocNumText()
        {
            Logger.Debug("[UpdateDocNumText] DocNum:" + DocNum);
            // A file whose Id is in ListCheckedInfo is marked checked. This method never clears
            // ItemChecked when the Id is absent and DocNum is 1 or less.
            bool bHas = (MainControl.Instance().ListCheckedInfo.Exists(checkFile => checkFile.Id == commonFileInfo.Id));
            if (bHas)
            {
                ItemChecked = true;
            }

            // Single items show no badge. docNumVisibility is written to the field, so neither
            // this branch nor the ones below raise a DocNumVisibility notification.
            if (DocNum <= 1)
            {
                DocNumText = string.Empty;
                docNumVisibility = Visibility.Collapsed;
            }
            else
            {
                // Without a group entry in DicAllInfoCollection, the badge shows DocNum alone and
                // the check state from above stays as it is.
                if (!MainControl.Instance().DicAllInfoCollection.Keys.Contains(commonFileInfo))
                {
                    DocNumText = DocNum.ToString();
                    docNumVisibility = Visibility.Visible;
                }
                else
                {
                    ItemViewCollection itemViewCollection = MainControl.Instance().DicAllInfoCollection[commonFileInfo];
                    int fileCount = 0;
                    // Counts grouped files whose Id appears in ListCheckedInfo, skipping null
                    // entries; for example, 3 checked files in a group of 12 give a fileCount of
                    // 3.
                    foreach (var item in itemViewCollection.itemViewCollectionModel.commonFileInfoList)
                    {
                        if (item != null)
                        {
                            bool flag = (MainControl.Instance().ListCheckedInfo.Exists(checkFile => checkFile.Id == item.Id));
                            if (flag)
                            {
                                fileCount += 1;
                            }
                        }
                    }
                    // Default badge width for a plain number; only the partial case widens it.
                    DocNumTextWidth = NORMALWIDTH;
                    // A count equal to or above DocNum counts as fully checked, including when the
                    // group list holds more checked entries than DocNum.
                    if (fileCount == DocNum || fileCount > DocNum)
                    {
                        DocNumText = DocNum.ToString();
                        ItemChecked = true;
                        ItemCheckedVisibility = Visibility.Visible;
                    }
                    else if (fileCount == 0)
                    {
                        // None checked: the badge shows DocNum and the check box is unchecked and
                        // hidden.
                        DocNumText = DocNum.ToString();
                        ItemChecked = false;
                        ItemCheckedVisibility = Visibility.Hidden;
                    }
                    else
                    {
                        // Partial: the badge reads "3/12" and the check box becomes indeterminate
                        // (null). The width follows digit counts: 3/5 gives 26, 3/12 gives 32 and
                        // 12/15 gives 38. fileCount is below DocNum here, so it never has more
                        // digits than DocNum.
                        DocNumText = fileCount.ToString() + "/" + DocNum.ToString();
                        if (fileCount.ToString().Length == 1 && DocNum.ToString().Length == 1)
                        {
                            DocNumTextWidth = ONEANDONEWIDTH;
                        }
                        else if (fileCount.ToString().Length == 1 && DocNum.ToString().Length > 1)
                        {
                            DocNumTextWidth = ONEANDTWOWIDTH;
                        }
                        else if (fileCount.ToString().Length > 1 && DocNum.ToString().Length > 1)
                        {
                            DocNumTextWidth = TWOANDTWOWIDTH;
                        }
                        ItemChecked = null;
                        ItemCheckedVisibility = Visibility.Visible;
                    }
                    docNumVisibility = Visibility.Visible;
                }
            }
        }

    }
}
