/*
 * Pairs a device id with tip text, both defaulting to empty strings; NoticePlanetsUpdateTextEvent
 * carries it as payload.
 */
using System;

namespace VelveNia.Core
{
    /// <summary>
    /// 根据return 推荐paltes提示的提示数据源类
    /// </summary>
    public class ErrorTextMsg
    {
        public String devId = "";
        public String tipText = "";

        public ErrorTextMsg(String _devId = "", String _tipText = "")
        {
            devId = _devId;
            tipText = _tipText;
        }
    }
}
