/*
 * Holds an id, an integer type and string key/value pairs as a value type; reportPairs stays null
 * until it is assigned.
 */
using System.Collections.Generic;

namespace GarvoDor
{ 
    /// <summary>
    /// 传递额外数据的结构体
    /// </summary>
    public struct ToolExternalDataReport
    {
        public string id;
        public int type;
        public Dictionary<string, string> reportPairs;
    }
}
