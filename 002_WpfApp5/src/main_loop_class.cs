/*
 * Drives a scraper for the official gazette site. Each public *_start method resets the window's
 * run flags, runs one job, times it and reports the elapsed time, while the private loops gather
 * URLs and pass them down. Month index pages feed list_get, which collects article URLs. kiji_get
 * walks each article page by page through next_get, and pdf_get follows each page's iframe and
 * embedded PDF, saves the file, renders it, runs OCR and stores the text in SQLite. All methods
 * share the static window reference set by the constructor, and the window's stop_flag is a
 * keep-running flag: the start methods set it true and the loops leave when they find it false.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using WpfApp5;
using System.Configuration;


namespace WpfApp5
{
    /// <summary>
    /// Keeps no per-instance state: the window lives in a static field, so creating another
    /// instance points every method, static ones included, at the newest window.
    /// </summary>
    public class main_loop_class
    {
        /// <summary>
        /// Read by both static and instance methods; it stays null until the constructor runs, so
        /// an instance must be created before any job starts.
        /// </summary>
        private static MainWindow _Form1;
        /// <summary>
        /// Overwrites the shared window reference for all instances, not only this one.
        /// </summary>
        public main_loop_class(MainWindow Window)
        {
            _Form1 = Window;
        }
        /// <summary>
        /// Returns the first appSettings value for the key. For a missing key GetValues returns
        /// null, the indexing throws, and the error is printed to the console, so the caller gets
        /// an empty string instead of an exception.
        /// </summary>
        private static string config_text_read(string keyword)
        {
            string text_get = "";
            try
            {
                //configファイルから値を取得する
                text_get = ConfigurationManager.AppSettings.GetValues(keyword)[0];
            }
            catch (Exception message)
            {
                Console.WriteLine(message.Message + message.StackTrace);
            }
            return text_get;
        }
        /// <summary>
        /// Same lookup as config_text_read, parsed as an int; a missing key or non-numeric text is
        /// printed to the console and yields 0.
        /// </summary>
        private int config_int_read(string keyword)
        {
            int int_get = 0;
            try
            {
                //configファイルから値を取得する
                int_get = int.Parse(ConfigurationManager.AppSettings.GetValues(keyword)[0]);
            }
            catch (Exception message)
            {
                Console.WriteLine(message.Message + message.StackTrace);
            }
            return int_get;
        }
        /// <summary>
        /// Converts the first appSettings value through bool_to_text.to_bool and falls back to
        /// false on any failure; unlike the one-argument overload further down, this one reports
        /// the error in the window's text box through the dispatcher.
        /// </summary>
        private static bool config_bool_read(string keyword, MainWindow _Form1)
        {
            bool bool_get = false;
            try
            {
                //configファイルから値を取得する
                bool_get = bool_to_text.to_bool(ConfigurationManager.AppSettings.GetValues(keyword)[0]);
            }
            catch (Exception message)
            {
                // Invoke marshals the call to the UI thread and waits, so this is the one config
                // reader here that may be used from a worker thread and still touch the text box.
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), message.Message + message.StackTrace, 2);
            }
            return bool_get;
        }
        /// <summary>
        /// Handles one page of an article: finds the date line, builds a per-date folder, follows
        /// the page's iframe to a viewer page, follows that page's embed to the PDF, then
        /// downloads, renders, OCRs and records it. page_st is the page-number text from kiji_get
        /// and becomes part of every file name; it is empty when kiji_get could not read a page
        /// number.
        /// </summary>
        private static void pdf_get(string url, string page_st)
        {
            // With the auto-clear setting on, an empty message with selector 1 goes to textbox_add
            // before anything else is logged for this page.
            if (config_bool_read("自働クリア", _Form1))
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "", 1);
            }
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), url + "を取得します", 2);
            ////////htmlソース取得
            string html_source = web_get_class.web_get_kan(url, _Form1);
            //configファイルから値を取得する
            string save_folder = config_text_read("保存フォルダ");
            //日付
            string date = regexp_class.reg_chu_kan(html_source, "class=.date.>((令和|平成)[0-9]+年[0-9]+月[0-9]+日.+?)\\n", _Form1);
            // The date pattern needs an era year, month and day plus the rest of that line up to a
            // newline; when nothing is extracted, no folder is made and nothing is saved for this
            // page.
            if (String.IsNullOrEmpty(date))
            {

                return;
            }
            //エラー除外記号
            try
            {
                // Brackets and full-width spaces are turned into spaces or removed so the label
                // works as a folder name: X（Y） becomes X Y, while ASCII X(Y) becomes X Y with a
                // trailing space. Characters invalid in file names are then filtered out, and any
                // exception leaves the text as it stood.
                date = date.Replace("（", " ");
                date = date.Replace("(", " ");
                date = date.Replace("）", "");
                date = date.Replace(")", " ");
                date = date.Replace("　", " ");
                // GetInvalidFileNameChars includes the path separators, so the date text can never
                // add extra folder levels.
                var exception_file_char = Path.GetInvalidFileNameChars();
                // 例外文字(例外文字配列).Contains(文字);
                date = new string(date.Where(c => !exception_file_char.Contains(c)).ToArray());
            }
            catch (Exception) { }
            //フォルダ作成
            string save_folder_day = save_folder + date;
            //フォルダが存在しなければ作成する
            try
            {
                // The folder path is the configured folder plus the date text by plain
                // concatenation, so the setting must end with a separator for the date to become a
                // subfolder. Creation errors are only printed, and the later steps still use this
                // path.
                if (!Directory.Exists(save_folder_day))
                {
                    Directory.CreateDirectory(save_folder_day);
                }
            }
            catch (Exception message)
            {
                Console.WriteLine(message.Message + message.StackTrace);
            }
            // Ends up holding the absolute viewer-page URL; when the page has several iframes, the
            // loop below keeps the last one.
            string out_general_page_url = "";
            HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
            try
            {
                // OptionFixNestedTags lets HtmlAgilityPack repair badly nested markup before the
                // XPath runs. An XPath ending in /@src returns the owning elements, which is why
                // src is read from each node's Attributes afterwards.
                doc.OptionFixNestedTags = true;
                doc.LoadHtml(html_source);
                // SelectNodes returns null rather than an empty collection when nothing matches,
                // so this test guards the ToList call.
                if (doc.DocumentNode.SelectNodes("//iframe/@src") != null)
                {
                    List<HtmlNode> document_node;
                    document_node = doc.DocumentNode.SelectNodes("//iframe/@src").ToList();
                    if (document_node != null)
                    {
                        foreach (HtmlNode iframe_node in document_node)
                        {
                            string out_general_page_src = iframe_node.Attributes["src"].Value;
                            // Relative src values resolve against the article page URL. A value
                            // that cannot form a URI throws inside the try and ends the scan,
                            // keeping the URL set by any earlier iframe.
                            Uri out_general_page = new Uri(new Uri(url), out_general_page_src);
                            out_general_page_url = out_general_page.AbsoluteUri;
                        }
                    }
                }
            }
            catch (Exception) { }
            // Regex fallback when the parser found no iframe: the .html name of lowercase letters
            // and digits after iframe src=, two arbitrary characters and a slash (a quoted ./
            // prefix fits), is resolved against the page URL.
            if (String.IsNullOrEmpty(out_general_page_url))
            {
                string out_general_page_read = regexp_class.reg_chu_kan(html_source, "iframe src=../([a-z0-9]+.html)", _Form1);
                if (!String.IsNullOrEmpty(out_general_page_read))
                {
                    Uri out_general_page = new Uri(new Uri(url), out_general_page_read);
                    out_general_page_url = out_general_page.AbsoluteUri;
                }
            }
            // Without a viewer page there is no PDF to locate, so the page ends here, leaving at
            // most the created date folder.
            if (String.IsNullOrEmpty(out_general_page_url))
            {
                return;
            }
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), out_general_page_url + "を取得します", 2);

            string member_html_source = web_get_class.web_get_kan(out_general_page_url, _Form1);
            string pdf_src = "";
            try
            {
                // The same HtmlDocument is reused; LoadHtml replaces its content with the viewer
                // page. Embeds are searched the same way, the last match wins, and URLs now
                // resolve against the viewer page rather than the article page.
                doc.OptionFixNestedTags = true;
                doc.LoadHtml(member_html_source);
                if (doc.DocumentNode.SelectNodes("//embed/@src") != null)
                {
                    List<HtmlNode> document_node;
                    document_node = doc.DocumentNode.SelectNodes("//embed/@src").ToList();
                    if (document_node != null)
                    {
                        foreach (HtmlNode embed_node in document_node)
                        {
                            string pdf_src_src = embed_node.Attributes["src"].Value;
                            Uri pdf_url = new Uri(new Uri(out_general_page_url), pdf_src_src);
                            pdf_src = pdf_url.AbsoluteUri;
                        }
                    }
                }
            }
            catch (Exception) { }
            if (String.IsNullOrEmpty(pdf_src))
            {
                // Regex fallback: the lowercase alphanumeric .pdf name after embed src=, one
                // arbitrary character and pdf/, resolved against the viewer page URL.
                string pdf_src_read = regexp_class.reg_chu_kan(member_html_source, "embed src=.pdf/([0-9a-z]+.pdf)", _Form1);
                if (!String.IsNullOrEmpty(pdf_src_read))
                {
                    Uri pdf_url = new Uri(new Uri(out_general_page_url), pdf_src_read);
                    pdf_src = pdf_url.AbsoluteUri;
                }
            }
            // A stop requested during the fetches ends the page here, before any file is written.
            if (!_Form1.stop_flag)
            {
                return;
            }
            // The files share one base name, date_page, inside the date folder: with date text D
            // and page 3 the PDF is D_3.pdf, the image D_3.jpg, and the text file checked and read
            // below is D_3.txt. An empty page label gives D_.pdf and so on.
            if (!String.IsNullOrEmpty(pdf_src))
            {
                //pdfファイル名
                string file_name = date + "_" + page_st + ".pdf";

                //保存先
                string pdf_hozon = save_folder_day + "/" + file_name;

                // The download must finish before image_save, which receives the PDF path as its
                // source and jpg_path as the image that OCR reads next.
                down_class.web_client_down(pdf_src, pdf_hozon, _Form1);
                string basename = date + "_" + page_st;
                string jpg_path = save_folder_day + "/" + basename + ".jpg";
                string hozon_basename_folder = save_folder_day + "/" + basename;

                image_save_class.image_save(pdf_hozon, basename, jpg_path, page_st, _Form1);
                // Checked between rendering and OCR so a stop request skips the OCR and database
                // steps for this page.
                if (!_Form1.stop_flag)
                {
                    return;
                }
                //ocr
                if (File.Exists(hozon_basename_folder + ".txt"))
                {
                    _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), hozon_basename_folder + ".txt重複をスルーします。", 2);
                }
                if (!File.Exists(hozon_basename_folder + ".txt"))
                {
                    // The second existence test is the exact negation of the first, so one of the
                    // two branches runs for each page.
                    ocr_class.tesseract(jpg_path, hozon_basename_folder, _Form1);
                }
                if (!_Form1.stop_flag)
                {
                    return;
                }
                // The text and the path go into SQL string literals, so each single quote is
                // doubled: a path containing it's becomes it''s.
                string txt_read = txt_read_class.txt_read(hozon_basename_folder, _Form1);
                txt_read = txt_read.Replace("'", "''");
                string path_sql = hozon_basename_folder.Replace("'", "''");
                //insert文字
                string exist_path = "select * from table1 where path =='" + path_sql + ".txt'";
                // The stored path is the base path plus .txt, the same file the text came from;
                // exist_path is handed to sql_insert together with the insert, and == is SQLite's
                // equality operator.
                string insert = "INSERT INTO table1 (path,text) VALUES ('" + path_sql + ".txt','" + txt_read + "')";
                // The database file name is relative, so it resolves against the process's working
                // directory.
                sqlite.sql_insert("kanpou.db", exist_path, insert, _Form1);
            }
        }
        /// <summary>
        /// HTML-decodes the text, then deletes the characters Windows forbids in file names and the
        /// platform newline; they are replaced with the empty string. For example
        /// a&amp;lt;b&amp;gt;/c decodes to a&lt;b&gt;/c and comes out as abc.
        /// </summary>
        private string kinshi_kansu(string text)
        {
            //説明：冗長な文字を"空白文字"で置換える
            text = HttpUtility.HtmlDecode(text);
            text = text.Replace("?", "");
            text = text.Replace("|", "");
            text = text.Replace("<", "");
            text = text.Replace(">", "");
            text = text.Replace("/", "");
            text = text.Replace(":", "");
            text = text.Replace("*", "");
            text = text.Replace("\\", "");
            text = text.Replace("\"", "");
            text = text.Replace(Environment.NewLine, "");
            return text;
        }
        /// <summary>
        /// Parses an era date using a ja-JP culture whose calendar is switched to the Japanese era
        /// calendar, so gg reads the era name and yy the year within that era. Returns null instead
        /// of throwing when the text does not fit the exact pattern, including any text after the
        /// day.
        /// </summary>
        private static DateTime? ConvertFromEraDate(string eraDate)
        {
            //string(和暦)取得
            CultureInfo cultureJa = new CultureInfo("ja-JP", true);
            // The calendar has to be set before parsing, because the era specifiers resolve
            // against the culture's current calendar.
            cultureJa.DateTimeFormat.Calendar = new System.Globalization.JapaneseCalendar();

            DateTime date;
            if (DateTime.TryParseExact(
                eraDate, "ggyy年M月d日", cultureJa,
                System.Globalization.DateTimeStyles.AssumeLocal,
                out date))
            {
                return date;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Finds the link to the following page. Each anchor href is resolved against the current
        /// URL, and the last anchor whose text contains 次ページ wins. Returns an empty string when
        /// there is none, which ends kiji_get's loop; an exception, for example from an href that
        /// cannot form a URI, stops the scan and returns whatever was found before it.
        /// </summary>
        private static string next_get(string url, string web_st)
        {
            string next_url = "";
            HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
            try
            {
                doc.OptionFixNestedTags = true;
                doc.LoadHtml(web_st);
                //基底タグ参照
                if (doc.DocumentNode.SelectNodes("//a/@href") != null)
                {
                    List<HtmlNode> document_node;
                    document_node = doc.DocumentNode.SelectNodes("//a/@href").ToList();
                    if (document_node != null)
                    {
                        foreach (HtmlNode list_title in document_node)
                        {
                            var list_src = list_title.Attributes["href"].Value;
                            Uri url_htm_uri = new Uri(new Uri(url), list_src);
                            var detail = url_htm_uri.AbsoluteUri;
                            // The absolute URL is computed for every anchor, so a bad href
                            // anywhere before the wanted link ends the scan early.
                            if (Regex.IsMatch(list_title.InnerText, @"次ページ", RegexOptions.IgnoreCase))
                            {
                                next_url = detail;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            { }
            return next_url;
        }
        /// <summary>
        /// Fetches every page of one article. It reads the total page count, then repeatedly
        /// fetches the current URL, reads its page number, saves it through pdf_get and moves on
        /// through next_get. The walk ends at the last page, when there is no next link, or on a
        /// stop request.
        /// </summary>
        private static void kiji_get(string url)
        {
            // The index-page pattern is matched as a regex, so its dots match any character;
            // matching URLs are skipped without any fetch.
            if (Regex.IsMatch(url, @"https://kanpou.npb.go.jp/ja/books/kanpo.html", RegexOptions.IgnoreCase))
            {
                return;
            }
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), url + "を取得します。", 2);
            string web_st = web_get_class.web_get_kan(url, _Form1);

            // With the main-edition-only setting on, the article is skipped unless 本紙 appears on
            // its date line; with the setting off, every article is processed.
            if (config_bool_read("本紙のみを取得", _Form1) && !Regex.IsMatch(web_st, @"class=.date.>(令和|平成)[0-9]+年[0-9]+月[0-9]+日.+?本紙", RegexOptions.IgnoreCase))
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "本紙のみを取得が有効になってます。本紙でないのでスルーします。", 2);
                return;
            }
            // pageAll gives the total page count. A non-numeric value leaves 0, so the end test
            // below never matches a real page and the walk runs until the next link runs out. A
            // missing value also makes the loop condition false, so only one pass runs.
            string page_sou = regexp_class.reg_chu_kan(web_st, "class=.pageAll.>(.+?)</span>", _Form1);
            int page_sou_su_int = 0;
            try
            {
                page_sou_su_int = Int32.Parse(page_sou);
            }
            catch (Exception) { }
            try
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), page_sou_su_int.ToString(), 3);
                // Invoke waits for the UI thread, so the progress calls finish before the first
                // page is fetched.
                _Form1.Dispatcher.Invoke(new Action(() =>
                {
                    _Form1.prog(0, 1);
                    _Form1.prog(page_sou_su_int, 2);
                }));
            }
            catch (Exception message)
            {
                Console.WriteLine(message.Message + message.StackTrace);
            }
            int page_count = 0;
            // Each pass reloads from url, which next_get replaces at the end of the pass, so the
            // first pass fetches the starting URL again although web_st already holds it.
            do
            {
                page_count = page_count + 1;
                if (!_Form1.stop_flag)
                {
                    return;
                }
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), url + "を取得します。", 2);
                web_st = web_get_class.web_get_kan(url, _Form1);
                // The current page number comes from the jump box's value; when it is absent,
                // page_int stays 0 and pdf_get gets an empty page label.
                string page_read = regexp_class.reg_chu_kan(web_st, "class=.form-jump. value=.([0-9]+).", _Form1);
                int page_int = 0;
                if (!String.IsNullOrEmpty(page_read))
                {
                    _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), page_read + "ページ目", 2);
                    try
                    {
                        page_int = Int32.Parse(page_read);

                    }
                    catch (Exception message)
                    {
                        Console.WriteLine(message.Message);
                    }
                }
                // Only page numbers up to the total reach the progress display; page_int is
                // captured by the lambda, but Invoke runs it synchronously with this pass's value.
                if (page_sou_su_int >= page_int)
                {
                    try
                    {
                        _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), page_int.ToString(), 4);
                        _Form1.Dispatcher.Invoke(new Action(() =>
                        {
                            _Form1.prog(page_int, 3);
                        }));
                    }
                    catch (Exception message)
                    {
                        Console.WriteLine(message.Message);
                    }
                }
                pdf_get(url, page_read);
                if (!_Form1.stop_flag)
                {
                    return;
                }
                // The next URL is taken from this pass's HTML before the end test. With a total of
                // 3, pages 1, 2 and 3 are saved and the break at page 3 skips the loop condition;
                // an empty next link ends the walk earlier.
                url = next_get(url, web_st);
                if (!string.IsNullOrEmpty(page_read))
                {
                    if (page_sou_su_int == page_int)
                    {
                        break;
                    }
                }
            } while (!String.IsNullOrEmpty(page_sou) && !String.IsNullOrEmpty(url));
        }
        /// <summary>
        /// Adds one archive index URL per month, newest first. It starts with the month before the
        /// current one because the step back comes before the add. The loop ends once the stepped
        /// value is at or before the fixed start point; it keeps the current day and time of day,
        /// so the start's own month is normally still added. URLs already in the list are not added
        /// again, and a stop request ends collection early.
        /// </summary>
        private static List<string> kako_get(List<string> kiji_list)
        {
            DateTime date_time_now = DateTime.Now;
            DateTime date_time_start = new DateTime(2003, 1, 1);
            do
            {
                if (!_Form1.stop_flag)
                {
                    break;
                }
                date_time_now = date_time_now.AddMonths(-1);
                if (date_time_now <= date_time_start)
                {
                    break;
                }
                // yyyyMM gives the archive index file name, e.g. year 2010 month 7 becomes 201007.
                string date = date_time_now.ToString("yyyyMM");
                string month_old_url = "https://kanpou.npb.go.jp/old/" + date + ".html";
                if (!kiji_list.Contains(month_old_url))
                {
                    kiji_list.Add(month_old_url);
                }
            } while (date_time_now > date_time_start);
            return kiji_list;
        }
        /// <summary>
        /// Like kako_get, but starts from the month in the window's input URL: the archive prefix
        /// and .html are stripped and the rest is parsed as yyyyMM. One month is added first so
        /// that the first step back lands on the entered month itself, which becomes the first
        /// entry. Input that does not reduce to a valid six-digit month is reported, and the list
        /// comes back unchanged.
        /// </summary>
        private static List<string> kako_tochu_get(List<string> kiji_list)
        {
            DateTime date_time_now = DateTime.Now;
            DateTime date_time_start = new DateTime(2003, 1, 1);
            string url = _Form1.input_url;
            url = url.Replace("https://kanpou.npb.go.jp/old/", "");
            url = url.Replace(".html", "");
            try
            {
                // The parsed value is the first of the month at midnight, so when stepping reaches
                // the start point exactly, the <= test stops before adding it; unlike in kako_get,
                // the start's own month is not collected.
                date_time_now = DateTime.ParseExact(url, "yyyyMM", System.Globalization.CultureInfo.InvariantCulture);
                date_time_now = date_time_now.AddMonths(1);
            }
            catch (Exception message)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), message.Message, 2);
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "入力されたurlが不正です。", 2);
                return kiji_list;
            }
            do
            {
                if (!_Form1.stop_flag)
                {
                    break;
                }
                date_time_now = date_time_now.AddMonths(-1);
                if (date_time_now <= date_time_start)
                {
                    break;
                }
                string date = date_time_now.ToString("yyyyMM");
                string month_old_url = "https://kanpou.npb.go.jp/old/" + date + ".html";
                if (!kiji_list.Contains(month_old_url))
                {
                    kiji_list.Add(month_old_url);
                }
            } while (date_time_now > date_time_start);
            return kiji_list;
        }
        /// <summary>
        /// Collects article URLs from one listing page. The pattern takes relative paths of digits
        /// and two lowercase alphanumeric segments ending in f.html, optionally preceded by old/,
        /// and each path is prefixed with the site root. New URLs are appended to kiji_list in page
        /// order, skipping ones already present, and after a full pass kiji_list itself is
        /// returned.
        /// </summary>
        private static List<string> list_get(string url, List<string> kiji_list)
        {
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), url + "を取得します。", 2);
            bool url_kako_flag = false;
            // Any URL containing /old/ counts as an archive listing, whatever its position in the
            // URL.
            if (Regex.IsMatch(url, @"/old/", RegexOptions.IgnoreCase))
            {
                url_kako_flag = true;
            }
            string web_st = web_get_class.web_get_kan(url, _Form1);
            List<string> list_read = regexp_class.reg_chu_dup_Array(web_st, @"((old/|)[0-9]+/[a-z0-9]+/[a-z0-9]+f.html)", _Form1);
            if (!_Form1.stop_flag)
            {
                return list_read;
            }
            foreach (var item in list_read)
            {
                if (!_Form1.stop_flag)
                {
                    break;
                }
                string href_kiji_url = "https://kanpou.npb.go.jp/" + item;
                //過去期間指定時はつけかえ
                if (url_kako_flag)
                {
                    // An item that already has old/ keeps the root prefix, which already gives an
                    // archive URL; only bare paths get the archive prefix, so 123/a/bf.html on an
                    // archive page becomes the root's old/123/a/bf.html.
                    if (!Regex.IsMatch(href_kiji_url, @"/old/", RegexOptions.IgnoreCase))
                    {
                        href_kiji_url = "https://kanpou.npb.go.jp/old/" + item;
                    }
                }
                // The first occurrence wins, so the order of first appearance is kept across all
                // listing pages merged into the list.
                if (!kiji_list.Contains(href_kiji_url))
                {
                    kiji_list.Add(href_kiji_url);
                }
            }
            return kiji_list;
        }
        /// <summary>
        /// Full archive run in two phases. It first builds the month index list from the previous
        /// month back, then gathers article URLs from each month page, then fetches each article.
        /// prog2 is given the month count for the first phase and then reset to the article count
        /// for the second, with the running index passed in between.
        /// </summary>
        private void kako_main_loop()
        {
            List<string> kiji_list = new List<string>();
            List<string> month_list = new List<string>();
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "過去の官報を取得します。", 2);
            if (!_Form1.stop_flag)
            {
                return;
            }
            month_list = kako_get(month_list);
            if (!_Form1.stop_flag)
            {
                return;
            }
            try
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "取得月数：" + month_list.Count.ToString(), 2);
            }
            catch (Exception message)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), message.Message, 2);
            }
            ////////////////////////////////////////全体
            //集計
            try
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), month_list.Count.ToString(), 5);
                _Form1.Dispatcher.Invoke(new Action(() =>
                {
                    _Form1.prog2(0, 1);
                    _Form1.prog2(month_list.Count, 2);
                }));
            }
            catch (Exception) { }
            int count = 0;
            foreach (var url in month_list)
            {
                // count is captured by the lambda, but Invoke runs it synchronously, so the UI
                // receives this pass's value.
                count = count + 1;
                if (!_Form1.stop_flag)
                {
                    break;
                }
                if (month_list.Count >= count)
                {
                    try
                    {
                        _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), count.ToString(), 6);
                        _Form1.Dispatcher.Invoke(new Action(() =>
                        {
                            _Form1.prog2(count, 3);
                        }));
                    }
                    catch (Exception message)
                    {
                        Console.WriteLine(message.Message);
                    }
                }
                // list_get appends to the list it is given and returns it, so article URLs from
                // all months gather in one list in month order.
                kiji_list = list_get(url, kiji_list);
            }
            try
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), kiji_list.Count.ToString(), 5);
                _Form1.Dispatcher.Invoke(new Action(() =>
                {
                    _Form1.prog2(0, 1);
                    _Form1.prog2(kiji_list.Count, 2);
                }));
            }
            catch (Exception) { }
            // The counter restarts for the article phase; a stop request here ends the whole run,
            // not only this loop.
            count = 0;
            foreach (var url in kiji_list)
            {
                count = count + 1;
                if (!_Form1.stop_flag)
                {
                    return;
                }
                if (kiji_list.Count >= count)
                {
                    try
                    {
                        _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), count.ToString(), 6);
                        _Form1.Dispatcher.Invoke(new Action(() =>
                        {
                            _Form1.prog2(count, 3);
                        }));
                    }
                    catch (Exception message)
                    {
                        Console.WriteLine(message.Message);
                    }
                    if (!_Form1.stop_flag)
                    {
                        return;
                    }
                    kiji_get(url);

                }

            }

        }
        /// <summary>
        /// Same two phases as kako_main_loop, but the month list begins at the month in the input
        /// URL. If that URL cannot be parsed, the month list is empty and the run ends after
        /// reporting zero months and zero articles.
        /// </summary>
        private void kako_tochu_main_loop()
        {
            List<string> kiji_list = new List<string>();
            List<string> month_list = new List<string>();
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "過去の官報を取得します。", 2);
            if (!_Form1.stop_flag)
            {
                return;
            }
            month_list = kako_tochu_get(month_list);
            if (!_Form1.stop_flag)
            {
                return;
            }
            try
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "取得月数：" + month_list.Count.ToString(), 2);
            }
            catch (Exception message)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), message.Message, 2);
            }
            ////////////////////////////////////////全体
            //集計
            try
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), month_list.Count.ToString(), 5);
                _Form1.Dispatcher.Invoke(new Action(() =>
                {
                    _Form1.prog2(0, 1);
                    _Form1.prog2(month_list.Count, 2);
                }));
            }
            catch (Exception) { }
            int count = 0;
            foreach (var url in month_list)
            {
                count = count + 1;
                if (!_Form1.stop_flag)
                {
                    break;
                }
                if (month_list.Count >= count)
                {
                    try
                    {
                        _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), count.ToString(), 6);
                        _Form1.Dispatcher.Invoke(new Action(() =>
                        {
                            _Form1.prog2(count, 3);
                        }));
                    }
                    catch (Exception message)
                    {
                        Console.WriteLine(message.Message);
                    }
                }
                kiji_list = list_get(url, kiji_list);
            }
            try
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), kiji_list.Count.ToString(), 5);
                _Form1.Dispatcher.Invoke(new Action(() =>
                {
                    _Form1.prog2(0, 1);
                    _Form1.prog2(kiji_list.Count, 2);
                }));
            }
            catch (Exception) { }
            count = 0;
            foreach (var url in kiji_list)
            {
                count = count + 1;
                if (!_Form1.stop_flag)
                {
                    return;
                }
                if (kiji_list.Count >= count)
                {
                    try
                    {
                        _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), count.ToString(), 6);
                        _Form1.Dispatcher.Invoke(new Action(() =>
                        {
                            _Form1.prog2(count, 3);
                        }));
                    }
                    catch (Exception message)
                    {
                        Console.WriteLine(message.Message);
                    }
                    if (!_Form1.stop_flag)
                    {
                        return;
                    }
                    kiji_get(url);

                }

            }

        }
        /// <summary>
        /// Fetches the articles linked from the site's top page with one list_get call, then runs
        /// kiji_get for each URL. In this loop the progress count is updated before the stop check.
        /// </summary>
        private void new_main_loop()
        {
            List<string> kiji_list = new List<string>();
            // The stop flag is checked only after the listing fetch, so a stop during it still
            // lets the count messages go out before returning.
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "最新刊の官報を取得します。", 2);
            kiji_list = list_get("https://kanpou.npb.go.jp/", kiji_list);
            if (!_Form1.stop_flag)
            {
                return;
            }
            try
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "取得官報数：" + kiji_list.Count.ToString(), 2);
            }
            catch (Exception message)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), message.Message, 2);
            }
            ////////////////////////////////////////全体
            //集計
            try
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), kiji_list.Count.ToString(), 5);
                _Form1.Dispatcher.Invoke(new Action(() =>
                {
                    _Form1.prog2(0, 1);
                    _Form1.prog2(kiji_list.Count, 2);
                }));
            }
            catch (Exception message)
            {
                Console.WriteLine(message.Message + message.StackTrace);
            }
            int count = 0;
            foreach (var url in kiji_list)
            {
                count = count + 1;
                if (kiji_list.Count >= count)
                {
                    try
                    {
                        _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), count.ToString(), 6);
                        _Form1.Dispatcher.Invoke(new Action(() =>
                        {
                            _Form1.prog2(count, 3);
                        }));
                    }
                    catch (Exception message)
                    {
                        Console.WriteLine(message.Message);
                    }
                }
                if (!_Form1.stop_flag)
                {
                    return;
                }
                kiji_get(url);
            }

        }
        /// <summary>
        /// Processes only the article URL typed into the window; empty input ends the run at once
        /// with no fetch.
        /// </summary>
        private void single_main()
        {
            string url = _Form1.input_url;
            if (String.IsNullOrEmpty(url))
            {
                return;
            }
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), url + "を取得します。", 2);
            kiji_get(url);
        }
        /// <summary>
        /// Treats the input URL as one listing page and fetches every article it links. An archive
        /// URL gets archive-prefixed article links through list_get.
        /// </summary>
        private void month_main()
        {
            List<string> kiji_list = new List<string>();
            string url = _Form1.input_url;
            if (String.IsNullOrEmpty(url))
            {
                return;
            }
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), url + "を取得します。", 2);
            kiji_list = list_get(url, kiji_list);
            try
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "取得官報数：" + kiji_list.Count.ToString(), 2);
            }
            catch (Exception message)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), message.Message, 2);
            }
            ////////////////////////////////////////全体
            //集計
            try
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), kiji_list.Count.ToString(), 5);
                _Form1.Dispatcher.Invoke(new Action(() =>
                {
                    _Form1.prog2(0, 1);
                    _Form1.prog2(kiji_list.Count, 2);
                }));
            }
            catch (Exception message)
            {
                Console.WriteLine(message.Message + message.StackTrace);
            }
            int count = 0;
            foreach (var url2 in kiji_list)
            {
                count = count + 1;
                if (kiji_list.Count >= count)
                {
                    try
                    {
                        _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), count.ToString(), 6);
                        _Form1.Dispatcher.Invoke(new Action(() =>
                        {
                            _Form1.prog2(count, 3);
                        }));
                    }
                    catch (Exception message)
                    {
                        Console.WriteLine(message.Message);
                    }
                }
                if (!_Form1.stop_flag)
                {
                    return;
                }
                kiji_get(url2);
            }

        }
        /// <summary>
        /// Entry point for the single-listing job. stop_flag is set true first because every loop
        /// treats false as a stop request; end_flag stays false for the whole run and becomes true
        /// only as the last step, after the timing message.
        /// </summary>
        public void month_start()
        {
            //ストップフラグをたてる
            _Form1.stop_flag = true;
            //終了フラグをたてる
            _Form1.end_flag = false;
            // The stopwatch covers the whole job, including a run that ended early on a stop
            // request, and still reports it as finished.
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            //検索開始
            month_main();
            //時間計測終了
            stopWatch.Stop();
            //処理速度の計測
            TimeSpan ts = stopWatch.Elapsed;
            string result_time = "";
            string result_time_h = "";
            string result_time_m = "";
            string result_time_s = "";
            try
            {
                // Non-zero hours and minutes are shown and seconds always are: 1 hour 0 minutes 5
                // seconds gives 1時間5秒, and 59 seconds gives 59秒. Hours is the TimeSpan component,
                // so whole days are left out.
                if (ts.Hours >= 1)
                {
                    result_time_h = ts.Hours.ToString() + "時間";
                }
                if (ts.Minutes >= 1)
                {
                    result_time_m = ts.Minutes.ToString() + "分";
                }
                result_time_s = ts.Seconds.ToString() + "秒";
            }
            catch (Exception message)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), message.Message + message.StackTrace, 2);
            }
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "終わりました。", 2);
            result_time = result_time_h + result_time_m + result_time_s;
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "処理時間:" + result_time, 2);
            _Form1.end_flag = true;
        }

        /// <summary>
        /// Runs the database link check on kanpou.db and then on hasan.db, skipping the second file
        /// if a stop was requested during the first.
        /// </summary>
        private void dead_link_check_main()
        {
            //kanpou.dbをリンク切れチェック
            sqlite.sql_dead_link_check("kanpou.db", _Form1);
            if (!_Form1.stop_flag)
            {
                return;
            }
            //hasan.dbをリンク切れチェック
            sqlite.sql_dead_link_check("hasan.db", _Form1);
        }
        /// <summary>
        /// Same flag setup, timing and summary as month_start, wrapped around the two database
        /// checks.
        /// </summary>
        public void dead_link_check_start()
        {
            //ストップフラグをたてる
            _Form1.stop_flag = true;
            //終了フラグをたてる
            _Form1.end_flag = false;
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            //検索開始
            dead_link_check_main();
            //時間計測終了
            stopWatch.Stop();
            //処理速度の計測
            TimeSpan ts = stopWatch.Elapsed;
            string result_time = "";
            string result_time_h = "";
            string result_time_m = "";
            string result_time_s = "";
            try
            {
                if (ts.Hours >= 1)
                {
                    result_time_h = ts.Hours.ToString() + "時間";
                }
                if (ts.Minutes >= 1)
                {
                    result_time_m = ts.Minutes.ToString() + "分";
                }
                result_time_s = ts.Seconds.ToString() + "秒";
            }
            catch (Exception message)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), message.Message + message.StackTrace, 2);
            }
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "終わりました。", 2);
            result_time = result_time_h + result_time_m + result_time_s;
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "処理時間:" + result_time, 2);
            _Form1.end_flag = true;
        }

        /// <summary>
        /// Same wrapper as month_start around single_main. With empty input, the summary still
        /// reports completion after zero seconds of work.
        /// </summary>
        public void single_start()
        {
            //ストップフラグをたてる
            _Form1.stop_flag = true;
            //終了フラグをたてる
            _Form1.end_flag = false;
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            //検索開始
            single_main();
            //時間計測終了
            stopWatch.Stop();
            //処理速度の計測
            TimeSpan ts = stopWatch.Elapsed;
            string result_time = "";
            string result_time_h = "";
            string result_time_m = "";
            string result_time_s = "";
            try
            {
                if (ts.Hours >= 1)
                {
                    result_time_h = ts.Hours.ToString() + "時間";
                }
                if (ts.Minutes >= 1)
                {
                    result_time_m = ts.Minutes.ToString() + "分";
                }
                result_time_s = ts.Seconds.ToString() + "秒";
            }
            catch (Exception message)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), message.Message + message.StackTrace, 2);
            }
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "終わりました。", 2);
            result_time = result_time_h + result_time_m + result_time_s;
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "処理時間:" + result_time, 2);
            _Form1.end_flag = true;
        }
        /// <summary>
        /// Same wrapper around kako_tochu_main_loop; a bad input URL still ends with the completion
        /// message, after the error lines.
        /// </summary>
        public void kako_tochu_start()
        {
            //ストップフラグをたてる
            _Form1.stop_flag = true;
            //終了フラグをたてる
            _Form1.end_flag = false;
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            //検索開始
            kako_tochu_main_loop();
            //時間計測終了
            stopWatch.Stop();
            //処理速度の計測
            TimeSpan ts = stopWatch.Elapsed;
            string result_time = "";
            string result_time_h = "";
            string result_time_m = "";
            string result_time_s = "";
            try
            {
                if (ts.Hours >= 1)
                {
                    result_time_h = ts.Hours.ToString() + "時間";
                }
                if (ts.Minutes >= 1)
                {
                    result_time_m = ts.Minutes.ToString() + "分";
                }
                result_time_s = ts.Seconds.ToString() + "秒";
            }
            catch (Exception message)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), message.Message + message.StackTrace, 2);
            }
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "終わりました。", 2);
            result_time = result_time_h + result_time_m + result_time_s;
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "処理時間:" + result_time, 2);
            _Form1.end_flag = true;
        }

        /// <summary>
        /// Passes the window to sqlite.sql_hasan_write and has no stop check of its own.
        /// </summary>
        private void hasan_write_main()
        {
            sqlite.sql_hasan_write(_Form1);
        }
        /// <summary>
        /// Same flag setup, timing and summary as the other start methods, around the database
        /// write.
        /// </summary>
        public void hasan_write_start()
        {
            //ストップフラグをたてる
            _Form1.stop_flag = true;
            //終了フラグをたてる
            _Form1.end_flag = false;
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            //検索開始
            hasan_write_main();
            //時間計測終了
            stopWatch.Stop();
            //処理速度の計測
            TimeSpan ts = stopWatch.Elapsed;
            string result_time = "";
            string result_time_h = "";
            string result_time_m = "";
            string result_time_s = "";
            try
            {
                if (ts.Hours >= 1)
                {
                    result_time_h = ts.Hours.ToString() + "時間";
                }
                if (ts.Minutes >= 1)
                {
                    result_time_m = ts.Minutes.ToString() + "分";
                }
                result_time_s = ts.Seconds.ToString() + "秒";
            }
            catch (Exception message)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), message.Message + message.StackTrace, 2);
            }
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "終わりました。", 2);
            result_time = result_time_h + result_time_m + result_time_s;
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "処理時間:" + result_time, 2);
            _Form1.end_flag = true;
        }
        /// <summary>
        /// Same wrapper around the full archive run, which can cover many months and articles, so
        /// any hour count appears in the summary.
        /// </summary>
        public void kako_start()
        {
            //ストップフラグをたてる
            _Form1.stop_flag = true;
            //終了フラグをたてる
            _Form1.end_flag = false;
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            //検索開始
            kako_main_loop();
            //時間計測終了
            stopWatch.Stop();
            //処理速度の計測
            TimeSpan ts = stopWatch.Elapsed;
            string result_time = "";
            string result_time_h = "";
            string result_time_m = "";
            string result_time_s = "";
            try
            {
                if (ts.Hours >= 1)
                {
                    result_time_h = ts.Hours.ToString() + "時間";
                }
                if (ts.Minutes >= 1)
                {
                    result_time_m = ts.Minutes.ToString() + "分";
                }
                result_time_s = ts.Seconds.ToString() + "秒";
            }
            catch (Exception message)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), message.Message + message.StackTrace, 2);
            }
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "終わりました。", 2);
            result_time = result_time_h + result_time_m + result_time_s;
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "処理時間:" + result_time, 2);
            _Form1.end_flag = true;
        }
        /// <summary>
        /// Same wrapper around the top-page run.
        /// </summary>
        public void new_start()
        {
            //ストップフラグをたてる
            _Form1.stop_flag = true;
            //終了フラグをたてる
            _Form1.end_flag = false;
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            //検索開始
            new_main_loop();
            //時間計測終了
            stopWatch.Stop();
            //処理速度の計測
            TimeSpan ts = stopWatch.Elapsed;
            string result_time = "";
            string result_time_h = "";
            string result_time_m = "";
            string result_time_s = "";
            try
            {
                if (ts.Hours >= 1)
                {
                    result_time_h = ts.Hours.ToString() + "時間";
                }
                if (ts.Minutes >= 1)
                {
                    result_time_m = ts.Minutes.ToString() + "分";
                }
                result_time_s = ts.Seconds.ToString() + "秒";
            }
            catch (Exception message)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), message.Message + message.StackTrace, 2);
            }
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "終わりました。", 2);
            result_time = result_time_h + result_time_m + result_time_s;
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "処理時間:" + result_time, 2);
            _Form1.end_flag = true;
        }
        /// <summary>
        /// Performs exactly the steps of kinshi_kansu, but is static, so it can be called without
        /// an instance.
        /// </summary>
        private static string kinshi_replace(string text)
        {
            //説明：冗長な文字を"空白文字"で置換える
            text = HttpUtility.HtmlDecode(text);
            text = text.Replace("?", "");
            text = text.Replace("|", "");
            text = text.Replace("<", "");
            text = text.Replace(">", "");
            text = text.Replace("/", "");
            text = text.Replace(":", "");
            text = text.Replace("*", "");
            text = text.Replace("\\", "");
            text = text.Replace("\"", "");
            text = text.Replace(Environment.NewLine, "");
            return text;
        }

        /// <summary>
        /// Appends the text and a newline to log.txt in the working directory only when log_flag is
        /// 1; any other value writes nothing, and file errors are swallowed so a logging failure
        /// cannot stop a job.
        /// </summary>
        private static void log(int log_flag, string text)
        {
            //log吐くやつ
            if (log_flag == 1)
            {
                try
                {
                    File.AppendAllText("log.txt", text + Environment.NewLine);
                }
                catch (Exception)
                { }
            }
        }
        /// <summary>
        /// One-argument overload: same conversion and false fallback as the static version, but
        /// errors go to the console instead of the window.
        /// </summary>
        private bool config_bool_read(string keyword)
        {
            bool bool_get = false;
            try
            {
                //configファイルから値を取得する
                bool_get = bool_to_text.to_bool(ConfigurationManager.AppSettings.GetValues(keyword)[0]);
            }
            catch (Exception message)
            {
                Console.WriteLine(message.Message + message.StackTrace);
            }
            return bool_get;
        }

        /// <summary>
        /// マルチスレッドでコントロールを操作するためのデリゲート
        /// </summary>
        private delegate void del_grid_remove(int col);
        /// <summary>
        /// マルチスレッドでコントロールを操作するためのデリゲート
        /// </summary>
        private delegate void del_mes(String mes_del, int select);
    }
}
