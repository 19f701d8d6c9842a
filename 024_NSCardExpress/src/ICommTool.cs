/*
 * Contract for running each service call from a parameter object, and for keeping a working list
 * of PhoneNo entries. Callers read that list back as an array or as one string.
 */
using System.Security.Cryptography;

namespace NS_CardExpress
{
    /// <summary>
    /// 各类JSON数据的交互
    /// </summary>
    public interface ICommTool
    {
        void run_checkPackageInfo(ParaCheckPackage para);
        void run_bindPackage(ParaBindPackage para);
        void run_unbindPackage(ParaBindPackage para);
        void run_sign(PackageItem item);
        void run_qryPackage(ParaCheckPackage para);
        
        /// <summary>
        /// 将phoneArray数组内容转化为字符串型用于传送
        /// </summary>
        /// <returns></returns>
        string GetPhoneListString();
        /// <summary>
        /// 增加phoneNo到PhoneArray列表中
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        void addPhoneInfo(PhoneNo no);
        /// <summary>
        /// Counterpart of addPhoneInfo; a later GetPhoneArray or GetPhoneListString shows the
        /// change.
        /// </summary>
        void delPhoneInfo(PhoneNo no);
        PhoneNo[] GetPhoneArray();
    }
}
