/*
 * View model for one package card, shown either inside a compact card or in a larger panel, as
 * chosen by SetItemInCard through m_inCard. SetInfo fills the card from a PackageInfo and sets
 * colours and button visibility from the package state; it keeps the PackageInfo for later use.
 * TrackPackage and DeleteThisCp use that stored PackageInfo to send a single-package bind or
 * unbind request through ExpressData.g_comTool. CopyCpInfo puts the card's text on the clipboard,
 * with a debounce, and tells the user through the card container or the nearest ExpressInquiry
 * toast. MouseEnter and MouseLeave show the copy button on hover and, in panel mode, add or remove
 * a shadow.
 */
using System;
using System.Windows.Media;
using NS_CardTools;
using Prism.Commands;
using Prism.Mvvm;
using System.Windows;
using System.Windows.Threading;
using System.Globalization;
using System.Windows.Media.Effects;
using System.Windows.Controls;

namespace NS_CardExpress
{
    public class PackageItemViewModel : BindableBase
    {
        PackageItem packageItemView;

        /// <summary>
        /// Set by SetInfo and read by TrackPackage and DeleteThisCp to build their bind and unbind
        /// requests.
        /// </summary>
        public PackageInfo m_packageInfo = null;

        string _txtPhoneTail;

        string _txtState;

        string _txtDetail;

        string _txtHead;

        string _txtFootPackage;

        string _txtFootPhone;

        string _txtGetCode;

        /// <summary>
        /// Visibility's default value is Visible, so the head region and the separator line start
        /// out shown until SetItemInCard or SetInfo change them.
        /// </summary>
        Visibility _headRegionVisibility;
        
        Visibility _sepLineVisibility;

        //对外接口函数，有的时候让哪个卡片不能copy
        Visibility _btnCopyVisibility =  Visibility.Collapsed;

        Visibility _itemShadowVisibility =  Visibility.Collapsed;

        Visibility _btnStackVisibility = Visibility.Collapsed;
        Visibility _signButtonVisibility = Visibility.Collapsed;

        Visibility _trackVisibility = Visibility.Collapsed;

        Visibility _getCodeVisibility = Visibility.Collapsed;

        Brush _packageItemBg = Brushes.White;

        /// <summary>
        /// Null until SetInfo assigns them from its state handling.
        /// </summary>
        Brush _stateForeground = null;

        Brush _getCodeForeground = null;

        /// <summary>
        /// True means compact card mode: the copy tip goes to the card container and hover adds no
        /// shadow. False means panel mode: the tip is shown as a toast on the enclosing
        /// ExpressInquiry.
        /// </summary>
        public bool m_inCard = true;
        /// <summary>
        /// Starts at construction time, so a copy clicked within 800 ms of creating the item is
        /// also dropped by the debounce in CopyCpInfo.
        /// </summary>
        DateTime m_lastCopyTime = DateTime.UtcNow;

        Visibility _packageItemVisibility = Visibility.Visible;

        /// <summary>
        /// Loads the vendor logo from a URL off the calling thread; SetInfo starts the load.
        /// </summary>
        AsyncImageLoaderModel _asyncImageModel = new AsyncImageLoaderModel();
        public PackageItemViewModel(PackageItem view)
        {
            packageItemView = view;
           InitCommand(); 
        }
        public event EventHandler itemClick;
        public string TxtPhoneTail
        {
            get { return _txtPhoneTail; }
            set
            {
                _txtPhoneTail = value;
                RaisePropertyChanged("TxtPhoneTail");
            }
        }
        public string TxtState
        {
            get { return _txtState; }
            set
            {
                _txtState = value;
                RaisePropertyChanged("TxtState");
            }
        }
        public string TxtDetail
        {
            get { return _txtDetail; }
            set
            {
                _txtDetail = value;
                RaisePropertyChanged("TxtDetail");
            }
        }

        public string TxtHead
        {
            get { return _txtHead; }
            set
            {
                _txtHead = value;
                RaisePropertyChanged("TxtHead");
            }
        }
        public string TxtFootPackage
        {
            get { return _txtFootPackage; }
            set
            {
                _txtFootPackage = value;
                RaisePropertyChanged("TxtFootPackage");
            }
        }
        public string TxtFootPhone
        {
            get { return _txtFootPhone; }
            set
            {
                _txtFootPhone = value;
                RaisePropertyChanged("TxtFootPhone");
            }
        }
        public string TxtGetCode
        {
            get { return _txtGetCode; }
            set
            {
                _txtGetCode = value;
                RaisePropertyChanged("TxtGetCode");
            }
        }

       

