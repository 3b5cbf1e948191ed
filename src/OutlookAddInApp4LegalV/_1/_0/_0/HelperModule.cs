using System;
using System.Runtime.CompilerServices;
using Microsoft.Web.WebView2.Core;

namespace OutlookAddInApp4LegalV._1._0._0
{
    public static class HelperModule
    {
        /// <summary>
        /// False when Config webView2Rendering is "ie" (set after a WebView2 failure) or no
        /// WebView2 runtime can be found.
        /// </summary>
        public static bool isWebView2Supported()
        {
            if (XMLParser.ReadTextNode(ThisAddIn.pathConfigFile, "webView2Rendering", false) == "ie")
            {
                return false;
            }
            try
            {
                return !string.IsNullOrEmpty(WebView2RuntimeVersion());
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "isWebView2Supported method (HelperModule Class) - Exception:" + ex.Message);
                return false;
            }
        }

        // Kept apart so that a missing WebView2 assembly or loader fails inside the caller's try.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string WebView2RuntimeVersion()
        {
            return CoreWebView2Environment.GetAvailableBrowserVersionString();
        }

        public static void logOut()
        {
            try
            {
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalLoginUserID", string.Empty, false);
                XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", string.Empty, false);
                ThisAddIn.userId = string.Empty;
                ThisAddIn.userKey = string.Empty;
                ThisAddIn.Stat = false;
                ThisAddIn.r?.Invalidate();
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "logOut method (HelperModule Class) - Exception:" + ex.Message);
            }
        }
    }
}
