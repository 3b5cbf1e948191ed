using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace OutlookAddInApp4LegalV._1._0._0
{
    public enum BrowserEmulationVersion
    {
        Default = 0,
        Version11Edge = 11001
    }

    /// <summary>
    /// Makes the WebBrowser controls of this process render as the given Internet Explorer
    /// version (per-user FEATURE_BROWSER_EMULATION value named after the process's exe).
    /// </summary>
    public static class InternetExplorerBrowserEmulation
    {
        public static bool SetBrowserEmulationVersion(BrowserEmulationVersion version)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION"))
                {
                    key.SetValue(Process.GetCurrentProcess().ProcessName + ".exe", (int)version, RegistryValueKind.DWord);
                }
                return true;
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "SetBrowserEmulationVersion method (InternetExplorerBrowserEmulation Class) - Exception:" + ex.Message);
                return false;
            }
        }
    }
}
