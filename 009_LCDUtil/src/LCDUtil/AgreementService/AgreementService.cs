/*
 * Decides whether the current Windows user counts as having accepted the agreement, by checking
 * marker files and reading registry values under HKEY_LOCAL_MACHINE and under the user's own hive
 * in HKEY_USERS. IsAgreeClause drives the check: retail and IT installs pass at once, and
 * otherwise the current user's SID selects the keys that JudgeExpire, GetMode, JudgeCache and
 * JudgeLoginFlag read in that order. A false from JudgeExpire, GetMode or JudgeLoginFlag ends the
 * chain with false, while a true from JudgeCache ends it early with a pass. Any exception thrown
 * along the way is logged and turned into false. The class keeps no state, and each call reads the
 * registry again.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Security.Principal;
using System.IO;

namespace LCDUtil.AgreementService
{
    public class AgreementService
    {
        #region "constant value"
    
        //cache
        public const int NoExist = 0;
        /// <summary>
        /// Value of WndAgreeCache that JudgeCache treats as an earlier acceptance.
        /// </summary>
        public const int Exist = 1;
        /// <summary>
        /// Lowest Protocol value GetMode accepts, so 8 fails and 9 or more passes.
        /// </summary>
        public const int RpvSign = 9;
        /// <summary>
        /// An expireLogin value equal to this makes JudgeExpire fail.
        /// </summary>
        public const int ExpireNotSign = 1;
        public const int UserLogin = 1;

        #endregion
        /// <summary>
        /// 判断是否弹出协议引导
        /// </summary>
        public static bool IsAgreeClause()
        {
            // The helpers convert registry data with Convert.ToInt32 and call members on opened
            // keys, both of which can throw, and the catch below turns any such failure into
            // false.
            try
            {
                //零售版本和IT版本直接通过
                if (IsRetail() || IsIT())
                {
                    return true;
                }

                //获取当前登录用户sid
                string sid = WindowsIdentity.GetCurrent().User.ToString();

                Logger.LoggerInfo("User Sid: " + sid);
                // Relative to the root of the user's hive, so it is prefixed with the SID to form
                // the path passed to JudgeCache and JudgeLoginFlag, for example the SID followed
                // by \SOFTWARE\PCManager\AgreementService.
                string regModeName = @"\SOFTWARE\PCManager\AgreementService";

                //比较过期参数
                if (!JudgeExpire(sid))
                {
                    Logger.LoggerWarn("Expire value error，The user has not signed the agreement.");
                    return false;
                }

                //比较Mode判断值 1.1 判断参数1 mode值   情形 GuideProtocol
                if (!GetMode(sid))
                {
                    Logger.LoggerWarn("Cant get mode，" + "The user has not signed the agreement.");
                    return false;
                }
                //2.1 缓存文件判断存在，并且缓存值为1
                if (JudgeCache(sid + regModeName))
                {
                    // A cached acceptance skips the login-flag check entirely.
                    Logger.LoggerWarn("cache exist and value is 1，" + "The user has signed the agreement.");
                    return true;
                }
                //3.1 判断登录文件是否存在，是否协议条件
                if (!JudgeLoginFlag(sid + regModeName))
                {
                    Logger.LoggerWarn("LoginFlag value error，" + "The user has not signed the agreement.");
                    return false;
                }
                //4.判断通过， 直接登录
                return true;
            }
            catch (Exception e)
            {
                // Exceptions from any step, such as a missing value or data that is not a number,
                // are logged with the full exception text and reported as not agreed.
                Logger.LoggerError("Error occurred while checking if privacy agreement is signed or not," +
                    string.Format(" see below for more details:\n{0}", e));
                return false;
            }
        }

        /// <summary>
        /// 判断是否是零售版本
        /// </summary>
        public static bool IsRetail()
        {
            // The presence of this file alone marks a retail install, before the registry is
            // looked at.
            if (File.Exists(@"C:\Program Files (x86)\Huawei Retail\Reatil.exe"))
            {
                return true;
            }
            // Opened read-only under HKEY_LOCAL_MACHINE, and a missing OEM key means the install
            // is not retail.
            RegistryKey OEM_Key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\OEM");
            if (OEM_Key == null)
            {
                return false;
            }
            // Only the existence of a value named RegShow matters, and its data is not read.
            if (OEM_Key.GetValueNames().Contains<string>("RegShow"))
            {
                return true;
            }
            OEM_Key.Close();
            return false;
        }

        /// <summary>
        /// 判断是否为IT版本
        /// </summary>
        public static bool IsIT()
        {
            // WOW6432Node is where 32-bit software's keys appear on 64-bit Windows, so each
            // component key is tried in both registry views.
            string spr64RegPath = @"SOFTWARE\WOW6432Node\GALVORIO\SPES5.0\Composites";
            if (IsExitKey(spr64RegPath + @"\spes") || IsExitKey(@"SOFTWARE\GALVORIO\SPES5.0\Composites\spes")
                || IsExitKey(spr64RegPath + @"\HACC") || IsExitKey(@"SOFTWARE\GALVORIO\SPES5.0\Composites\HACC") 
                || IsExitKey(spr64RegPath + @"\Framework") || IsExitKey(@"SOFTWARE\GALVORIO\SPES5.0\Composites\Framework"))
            {
                return true;
            }

            // If no registry key matched, installed executables are checked as a second sign.
            if (File.Exists(@"C:\Program Files (x86)\SPES5.0\Composites\SPES\SPES5.exe"))
            {
                return true;
            }

            if (File.Exists(@"C:\Program Files (x86)\SPES5.0\Composites\HACC\Hagent.exe"))
            {
                return true;
            }

            if (File.Exists(@"C:\Program Files (x86)\SPES5.0\SpesService.exe"))
            {
                return true;
            }

            string skin1 = @"C:\Windows\SysWOW64\svohost.dll";
            string skin2 = @"C:\Windows\SysWOW64\svohost.dll";
            if (File.Exists(skin1) || File.Exists(skin2))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true when the HKEY_LOCAL_MACHINE subkey can be opened, closing it at once, and
        /// false when it is missing.
        /// </summary>
        public static bool IsExitKey(string RegPath)
        {
            RegistryKey Reg_Key = Registry.LocalMachine.OpenSubKey(RegPath);
            if (Reg_Key != null)
            {
                Reg_Key.Close();
                return true;
            }
            return false;
        }
     
        /// <summary>
        /// 检测过期
        /// </summary>
        /// <param name="sid">当前用户sid</param>
        public static bool JudgeExpire(string sid)
        {
            //判断协议是否过期
            string path = @"SOFTWARE\PCManager\setting\expireLogin";

            //HKEY_LOCAL_MACHINE\SOFTWARE\PCManager\setting\expireLogin
            RegistryKey expirekey = Registry.LocalMachine.OpenSubKey(path);
            // With no expireLogin key, expiry does not block the user.
            if (expirekey == null)
            {
                Logger.LoggerWarn(string.Format("expirekey : {0}", expirekey));
                return true;
            }
            //过期 不弹窗
            int expire = Convert.ToInt32(expirekey.GetValue(sid).ToString());
            // Only a value of exactly 1 counts as expired, and 0, 2 or any other number passes.
            if (expire == ExpireNotSign)
            {
                Logger.LoggerWarn(string.Format("expire : {0}", expire));
                return false;
            }
            expirekey.Close();
            return true;
        }

        /// <summary>
        /// 判断Protocol字段值大于等于9，
        /// </summary>
        public static bool GetMode(string sid)
        {
            //HKEY_Users\[Sid]\SOFTWARE\PCManager\HWLoginGuide
            string UserRegPath = sid + @"\SOFTWARE\PCManager\HWLoginGuide";
            // Read from the user's hive under HKEY_USERS, addressed by SID, rather than through
            // HKEY_CURRENT_USER.
            RegistryKey modekey = Registry.Users.OpenSubKey(UserRegPath);
            //综合判断 Protocol)，
            if (modekey == null)
            {
                Logger.LoggerWarn(string.Format("modekey : {0}", modekey));
                return false;
            }

            // Checking the value name first means GetValue below has a stored value to read.
            if (!modekey.GetValueNames().Contains<string>("Protocol"))
            {
                Logger.LoggerWarn("Can't get Mode value");
                return false;
            }

            //            "Protocol"=dword: 用户登录协议版本号（Protocol）：大于等于9，不弹出； 提交标识实际标识，
            int Protocol = Convert.ToInt32(modekey.GetValue("Protocol").ToString());
            // A Protocol of 8 fails here, while 9 or 12 passes.
            if (Protocol < RpvSign)
            {
                Logger.LoggerWarn(string.Format("rpv : {0}", Protocol));
                return false;
            }
            modekey.Close();
            return true;
        }

        /// <summary>
        /// 判断缓存文件是不是存在
        /// </summary>
        public static bool JudgeCache(string cachepath)
        {
            //HKEY_Users\[sid]\SOFTWARE\PCManager\AgreementService
            RegistryKey cachekey = Registry.Users.OpenSubKey(cachepath);
            // A missing cache key is not an error, and IsAgreeClause goes on to the login-flag
            // check.
            if (cachekey == null)
            {
                Logger.LoggerWarn(string.Format("cachekey : {0}", cachekey));
                return false;
            }
            //不存在 进步一轮判断
            if (!cachekey.GetValueNames().Contains<string>("WndAgreeCache"))
            {
                return false;
            }

            //存在缓存文件，对文件值进行判断，如果 为1 表明用户之前已经同意协议， 直接进行客户端登录
            int Cache = Convert.ToInt32(cachekey.GetValue("WndAgreeCache", "0").ToString());
            // Only a value of 1 counts as cached, and 0 or 2 send IsAgreeClause on to
            // JudgeLoginFlag.
            if (Cache == Exist)
            {
                Logger.LoggerWarn(string.Format("cache : {0}", Cache));
                return true;
            }
            cachekey.Close();
            return false;
        }

        /// <summary>
        /// 判断登录文件
        /// </summary>
        public static bool JudgeLoginFlag(string Path)
        {
            //HKEY_Users\[sid]\SOFTWARE\PCManager\AgreementService
            RegistryKey LoginFlagkey = Registry.Users.OpenSubKey(Path);
            // Stays 0 when UserLoginFlag is absent, which selects the not-logged-in branch below.
            int UserLoginFlag = 0;
            if (LoginFlagkey.GetValueNames().Contains<string>("UserLoginFlag"))
            {
                UserLoginFlag = Convert.ToInt32(LoginFlagkey.GetValue("UserLoginFlag").ToString());
            }
            LoginFlagkey.Close();

            // For a logged-in user, 10021 and 133 must both exist as value names under
            // HWRecordWithLogin\PCManager.
            if (UserLoginFlag == 1)
            {
                RegistryKey LoginArgkey = Registry.Users.OpenSubKey(Path + @"\HWRecordWithLogin\PCManager");
                //判断 HWRecordWithLogin\PCManager 里面是否存在 10021 和 133
                if (!LoginArgkey.GetValueNames().Contains<string>("10021") || !LoginArgkey.GetValueNames().Contains<string>("133"))
                {
                    LoginArgkey.Close();
                    Logger.LoggerWarn("LoginArgtype1 ,LoginArgtype2 not exist");
                    return false;
                }
                LoginArgkey.Close();
                return true;
            }
            //HKEY_USERS\[Sid]\SOFTWARE\PCManager\AgreementService\HWRecordWithoutLogin\PCManager\133 和 10021
            RegistryKey WithoutLoginArgkey1 = Registry.Users.OpenSubKey(Path + @"\HWRecordWithoutLogin\PCManager\133");
            RegistryKey WithoutLoginArgkey2 = Registry.Users.OpenSubKey(Path + @"\HWRecordWithoutLogin\PCManager\10021");
            // Either subkey missing fails the check, and the null-conditional close handles
            // whichever one did open.
            if (WithoutLoginArgkey1 == null || WithoutLoginArgkey2 == null)
            {
                Logger.LoggerWarn(string.Format("WithoutLoginArgtype1 : {0},", WithoutLoginArgkey1) + string.Format("WithoutLoginArgtype2 : {0}", WithoutLoginArgkey2));
                WithoutLoginArgkey1?.Close();
                WithoutLoginArgkey2?.Close();
                return false;
            }
            WithoutLoginArgkey1.Close();
            WithoutLoginArgkey2.Close();
            return true;
        }
    }
}
