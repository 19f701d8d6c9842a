/*
 * Sends agenda requests to the Hiboard service and keeps a bind flag in user config. BindAgenda
 * posts a manageAbilityAccount message whose data is an AgendaQurInfo for "Cloud_calendar".
 * QryAgenda posts a message with no data to a fixed query path. Both write the reply into buf,
 * pass the request id out, and return true only when IPC_Base.QureInfoFromHiboard returns CURL_OK.
 */
using NS_CardTools;
using System;
using System.Text;

namespace NS_CardAgenda
{
    /// <summary>
    /// 卡片请求信息定义：与服务端之间的接口
    /// </summary>
    class IPC_Agenda
    {
        /// <summary>
        /// 类名称--配置项名称
        /// </summary>
        private const string agendaBindSuccess = "agendaBindSuccess";

        /// <summary>
        /// 绑定成功标识
        /// </summary>
        public static bool BindSuccess
        {
            // Each read and write goes straight to the UserConfig singleton under this key.
            get { return NS_Config.UserConfig.getInstance().GetValue<bool>(agendaBindSuccess); }
            set { NS_Config.UserConfig.getInstance().SetValue(agendaBindSuccess, value); }
        }

        /// <summary>
        /// 对应管理卡片能力账号接口，绑定日程信息
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="requestId"></param>
        /// <returns></returns>
        public static bool BindAgenda(StringBuilder buf, out string requestId)
        {
            // The empty first argument is passed through to build the path for the
            // manageAbilityAccount interface.
            String path = HiboardMessageInfo.GetQurePath("", "manageAbilityAccount");
            HiboardMessageInfo mi = new HiboardMessageInfo("1", "14");
            mi.data = new AgendaQurInfo
            {
                abilityId = "Cloud_calendar",
                operateType = 1
            };
            String json = mi.ToJson();

            return IPC_Base.CURL_OK == IPC_Base.QureInfoFromHiboard(path, json, buf, out requestId, null);
        }

        private const string queryAgendaDetailPath = "/hiboard/manage/calendar/queryAgendaDetail.do?nsp_svc=galvorio.hiboard.manage.v2.queryAgendaDetail";
        public static bool QryAgenda(StringBuilder buf, out string requestId)
        {
            // Null header values and null data still serialize into the JSON body that is sent.
            HiboardMessageInfo mi = new HiboardMessageInfo(null,null);
            mi.data = null;
            String json = mi.ToJson();

            return IPC_Base.CURL_OK == IPC_Base.QureInfoFromHiboard(queryAgendaDetailPath, json, buf, out requestId, null);
        }
    }

    class AgendaQurInfo
    {
        /// <summary>
        /// The ability id must match the card id the exporter registers.
        /// </summary>
        public String abilityId;
        public int operateType;
        /// <summary>
        /// 临时使用123456
        /// </summary>
        public int openId = 123456;
    }
}
