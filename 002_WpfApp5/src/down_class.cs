/*
 * Downloads a PDF from a URL to a local path on the calling thread, and skips files that already
 * exist. Progress and errors go to the main window's text box through its dispatcher.
 */
using System;

using System.Text.RegularExpressions;
using System.Net;
using System.IO;

namespace WpfApp5
{
    public class down_class
    {

        public static void web_client_down(string url, string path, MainWindow _Form1)
        {

            // This setting is process-wide, so it also applies to every later connection the
            // program makes.
            ServicePointManager.SecurityProtocol =
                                            SecurityProtocolType.Tls
                                            | SecurityProtocolType.Tls11
                                            | SecurityProtocolType.Tls12
                                            ;

            // Both filters return silently and are case-insensitive. The URL must start with http,
            // and must contain "pdf" after at least one other character.
            var regex = new Regex(@"^https?.*", RegexOptions.IgnoreCase);
            if (!regex.IsMatch(url))
            {
                return;
            }

            var regex_pdf = new Regex(@".pdf", RegexOptions.IgnoreCase);
            if (!regex_pdf.IsMatch(url))
            {
                return;
            }

            //上書き確認
            if (File.Exists(path))
            {
                // Invoke blocks this thread until the UI thread has added the message.
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), path + "重複をスルーします。", 2);
            }

            // 存在していない場合のみ
            if (!File.Exists(path))
            {

                WebClient wc = new WebClient();

                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), url + "をダウンロードしてます。", 2);

                try
                {
                    wc.DownloadFile(url, path);
                }
                catch (Exception ex)
                {
                    // Failures are shown in the text box and not rethrown, so the caller carries
                    // on.
                    _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), ex.Message, 2);
                }
                finally
                {
                    if (wc != null)
                        wc.Dispose();
                }

            }


        }


    }
}
