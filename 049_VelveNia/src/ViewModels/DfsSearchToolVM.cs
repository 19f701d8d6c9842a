/*
 * Supplies fixed ToolId and ClickParams strings to LocalToolVMBase by overriding them; the tool
 * holds no other state or logic.
 */
using System.Windows.Controls;

namespace VelveNia.ViewModels
{
    class DfsSearchToolVM : LocalToolVMBase
    {
        private const string toolId = "DFS_SEARCH_TOOL_ID";
        private const string paraId = "OPEN_DFS_SEARCH";

        /// <summary>
        /// Both overrides return private constants, so every instance reports identical values.
        /// </summary>
        public override string ToolId
        {
            get
            {
                return toolId;
            }
        }

        public override string ClickParams
        {
            get
            {
                return paraId;
            }
        }
    }
}
