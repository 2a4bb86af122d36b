/*
 * Runs the tesseract command-line OCR on one image and leaves the recognized text beside the given
 * text path. tesseract uses the executable found on the search path unless an app setting switches
 * on a full path. In that case config_bool_read and config_text_read fetch the switch and the
 * path, and the bare name is kept when the configured file is missing. The readers and tesseract
 * report errors to the window through Dispatcher.Invoke instead of throwing to the caller.
 */
using HtmlAgilityPack;
using PdfiumViewer;
using System;
using System.Configuration;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Web;


namespace WpfApp5
{
    public class ocr_class
    {

        /// <summary>
        /// Returns the first value of the named app setting converted by bool_to_text.to_bool. A
        /// missing key makes GetValues return null, so the indexing throws and the result stays
        /// false after the error is logged.
        /// </summary>
        static private bool config_bool_read(string keyword, MainWindow _Form1)
        {
            bool bool_flag = false;
            try
            {
                bool_flag = bool_to_text.to_bool(System.Configuration.ConfigurationManager.AppSettings.GetValues(keyword)[0]);

            }
            catch (Exception e)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e.Message + e.StackTrace, 2);
            }
            return bool_flag;
        }


        /// <summary>
        /// A missing key is logged the same way and leaves the result as the empty string.
        /// </summary>
        static private string config_text_read(string keyword, MainWindow _Form1)
        {

            string config_str = "";
            try
            {
                config_str = System.Configuration.ConfigurationManager.AppSettings.GetValues(keyword)[0];

            }
            catch (Exception e)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e.Message + e.StackTrace, 2);
            }

            return config_str;

        }

        /// <summary>
        /// Blocks until tesseract exits, so by the time this returns the output file exists or OCR
        /// has failed.
        /// </summary>
        public static void tesseract(string jpg_path, string txt_path, MainWindow _Form1)
        {

            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "tesseractで" + jpg_path + "から文字列を読み取ります。", 2);
            string tesseract_exe = "tesseract.exe";
            if(config_bool_read("tesseractをフルパスで取得する", _Form1))
            {
                tesseract_exe = config_text_read("tesseractのフルパス", _Form1);

                if (!File.Exists(tesseract_exe))
                {
                    _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), tesseract_exe+":tesseract.exeが無いです。", 2);
                    tesseract_exe = "tesseract.exe";
                }
              
            }
            try
            {
                Process pr = new Process();
                pr.StartInfo.FileName = tesseract_exe;
                pr.StartInfo.CreateNoWindow = true;
                pr.StartInfo.UseShellExecute = false;
                // tesseract appends .txt to the output base. With jpg_path a.jpg and txt_path a,
                // the arguments are "a.jpg"  "a_" -l jpn_vert+jpn and the text lands in a_.txt,
                // which is the file txt_read_class.txt_read looks for first.
                pr.StartInfo.Arguments = @"""" + jpg_path + @""""+ @"  """ + txt_path + @"_""" + " -l jpn_vert+jpn";
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), pr.StartInfo.Arguments, 2);
                pr.Start();

                pr.WaitForExit();
                pr.Dispose();
            }
            catch (Exception e)
            {

                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e.Message, 2);
            }

        }

        }
}
