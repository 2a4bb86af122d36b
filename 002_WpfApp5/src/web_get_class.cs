/*
 * Fetches a web page as a UTF-8 string with WebClient and returns an empty string when the request
 * or the read fails.
 */
using HtmlAgilityPack;
using PdfiumViewer;
using System;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using System.Web;


namespace WpfApp5
{
    class web_get_class
    {

        /// <summary>
        /// Network failures are reported with the URL and message, and other exceptions with their
        /// stack trace. Either way the caller receives the empty string.
        /// </summary>
        public static string web_get_kan(string url, MainWindow _Form1)
        {

            string web_res = "";

            
            // Webページを開く
            System.Net.WebClient wc
                = new System.Net.WebClient();
            try
            {

                System.IO.Stream st = wc.OpenRead(url);
                System.IO.StreamReader sr
                    = new System.IO.StreamReader(st, Encoding.GetEncoding("UTF-8"));

                // Webサイトのコードを全て取得
                web_res = sr.ReadToEnd();

                wc.Dispose();
                sr.Close();
                st.Close();
            }
            catch (System.Net.WebException e)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), url + ":エラー：" + e.Message, 2);
            }
            catch (Exception e)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e.Message + e.StackTrace, 2);
            }
            return web_res;

        }




    }
}
