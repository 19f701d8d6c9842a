/*
 * View-model for the weather card. String properties hold display text and image paths, Visibility
 * properties switch panels and tips, and m_arr exposes a fixed list of 24 SlotData cells. Every
 * property setter stores its value and raises PropertyChanged with the property's own name, even
 * when the value is unchanged. The constructor fills the 24 cells once and wraps them in an
 * ObservableCollection, so changes inside a SlotData reach the view through that cell's own
 * notifications.
 */
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace NS_CardWeather
{
    public class UIData : BindableBase
    {
        /// <summary>
        /// 背景图字段
        /// </summary>
        private string bgPath;
        /// <summary>
        /// Image paths such as this are kept as plain strings; loading the images is left to the
        /// bound view.
        /// </summary>
        public string m_bgPath
        {
            get { return bgPath; }
            set 
            {
                bgPath = value;
                RaisePropertyChanged("m_bgPath");
            }
        }


        /// <summary>
        /// 当前温度
        /// </summary>
        private string curTemp;
        public string m_curTemp
        {
            get { return curTemp; }
            set
            {
                curTemp = value;
                RaisePropertyChanged("m_curTemp");
            }
        }

        /// <summary>
        /// 概述图片查看
        /// </summary>
        private string curSkyConditionPicPath;
        public string m_curSkyConditionPicPath
        {
            get { return curSkyConditionPicPath; }
            set
            {
                curSkyConditionPicPath = value;
                RaisePropertyChanged("m_curSkyConditionPicPath");
            }
        }
        /// <summary>
        /// 城市、地区、省
        /// </summary>
        private string location;
        /// <summary>
        /// A single string holds the combined place text; composing city, area and province happens
        /// before assignment.
        /// </summary>
        public string m_location
        {
            get { return location; }
            set
            {
                location = value;
                RaisePropertyChanged("m_location");
            }
        }
        /// <summary>
        /// 定位图标1
        /// </summary>
        private string locIcon1;
        /// <summary>
        /// Two separate location icon paths, m_locIcon1 and m_locIcon2, each bound on its own.
        /// </summary>
        public string m_locIcon1
        {
            get { return locIcon1; }
            set
            {
                locIcon1 = value;
                RaisePropertyChanged("m_locIcon1");
            }
        }
        /// <summary>
        /// 定位图标2
        /// </summary>
        private string locIcon2;
        public string m_locIcon2
        {
            get { return locIcon2; }
            set
            {
                locIcon2 = value;
                RaisePropertyChanged("m_locIcon2");
            }
        }
        /// <summary>
        /// m_airVisible
        /// </summary>
        private Visibility airVisible;

        /// <summary>
        /// The backing field has no initializer, so it starts at Visibility.Visible, the enum's
        /// default. The tip fields below start Collapsed instead.
        /// </summary>
        public Visibility m_airVisible
        {
            get { return airVisible; }
            set 
            {
                airVisible = value;
                RaisePropertyChanged("m_airVisible");
            }
        }

        /// <summary>
        /// ID:001：晴
        /// </summary>
        public string m_sunnyID = null;
        /// <summary>
        /// m_sunnyID and m_airID are plain public fields without notification, so assigning them
        /// updates no binding.
        /// </summary>
        public string m_airID = null;

        /// <summary>
        /// sunny
        /// </summary>
        private string sunny;
        public string m_sunny
        {
            get { return sunny; }
            set 
            { 
                sunny = value;
                RaisePropertyChanged("m_sunny");
            }
        }

        /// <summary>
        /// air
        /// </summary>
        private string air;
        public string m_air
        {
            get { return air; }
            set 
            {
                air = value;
                RaisePropertyChanged("m_air");
            }
        }

        /// <summary>
        /// maxTemp
        /// </summary>
        private string maxTemp;
        /// <summary>
        /// Max and min temperatures are strings, so any unit or formatting is applied before
        /// assignment.
        /// </summary>
        public string m_maxTemp
        {
            get { return maxTemp; }
            set 
            { 
                maxTemp = value;
                RaisePropertyChanged("m_maxTemp");
            }
        }

        /// <summary>
        /// minTemp
        /// </summary>
        private string minTemp;
        public string m_minTemp
        {
            get { return minTemp; }
            set 
            { 
                minTemp = value;
                RaisePropertyChanged("m_minTemp");
            }
        }

        /// <summary>
        /// arr
        /// </summary>
        private List<SlotData> slotList;
        /// <summary>
        /// After construction this holds the same SlotData objects as slotList, but in its own
        /// collection.
        /// </summary>
        private ObservableCollection<SlotData> arr;
        //创建列表
        private void CreateSlotList()
        {
            // Creates the list only if it is missing and fills it only when empty, so calling this
            // again never grows it past 24.
            if (slotList == null)
            {
                slotList = new List<SlotData>();
            }
            if (slotList.Count <= 0)
            {
                for (int i = 0; i < 24; i++)
                {
                    slotList.Add(new SlotData());
                }
            }
        }

        /// <summary>
        /// Replacing the collection notifies bindings, but slotList keeps the old cells, so
        /// afterwards the two no longer hold the same objects.
        /// </summary>
        public ObservableCollection<SlotData> m_arr
        {
            get { return arr; }
            set 
            {
                arr = value;
                RaisePropertyChanged("m_arr");
            }
        }

        /// <summary>
        /// Starts hidden; Collapsed also frees the tip's layout space, unlike Hidden.
        /// </summary>
        private Visibility netErrTipVisible = Visibility.Collapsed;
        /// <summary>
        /// 网络错误
        /// </summary>
        public Visibility m_netErrTipVisible
        {
            get { return netErrTipVisible; }
            set { netErrTipVisible = value; RaisePropertyChanged("m_netErrTipVisible"); }
        }

        private Visibility loadingTipVisible = Visibility.Collapsed;
        /// <summary>
        ///  加载中提示
        /// </summary>
        public Visibility m_loadingTipVisible
        {
            get { return loadingTipVisible; }
            set { loadingTipVisible = value; RaisePropertyChanged("m_loadingTipVisible"); }
        }
        private Visibility noResTipVisible = Visibility.Collapsed;
        /// <summary>
        /// 无数据
        /// </summary>
        public Visibility m_noResTipVisible
        {
            get { return noResTipVisible; }
            set { noResTipVisible = value; RaisePropertyChanged("m_noResTipVisible"); }
        }

        public UIData()
        {
            // This must run before the collection is built: with slotList still null, the
            // ObservableCollection constructor would throw.
            CreateSlotList();

            // Assigns the field directly, so no change notification is raised during construction.
            // The new collection copies the 24 references from slotList.
            arr = new ObservableCollection<SlotData>(slotList);
        }


        /// <summary>
        /// 删除按钮文字
        /// </summary>
        private string closeBtnTxt;
        public string m_closeBtnTxt
        {
            get { return closeBtnTxt; }
            set
            {
                closeBtnTxt = value;
                RaisePropertyChanged("m_closeBtnTxt");
            }
        }

        /// <summary>
        /// 热门城市按钮可见性
        /// </summary>
        private Visibility popularCityVisible;
        /// <summary>
        /// Like m_airVisible, this starts Visible until set, as do m_preloadVisible,
        /// m_connectNetVisible and m_cityListVisible.
        /// </summary>
        public Visibility m_popularCityVisible
        {
            get { return popularCityVisible; }
            set { popularCityVisible = value; RaisePropertyChanged("m_popularCityVisible"); }
        }

        private Visibility preloadVisible;
        /// <summary>
        /// 预加载图片可见性
        /// </summary>
        public Visibility m_preloadVisible
        {
            get { return preloadVisible; }
            set { preloadVisible = value; RaisePropertyChanged("m_preloadVisible"); }
        }

        private Visibility connectNetVisible;
        /// <summary>
        /// 联网可见性
        /// </summary>
        public Visibility m_connectNetVisible
        {
            get { return connectNetVisible; }
            set { connectNetVisible = value; RaisePropertyChanged("m_connectNetVisible"); }
        }


        private Visibility cityListVisible;
        /// <summary>
        /// 城市列表可见性
        /// </summary>
        public Visibility m_cityListVisible
        {
            get { return cityListVisible; }
            set { cityListVisible = value; RaisePropertyChanged("m_cityListVisible"); }
        }
    }
}
