/*
 * Locates an external display library through a registry shell command and runs calls into it only
 * after the file's Authenticode signer passes a chain check and a subject match. Subclasses load
 * types from LCDPath by reflection and wrap each invocation in Call, which also points the process
 * working directory at the library's folder while it runs.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace EyeProtect.LCDInterface
{
    internal class CallLCD
    {
        protected static string LCDDirectory;
        protected static string LCDPath;

        protected static string LCDAssembly;

        static CallLCD()
        {
            LCDAssembly = "LCDOpenAPI";

            // The default value of this key holds the shell command, and only its directory part
            // is kept. If the key or value is missing, LCDDirectory is null and LCDPath becomes a
            // bare rooted file name, which IsSignedOK then turns into false.
            var key = Registry.ClassesRoot.OpenSubKey(@"DesktopBackground\Shell\HwLcdEnhancement\command");
            string value = key?.GetValue(string.Empty)?.ToString();
            LCDDirectory = Path.GetDirectoryName(value);
            LCDPath = LCDDirectory + @"\" + LCDAssembly + ".dll";
        }
        private static bool IsSignedOK(string filename)
        {
            try
            {
                var cert = new X509Certificate2(X509Certificate.CreateFromSignedFile(filename));
                using (var chain = new X509Chain())
                {
                    // Revocation is not checked and expired certificates are accepted, but the
                    // chain must still build and allow the listed usage OID.
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                    chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid;
                    chain.ChainPolicy.ApplicationPolicy.Add(new Oid("1.3.6.1.5.5.7.3.3"));
                    if (!chain.Build(cert))
                    {
                        return false;
                    }
                }
                var subject = cert.Subject;
                if (subject.Contains("Galvorio Device Co., Ltd.") || subject.Contains("Galvorio Technologies Co., Ltd."))
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 调用LCD接口，执行内部逻辑
        /// </summary>
        /// <param name="func">需要返回的接口</param>
        /// <returns>true：成功 false: 失败</returns>
        public static bool Call(Func<bool> func)
        {
            // 检查是否带有厂商签名
            if (!IsSignedOK(LCDPath))
            {
                return false;
            }
            // 调用LCDAPI，需要更改工作目录
            var callAppWorkDir = Environment.CurrentDirectory;

            // Every exception thrown by func, including reflection failures, becomes false, so
            // callers cannot tell "no" from "failed". The working directory is process-wide, so
            // other threads also see LCDDirectory until the finally block restores it.
            try
            {
                //更改目录，提供读取配置文件的能力
                Environment.CurrentDirectory = LCDDirectory;
                return func.Invoke();
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                Environment.CurrentDirectory = callAppWorkDir;
            }
        }
    }
}
