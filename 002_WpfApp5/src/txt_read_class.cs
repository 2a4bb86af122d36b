/*
 * Turns an OCR text file into cleaned text and, for debtor notices, into database rows. txt_read
 * picks the tesseract output if present and strips spaces. It splits debtor entries with
 * regexp_class, extracts an address and a name from each, and hands the SQL to sqlite.sql_insert
 * for hasan.db. It then saves the cleaned text as the .txt file and deletes the OCR output, so a
 * later call reads the cleaned file.
 */
using HtmlAgilityPack;
using PdfiumViewer;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;


namespace WpfApp5
{
    public class txt_read_class
    {

        /// <summary>
        /// Returns the cleaned text, or an empty string when the file cannot be read.
        /// </summary>
        public static string txt_read(string txt_path, MainWindow _Form1)
        {

            // OCR結果(_.txt)が無ければ、OCRをスルーした既存の.txtを読む
            string read_path = File.Exists(txt_path + "_.txt") ? txt_path + "_.txt" : txt_path + ".txt";
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), read_path + "を読み取ります。",2);
            string text = "";
            try
            {
                // ファイルを開く
                System.IO.StreamReader sr = new System.IO.StreamReader(read_path, System.Text.Encoding.GetEncoding("UTF-8"));
                // ファイルを 末尾まで すべて読み込む
                text = sr.ReadToEnd();
                sr.Close();
            }
            catch (Exception e)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e.Message, 2);
                return text;
            }


            // Only ASCII spaces are removed, so names and addresses split across OCR tokens join
            // up. Newlines stay because the debtor patterns depend on them.
            text = text.Replace(" ", "");

            // Extraction runs only when the text mentions 債務者 or 破産; other text is just saved.
            if (Regex.IsMatch(text, "(債務者|破産)", RegexOptions.IgnoreCase))
            {



                // Each block runs from a newline through an era-year line ending in 第N号, a line
                // with a prefecture or municipality character, and a line starting with 債務者 or
                // 再生債務者, up to the next newline. Repeated blocks are kept once.
                List<string> saimusha_list = regexp_class.reg_chu_multi_Array(text, @"\n((令和|平成)[0-9]+年.+?第[0-9]+号\n.+?(県|府|都|道|市|町|村).+?\n(債務者|再生債務者).+?)\n", _Form1);

                try
                {
                    _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "取得債務者数：" + saimusha_list.Count.ToString(), 2);
                }
                catch (Exception)
                {

                }

                // Single quotes are doubled so the path can sit inside the quoted SQL literals
                // below; name and jusho get the same treatment.
                string txt_path_sql = txt_path.Replace("'", "''");


                foreach (string saimusha_text in saimusha_list)
                {

                    // Processing of the blocks continues only while stop_flag is true.
                    if (_Form1.stop_flag == false)
                    {
                        break;
                    }
                    Console.WriteLine(saimusha_text);

                    string jusho = regexp_class.reg_chu_kan(saimusha_text, @"\n(.+?(県|府|都|道|市|町|村).+?)(\n|\s)", _Form1);

                    string name = regexp_class.reg_chu_kan2(saimusha_text, @"(再生債務者|債務者)(.+?)(\n|\s)", _Form1);
                    // The Multiline variants are a second attempt, used when the first extraction
                    // comes back empty.
                    if (string.IsNullOrEmpty(name))
                    {
                        name = regexp_class.reg_chu_kan_multi2(saimusha_text, @"(再生債務者|債務者)(.+?)(\n|\s)", _Form1);
                    }


                    if (string.IsNullOrEmpty(jusho))
                    {
                        jusho = regexp_class.reg_chu_kan_multi(saimusha_text, @"\n(.+?(県|府|都|道|市|町|村).+?)(\n|\s)", _Form1);
                    }
                    name = name.Replace("'", "''");
                    jusho = jusho.Replace("'", "''");

                    Console.WriteLine("住所" + jusho);
                    Console.WriteLine("名前" + name);

                    // The lookup is by path alone. Once one debtor from this file is stored, later
                    // blocks from the same file find that row and are not inserted.
                    string select_sql = "select * from table1 where path =='" + txt_path_sql + ".txt'";
                    string insert_sql = "INSERT INTO table1 (name,jusho,path) VALUES ('" + name + "','" + jusho + "','" + txt_path_sql + ".txt')";

                    sqlite.sql_insert("hasan.db", select_sql, insert_sql, _Form1);
                }
                Console.WriteLine("破産");
            }

            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), txt_path + ".txtを書き出します。",2);
            try
            {
                // Overwrites the .txt with the space-stripped text. If this fails, the method
                // returns before the OCR output is deleted.
                System.IO.File.WriteAllText(txt_path + ".txt", text);
            }
            catch (Exception e)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e.Message, 2);
                return text;
            }
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), txt_path + "_.txtを削除します。",2);
            try
            {
                File.Delete(txt_path + "_.txt");
            }
            catch (Exception)
            {

            }

            return text;
        }

    }

}
