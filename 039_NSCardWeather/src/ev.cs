using NS_CardTools;
using System;

namespace NS_CardWeather
{
    /// <summary>
    /// 交换城市下天气的输入参数类
    /// </summary>
    public class ParaQryWeather
    {
        /// <summary>
        /// 是否通过检测位置的方法进行查询
        /// </summary>
        public bool m_checkByPhysicalPosition;
        /// <summary>
        /// 地址
        /// </summary>
        public Address m_address;
        /// <summary>
        /// 查询到的数据
        /// </summary>
        public UIData m_data;
        /// <summary>
        /// 错误码
        /// </summary>
        public int m_errCode;

        /// <summary>
        /// Error code starts at -1 until a query sets it; the default query is by chosen address,
        /// not detected position.
        /// </summary>
        public ParaQryWeather()
        {
            m_checkByPhysicalPosition = false;
            m_errCode = -1;
        }

        /// <summary>
        /// Reports only the lookup mode, not the address or result.
        /// </summary>
        public string text()
        {
            return "check by position=" + this.m_checkByPhysicalPosition.ToString();
        }
    }

    /// <summary>
    /// 城市列表查询参数类
    /// </summary>
    public class ParaQryCityList
    {
        /// <summary>
        /// 关键字
        /// </summary>
        public string m_keyword;
        /// <summary>
        /// 模板内容
        /// </summary>
        public CityListTemplateContent m_templateContent;
        /// <summary>
        /// 错误码
        /// </summary>
        public int m_errCode;
        /// <summary>
        /// Error code starts at -1 until the search sets it.
        /// </summary>
        public ParaQryCityList()
        {
            m_errCode = -1;
        }
    }

    /// <summary>
    /// 城市切换事件参数
    /// </summary>
    public class CityChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Adress
        /// </summary>
        public Address Address { get; set; }
        /// <summary>
        /// The address is stored as given, so null is passed through unchanged.
        /// </summary>
        public CityChangedEventArgs(Address address)
        {
            this.Address = address;
        }
    }
}
