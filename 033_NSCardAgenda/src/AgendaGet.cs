/*
 * Shapes for the JSON replies from the agenda service: a query reply with code, desc and a list of
 * AgendaDetail entries under data, and a bind reply carrying only code and desc.
 */
using NS_CardTools;
using System;
using System.Collections.Generic;

namespace NS_CardAgenda
{
    /// <summary>
    /// 获取日程的json结果结构定义
    /// </summary>
    public class AgendaRes
    {
        public String code { get; set; }
        public String desc { get; set; }

        /// <summary>
        /// 日程返回的实体类
        /// </summary>
        public AgendaItemList data { get; set; }
    }

    /// <summary>
    /// 绑定日程的json结果表示定义
    /// </summary>
    public class AgendaBindRes
    {
        public String code { get; set; }
        public String desc { get; set; }
    }

    /// <summary>
    /// 响应体数据
    /// </summary>
    public class AgendaItemList
    {
        public List<AgendaDetail> agendaDetails { get; set; }
    }
}
