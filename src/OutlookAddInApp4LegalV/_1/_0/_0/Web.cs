using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// Server calls. Every request carries the user's key in x-api-key. The reply body is
    /// returned for any HTTP status; without a reply the failure text is returned instead.
    /// </summary>
    public static class Web
    {
        public static string sendRequestToGETtData(string url)
        {
            return Send(url, null, null);
        }

        public static string getdata(string url)
        {
            return Send(url, null, null);
        }

        public static string sendRequestToPostData(string url, string body)
        {
            return Send(url, "application/x-www-form-urlencoded", Encoding.UTF8.GetBytes(body ?? string.Empty));
        }

        public static string sendRequestToPostFormDataAddEmailAsNote(string url, string dir, string fields)
        {
            return sentRequestToPostFormDataANDMultipleFiles(url, dir, fields);
        }

        /// <summary>
        /// Multipart POST: one "files[]" part per file in dir and one text part per k=v of fields,
        /// which are URL-encoded form data: each value is decoded into its part.
        /// </summary>
        public static string sentRequestToPostFormDataANDMultipleFiles(string url, string dir, string fields)
        {
            string boundary = "----A4O" + DateTime.Now.Ticks.ToString("x");
            using (MemoryStream body = new MemoryStream())
            {
                foreach (string field in (fields ?? string.Empty).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int equals = field.IndexOf('=');
                    string name = equals < 0 ? field : field.Substring(0, equals);
                    string value = equals < 0 ? string.Empty : WebUtility.UrlDecode(field.Substring(equals + 1));
                    WriteText(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + name + "\"\r\n\r\n" + value + "\r\n");
                }
                if (Directory.Exists(dir))
                {
                    foreach (string file in Directory.GetFiles(dir))
                    {
                        WriteText(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"files[]\"; filename=\"" + Path.GetFileName(file) + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                        byte[] content = File.ReadAllBytes(file);
                        body.Write(content, 0, content.Length);
                        WriteText(body, "\r\n");
                    }
                }
                WriteText(body, "--" + boundary + "--\r\n");
                return Send(url, "multipart/form-data; boundary=" + boundary, body.ToArray());
            }
        }

        private static void WriteText(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// GET when body is null, else POST of body. The request runs without the caller's
        /// synchronization context: under Mono a failed request made on a UI thread would wait for
        /// that thread for ever.
        /// </summary>
        private static string Send(string url, string contentType, byte[] body)
        {
            SynchronizationContext caller = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                if (!string.IsNullOrEmpty(ThisAddIn.userKey))
                {
                    request.Headers.Add("x-api-key", ThisAddIn.userKey);
                }
                if (body != null)
                {
                    request.Method = "POST";
                    request.ContentType = contentType;
                    request.ContentLength = body.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }
                using (WebResponse response = request.GetResponse())
                {
                    return ReadBody(response);
                }
            }
            catch (WebException ex) when (ex.Response != null)
            {
                using (WebResponse response = ex.Response)
                {
                    return ReadBody(response);
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "Send method (Web Class) - " + url + " - Exception:" + ex.Message);
                // Callers look for the .NET Framework wording of these two failures; Mono words
                // them differently.
                WebExceptionStatus status = (ex as WebException)?.Status ?? WebExceptionStatus.UnknownError;
                if (status == WebExceptionStatus.ConnectFailure)
                {
                    return "Unable to connect to the remote server";
                }
                if (status == WebExceptionStatus.NameResolutionFailure)
                {
                    return "The remote name could not be resolved: '" + new Uri(url).Host + "'";
                }
                return ex.Message;
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(caller);
            }
        }

        private static string ReadBody(WebResponse response)
        {
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// JSON text of the reply's "success" member (null when absent).
        /// </summary>
        public static string serializeJson(string json)
        {
            return JObject.Parse(json)["success"]?.ToString();
        }

        public static bool isValidConnection(string ftpUrl, string user, string pass)
        {
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpUrl);
                request.Method = WebRequestMethods.Ftp.ListDirectory;
                request.Credentials = new NetworkCredential(user, pass);
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                CLogger.WriteLog(ELogLevel.ERROR, "isValidConnection method (Web Class) - Exception:" + ex.Message);
                return false;
            }
        }
    }
}