        public Visibility BtnCopyVisibility
        {
            get { return _btnCopyVisibility; }
            set
            {
                _btnCopyVisibility = value;
                RaisePropertyChanged("BtnCopyVisibility");
            }
        }
        public Visibility ItemShadowVisibility
        {
            get { return _itemShadowVisibility; }
            set
            {
                _itemShadowVisibility = value;
                RaisePropertyChanged("ItemShadowVisibility");
            }
        }
        public Visibility HeadRegionVisibility
        {
            get { return _headRegionVisibility; }
            set
            {
                _headRegionVisibility = value;
                RaisePropertyChanged("HeadRegionVisibility");
            }
        }

        public Visibility BtnStackVisibility
        {
            get { return _btnStackVisibility; }
            set
            {
                _btnStackVisibility = value;
                RaisePropertyChanged("BtnStackVisibility");
            }
        }

        public Visibility SignButtonVisibility
        {
            get { return _signButtonVisibility; }
            set
            {
                _signButtonVisibility = value;
                RaisePropertyChanged("SignButtonVisibility");
            }
        }

        public Visibility TrackVisibility
        {
            get { return _trackVisibility; }
            set
            {
                _trackVisibility = value; 
                RaisePropertyChanged("TrackVisibility");
            }
        }
        public Visibility SepLineVisibility
        {
            get { return _sepLineVisibility; }
            set
            {
                _sepLineVisibility = value;
                RaisePropertyChanged("SepLineVisibility");
            }
        }

        public Visibility GetCodeVisibility
        {
            get { return _getCodeVisibility; }
            set
            {
                _getCodeVisibility = value;
                RaisePropertyChanged("GetCodeVisibility");
            }
        }

        public Brush PackageItemBg
        {
            get { return _packageItemBg; }
            set
            {
                _packageItemBg = value;
                RaisePropertyChanged("PackageItemBg");
            }
        }

        public Brush StateForeground
        {
            get { return _stateForeground; }
            set
            {
                _stateForeground = value;
                RaisePropertyChanged("StateForeground");
            }
        }

        public Brush GetCodeForeground
        {
            get { return _getCodeForeground; }
            set
            {
                _getCodeForeground = value;
                RaisePropertyChanged("GetCodeForeground");
            }
        }

        public AsyncImageLoaderModel AsyncImageModel
        {
            get { return _asyncImageModel; }
            set
            {
                _asyncImageModel = value;
                RaisePropertyChanged("AsyncImageModel");
            }
        }

        public Visibility PackageItemVisibility
        {
            get { return _packageItemVisibility; }
            set
            {
                _packageItemVisibility = value;
                RaisePropertyChanged("PackageItemVisibility");
            }
        }

        Effect _itemShadow = null;

        public Effect ItemShadow
        {
            get { return _itemShadow; }
            set
            {
                _itemShadow = value;
                RaisePropertyChanged("ItemShadow");
            }
        }
    
        public DelegateCommand BtnCopyCpInfo
        {
            get;set;
        }

        public DelegateCommand BtnTrackPackage
        {
            get; set;
        }
        private void InitCommand()
        {
            BtnCopyCpInfo = new DelegateCommand(CopyCpInfo);
            BtnTrackPackage = new DelegateCommand(TrackPackage);
        }
        /// <summary>
        /// The timestamp is updated before the debounce check, so rapid clicks keep pushing the
        /// window forward. For example, clicks at 2000, 2500 and 3000 ms: the first runs, the
        /// second is 500 ms after it and dropped, and the third is 500 ms after the second and also
        /// dropped.
        /// </summary>
        private void CopyCpInfo()
        {
            var time = DateTime.UtcNow;
            var dt = time- m_lastCopyTime;
            m_lastCopyTime = time;
            if (dt.TotalMilliseconds < 800)//防抖动处理，否则不知道为啥会发两次
                return;
            // Four lines: head (vendor name and tracking number), phone, state plus pickup code,
            // then detail. Any unset part concatenates as empty text.
            string cpInfo = TxtHead + "\r\n" + TxtPhoneTail + TxtFootPhone + "\r\n"+ TxtState + TxtGetCode + "\r\n" + TxtDetail;//与自己需求的数据格式相一致
            string CopyTipInfo,oldClipInfo;
            try
            {
                // Clipboard access can throw while another process holds the clipboard. Any
                // failure is swallowed, and the tip below is still shown even if nothing was
                // copied.
                oldClipInfo = Clipboard.GetText();
                if (cpInfo != oldClipInfo)
                {
                    ClipboardEX.SetText(cpInfo, 5);
                }
            }
            catch
            { }
            // In card mode the tip goes to the card container. In panel mode the code walks up the
            // visual tree from the item view until it reaches an ExpressInquiry or the root. If no
            // ExpressInquiry is found, no tip is shown.
            CopyTipInfo = GlobalTools.GetResourceValue("IDS_Express_CopyTip") as string;
            if (m_inCard)
            {
                GlobalTools.SendMessageToCardContainer(CopyTipInfo);
            }
            else
            {
                ExpressInquiry eq =null;
                DependencyObject c = this.packageItemView;
                do
                {
                    c=VisualTreeHelper.GetParent(c);
                    if(c== null)
                        break;
                    eq = c as ExpressInquiry;
                } while (eq == null);
                if(eq!=null)
                    eq.showToast(CopyTipInfo);
            }
        }

