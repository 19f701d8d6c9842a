/*
 * Tool id with a boolean state, carried in the field named param.
 */
namespace VelveNia.Core
{
    public struct ToolStateInfo
    {
        public string toolId;
        public bool param;
    }
}
