using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;

namespace RENSATRA.QQAssistant.Core.Util
{
    public static class WinHttpRequest
    {
        /// <summary>
        /// Opens the link with the program the system has for it, the browser for a web address.
        /// </summary>
        public static void OpenLink(object link)
        {
            Process.Start(link.ToString());
        }

        /// <summary>
        /// A GET when data is null, else a POST of data as a form. Throws WebException when the
        /// server cannot be reached or does not answer 2xx.
        /// </summary>
        public static HttpWebResponse Send(string url, string data)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = 10000;
            if (data != null)
            {
                byte[] body = Encoding.UTF8.GetBytes(data);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            return (HttpWebResponse)request.GetResponse();
        }

        /// <summary>
        /// The reply body as its lines.
        /// </summary>
        public static string[] ReadLines(string url, string data)
        {
            using (HttpWebResponse response = Send(url, data))
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd().Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            }
        }
    }
}
