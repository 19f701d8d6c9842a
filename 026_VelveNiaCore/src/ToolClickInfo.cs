/*
 * Tool id and string parameter describing a click on a tool.
 */
namespace VelveNia.Core
{
    public struct ToolClickInfo
    {
        public string toolId;
        public string param;
    }
}
