/*
 * Generic contract that stores a list of objects under an optional key and reads back DBdata
 * lists.
 */
using System.Collections.Generic;

namespace NS_CardTools
{
    public interface IDataBaseHelper
    {
        void Objects2DB<T>(List<T> objs, string key = null);
        List<DBdata> DB2Objects<T>(int list = 1);
    }
}