        /// <summary>
        /// Does nothing until SetInfo has stored a PackageInfo. The request binds exactly one
        /// tracking number with its vendor and carries the PackageInfo along for the response
        /// handling.
        /// </summary>
        private void TrackPackage()
        {
            if (m_packageInfo == null)
                return;
            
            ParaBindPackage data = new ParaBindPackage()
            {
                data = new BindPhoneNoData()
                {
                    operateType = ExpressData.OP_BIND_PACKAGE,
                    trackingNoList = new TrackingNo[1]
                    { new TrackingNo()
                      {trackingNo=this.m_packageInfo.trackingNo,
                         vendor =this.m_packageInfo.vendor
                      }}
                },
                m_packageInfo = this.m_packageInfo
            };
            // With no communication tool registered, the request is skipped, but the buttons are
            // still updated and the click is still reported.
            if (ExpressData.g_comTool != null)
                ExpressData.g_comTool.run_bindPackage(data);
            // After tracking, the track button is hidden. The button row stays visible only when
            // the sign button is showing, since that would be its only remaining button.
            TrackVisibility = Visibility.Collapsed;
            if (this.SignButtonVisibility ==Visibility.Visible)
            {
                BtnStackVisibility = Visibility.Visible;
            }
            else
            {
                BtnStackVisibility = Visibility.Collapsed;
            }
            NS_CardTools.IPC_Base.report("A001", "17", "04", "04_01", "", "", "", "", "track button clicked", "");
        }

        /// <summary>
        /// Hides the item at once, before the unbind request is sent; the item stays hidden even
        /// when g_comTool is null and no request goes out.
        /// </summary>
        public void DeleteThisCp(bool m_inUnSignPanel)
        {
            this.PackageItemVisibility = Visibility.Collapsed;
            if (ExpressData.g_comTool != null)
            {
                ParaBindPackage paraDel = new ParaBindPackage()
                {
                    data = new BindPhoneNoData() 
                    { 
                        operateType = ExpressData.OP_UNBIND_PACKAGE,
                        trackingNoList = new TrackingNo[1] 
                        { new TrackingNo() 
                          { 
                              trackingNo = this.m_packageInfo.trackingNo, 
                              vendor = this.m_packageInfo.vendor 
                          } 
                        } 
                    },
                    m_packageInfo = this.m_packageInfo
                };
                ExpressData.g_comTool.run_unbindPackage(paraDel);
            }
            if (!m_inCard)
            {
                // The position in the report is one-based and two digits. For example,
                // m_indexInPanel 0 gives "04_01" and 11 gives "04_12"; the default of -1 would
                // give "04_00". Reports are sent only in panel mode, and the message text depends
                // on which panel the item was removed from.
                if(m_inUnSignPanel)
                    NS_CardTools.IPC_Base.report("A005", "16", "04", "04_" + (this.m_indexInPanel + 1).ToString("D2"), "express", "", "", "", "unsign package rmv", "");
                else
                    NS_CardTools.IPC_Base.report("A005", "16", "04", "04_" + (this.m_indexInPanel + 1).ToString("D2"), "express", "", "", "", "signed package rmv", "");
            }
        }

