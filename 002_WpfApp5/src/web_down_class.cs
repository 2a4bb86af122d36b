/*
 * Starts aria2c downloads on behalf of a window and relays their progress. aria2 starts a download
 * and returns at once. aria waits for it, piping aria2c's standard output and error through
 * OutputHandler to the window, and kills the process when stop_flag turns false. Both skip any
 * target that already exists on disk. Both replace double quotes in the URL with %22, so the URL
 * cannot close its quoted argument early.
 */
using HtmlAgilityPack;
using PdfiumViewer;
using System;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Web;


namespace WpfApp5
{
    public class web_down_class
    {

        private MainWindow _Form1;

        public web_down_class(MainWindow Window)
        {
            _Form1 = Window;
        }

        /// <summary>
        /// Called on a background thread for each line of aria2c output, and the line is marshalled
        /// to the window through Dispatcher.Invoke. Data is null when a stream closes.
        /// </summary>
        private void OutputHandler(object sendingProcess, System.Diagnostics.DataReceivedEventArgs outLine)
        {

            Console.WriteLine(outLine.Data);

            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), outLine.Data,7);
        }

        /// <summary>
        /// Does not wait for aria2c or read its output, so the file may still be downloading, or
        /// the download may have failed, when this returns. Start errors go only to the console.
        /// </summary>
        public void aria2(string url, string hozon_path)
        {
            if (File.Exists(hozon_path))
            {
                Console.WriteLine(hozon_path + "重複をスルーします。");
                return;
            }
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), url + "をダウンロードします。",2);

            string args = "";

            try
            {
                args = "\"" + url.Replace("\"", "%22") + "\" -o \"" + hozon_path + "\"";


                Process p = new Process() {
                    StartInfo = {FileName = "aria2c.exe",
                                Arguments = args,
                                UseShellExecute = false,
                                CreateNoWindow =true}
                };

                p.Start();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message+e.StackTrace);

            }
        }

        public void aria(string url, string hozon_path, string th_su_st)
        {

            if (File.Exists(hozon_path))
            {
                Console.WriteLine(hozon_path + "重複をスルーします。");
                return;
            }

            string args = "";


            try
            {

                Console.WriteLine("分割数：" + th_su_st);

                args = "\"" + url.Replace("\"", "%22") + "\" -x"+ th_su_st + " -o \"" + hozon_path + "\"";

                Console.WriteLine(args);

                Process p = new Process();

                p.StartInfo.FileName = "aria2c.exe";
                p.StartInfo.Arguments = args;
                p.StartInfo.UseShellExecute = false;

                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.OutputDataReceived +=new DataReceivedEventHandler(OutputHandler);
                p.ErrorDataReceived += new DataReceivedEventHandler(OutputHandler);
                p.Start();
                
                // Asynchronous reading must begin after Start. Both streams are drained so that
                // aria2c cannot stall on a full pipe.
                p.BeginErrorReadLine();
                p.BeginOutputReadLine();

                // Polls once a second. A false stop_flag kills aria2c and returns; otherwise the
                // loop ends when the download finishes.
                while (p.HasExited == false)
                {
                    try
                    {
                        Thread.Sleep(1000);
                    }
                    catch (Exception)
                    {

                    }
                    if (_Form1.stop_flag == false)
                    {
                        p.Kill();
                        return;
                    }
                }

            }

            catch (Exception e)
            {
                Console.WriteLine(e.Message + e.StackTrace);

            }

        }

        private delegate void del_mes(string mes_del, int select);
    }


}