        /// <summary>
        /// Position of this item in its panel, used only to build the report identifier in
        /// DeleteThisCp; -1 until an owner sets it.
        /// </summary>
        public int m_indexInPanel = -1;
        /// <summary>
        /// The copy button shows on hover in both modes; only panel mode adds the "defaultShadowS"
        /// shadow from application resources.
        /// </summary>
        public void MouseEnter()
        {
            BtnCopyVisibility = Visibility.Visible;
            if (!m_inCard)
            {
                PackageItemBg = Brushes.White;
                ItemShadow = Application.Current.Resources["defaultShadowS"] as Effect;
            }
        }

        public void MouseLeave()
        {
            BtnCopyVisibility = Visibility.Collapsed;
            if (!m_inCard)
            {
                PackageItemBg = Brushes.White;
                // UnsetValue is not an Effect, so the "as" cast yields null and the shadow is
                // removed.
                ItemShadow = (DependencyProperty.UnsetValue as Effect);
            }
        }

        /// <summary>
        /// m_inCard is set on the calling thread, while the brushes and visibilities are applied
        /// through the application dispatcher, so this may be called from a background thread.
        /// </summary>
        public void SetItemInCard(bool IsInCard)
        {
            m_inCard = IsInCard;
            Application.Current.Dispatcher.Invoke(()=>
            {
                if (IsInCard)
                {
                    PackageItemBg = Brushes.Transparent;
                    ItemShadowVisibility = Visibility.Collapsed;
                    HeadRegionVisibility =  Visibility.Collapsed;
                }
                else
                {
                    PackageItemBg = Brushes.White;
                    ItemShadowVisibility = Visibility.Visible;
                    HeadRegionVisibility =  Visibility.Visible;
                }
            });
        }

        /// <summary>
        /// Chooses the resource key for the role label. A role is taken only when trackingFlag is 0
        /// and role is set; the comparison is case-insensitive through ToUpper, so "sender" gives
        /// the send icon text. Every other case, including a null info, falls back to the check
        /// text.
        /// </summary>
        private string GetRoleID(PackageInfo info)
        {
            if (info == null)
                return "IDS_Express_TxtIconCheck";
            if(info.trackingFlag == 0)
            {
                if (info.role == null)
                    return "IDS_Express_TxtIconCheck";
                string upperRole = info.role.ToUpper();
                if (upperRole == "ADDRESSEE")
                    return "IDS_Express_TxtIconRecv";
                else if (upperRole == "SENDER")
                    return "IDS_Express_TxtIconSend";
                else
                    return "IDS_Express_TxtIconCheck";
            }
            else
            {
                return "IDS_Express_TxtIconCheck";
            }
        }
        /// <summary>
        /// Showing the sign button hides the track button, even if SetInfo had just made it
        /// visible.
        /// </summary>
        public void ShowSignButton()
        {
            BtnStackVisibility = Visibility.Visible;
            SignButtonVisibility = Visibility.Visible;
            TrackVisibility = Visibility.Collapsed;
        }
        /// <summary>
        /// A null info leaves the item unchanged. The order matters: the button visibility set from
        /// hideTrack can be overridden later by the state handling, for example by ShowSignButton
        /// for DELIVERING or by the FINISH and failure branches.
        /// </summary>
        public void SetInfo(PackageInfo info,bool hideTrack, bool mayShowSignButton = false)
        {
            if (info == null)
                return;
            // When signing may be shown, the current sign-button visibility is left as is here;
            // only a DELIVERING state below turns it on.
            if (!mayShowSignButton)//实现签收搁置逻辑
            {
                SignButtonVisibility = Visibility.Collapsed;
            }
            if (hideTrack)
            {
                TrackVisibility = Visibility.Collapsed;
                BtnStackVisibility = Visibility.Collapsed;
            }
            else
            {
                TrackVisibility = Visibility.Visible;
                BtnStackVisibility = Visibility.Visible;
            }
            m_packageInfo = info;
            try
            {
                TxtHead = info.vendorName + " " + info.trackingNo;
            }
            catch
            { }
            // The role and state labels are bound as resource references, so they follow later
            // resource-dictionary changes, such as a language switch, without another SetInfo
            // call.
            packageItemView.ui_role.SetResourceReference(TextBlock.TextProperty, GetRoleID(info));
            TxtFootPackage = TxtHead;

            // Only the last four characters are kept; for example, "13800001234" gives "1234".
            if (info.phoneNo != null && info.phoneNo.Length >= 4)//简单的做个字符串截取方法，截取phoneTail和 folootPhoneTail
            {
                TxtFootPhone = info.phoneNo.Substring(info.phoneNo.Length - 4);
            }
            else
            {
                TxtFootPhone = "";
                TxtPhoneTail = "";
                // Hidden rather than Collapsed, so the separator keeps its layout space. No branch
                // here sets it back to Visible.
                SepLineVisibility = Visibility.Hidden;
            }
            if (info.operateMessage != null)
            {
                string dateTimeStr = "";
                try
                {
                    // operateTime must be exactly fourteen digits, year to second. A null or
                    // malformed value throws, leaves dateTimeStr empty, and the detail then shows
                    // the message alone.
                    DateTime dt = DateTime.ParseExact(info.operateTime, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                    // The parsed time is treated as UTC and shifted by the machine's current local
                    // offset; for example, at UTC+8, 28800 seconds are added.
                    int offsetSec = (int)(DateTime.Now - DateTime.UtcNow).TotalSeconds;
                    dt = dt.AddSeconds(offsetSec);
                    dateTimeStr = dt.ToLongDateString() + " " + dt.ToShortTimeString() + "  ";
                }
                catch
                { }

                // A successfully formatted time always ends with two spaces after the date and
                // time, so the length test separates it from the empty failure value.
                if (dateTimeStr != null && dateTimeStr.Length > 3)
                {
                    TxtDetail = dateTimeStr + info.operateMessage;
                }
                else
                {
                    TxtDetail = info.operateMessage;
                }
            }
            else
            {
                TxtDetail = "";
            }
            try
            {
                // A missing vendorLogo, small image or URL throws a NullReferenceException, which
                // is caught and logged; the rest of SetInfo still runs.
                string vendorLogoURL = info.vendorLogo.small.url;
                AsyncImageModel.LoadImageAsync(vendorLogoURL);
            }
            catch
            {
                ExpressData.sm_log.Error("setInfo load logo image error.");
            }
            try
            {
                // A null state throws here, and the catch then skips all state-based styling
                // below, leaving the colours and pickup-code fields from any earlier call.
                var state = info.state.ToUpper();
                if (mayShowSignButton && state == "DELIVERING")
                {
                    ShowSignButton();
                }
                packageItemView.ui_state.SetResourceReference(TextBlock.TextProperty, ExpressData.StateID(state));
                GetCodeVisibility = Visibility.Collapsed;
                TxtState = "";
                TxtGetCode = "";
                // The foregrounds are reset to the standard brush (black at 0.9 opacity) on every
                // call, so a reused item does not keep orange from an earlier AGENT or DELIVERING
                // state.
                SolidColorBrush brush_orange = new SolidColorBrush(Color.FromRgb(255, 117, 0));
                SolidColorBrush brush_standard = new SolidColorBrush(Color.FromRgb(0, 0, 0));
                brush_standard.Opacity = 0.9;
                StateForeground = brush_standard;//要恢复色彩啊，DELEVERING 的时候是橙色，
                GetCodeForeground = brush_standard;
                // AGENT shows the pickup code only when one is present. The "{0}" placeholder is
                // removed from the label, because the code is shown in its own text with the
                // orange brush.
                if (state == "AGENT")
                {
                    if (info.getcode != null && info.getcode.Length > 0)
                    {
                        string str = GlobalTools.GetResourceValue("IDS_Express_Code") as string;
                        str = str.Replace("{0}", "");
                        TxtState = str;
                        TxtGetCode = info.getcode;
                        GetCodeVisibility = Visibility.Visible;
                    }
                    StateForeground = brush_orange;
                    GetCodeForeground = brush_orange;
                }
                else if (state == "DELIVERING")
                {
                    StateForeground = brush_orange;
                }
                else if (state == "FINISH")
                {
                    // A finished package hides both the copy and sign buttons. The copy button can
                    // still reappear through MouseEnter or ChangeCopyVisibility.
                    BtnCopyVisibility = Visibility.Collapsed;
                    this.SignButtonVisibility = Visibility.Collapsed;
                }
                else if (state == "REJECT" || "RETURN" == state || "FAILED" == state)
                {
                    SignButtonVisibility = Visibility.Collapsed;
                }
            }
            catch
            { }
        }

        public void ChangeCopyVisibility(bool isShow)
        {
            this.BtnCopyVisibility = (isShow ?  Visibility.Visible : Visibility.Collapsed);
        }

    }
}
