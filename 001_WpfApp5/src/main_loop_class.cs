/*
 * Runs a keyword search over a SQLite database chosen in the main window and lists the matching
 * rows in its grid, then reports the row count and the elapsed time. start sets the window's run
 * flags, times main_loop, and posts the timing messages. Every access to window controls goes
 * through Dispatcher.Invoke, so the search can run on a thread other than the UI thread. The
 * window's stop_flag is shared state: start sets it to true, and the read loop ends as soon as it
 * is false. A database path containing "hasan.db" switches to a four-column layout with name and
 * address columns, and to a query over those columns.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Threading;

namespace WpfApp5
{
    public class main_loop_class
    {
        /// <summary>
        /// Matches the (message, select) signature of textbox_add, so messages can be sent to the
        /// window through Dispatcher.Invoke.
        /// </summary>
        private delegate void del_mes(string mes_del, int select);
        private delegate void del_grid_remove(int col);
        /// <summary>
        /// The field is static, so each new instance replaces the window that all instances and the
        /// static helpers use.
        /// </summary>
        private static MainWindow _Form1;

        public main_loop_class(MainWindow Window)
        {
            _Form1 = Window;
        }

        /// <summary>
        /// Returns the first value stored for the key, or "" when the key is missing: GetValues
        /// then returns null, and indexing it throws into the catch, which only logs to the
        /// console.
        /// </summary>
        private static string config_text_read(string keyword)
        {
            string th_st = "";
            try
            {
                th_st = System.Configuration.ConfigurationManager.AppSettings.GetValues(keyword)[0];
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.Message + e.StackTrace);
            }

            return th_st;
        }

        /// <summary>
        /// Gives 0 when the key is missing or its value is not an integer.
        /// </summary>
        private int config_int_read(string keyword)
        {
            int th_int = 0;
            try
            {
                th_int = int.Parse(System.Configuration.ConfigurationManager.AppSettings.GetValues(keyword)[0]);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.Message + e.StackTrace);
            }

            return th_int;
        }

        /// <summary>
        /// Static variant that reports read errors in the window's text box instead of the console;
        /// a missing key gives false.
        /// </summary>
        private static bool config_bool_read(string keyword, MainWindow _Form1)
        {
            bool th_bool = false;
            try
            {
                th_bool = bool_to_text.to_bool(System.Configuration.ConfigurationManager.AppSettings.GetValues(keyword)[0]);
            }
            catch (System.Exception e)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), (e.Message + e.StackTrace), 2);
            }

            return th_bool;
        }

        private void main_loop()
        {
            // Both columns and rows are cleared, so a run against the other database layout starts
            // with an empty grid.
            _Form1.Dispatcher.Invoke(() => {
                _Form1.MyDataGridView.Rows.Clear();
                _Form1.MyDataGridView.Columns.Clear();
            });

            string db_path = "kanpou.db";

            // Invoke blocks until the lambda has run, so db_path holds the text box value before
            // it is tested below.
            _Form1.Dispatcher.Invoke(() => {
                db_path = _Form1.text_db_path.Text;
            });

            bool hasan_bool = false;

            // The pattern is a case-insensitive regex whose dot matches any character. For example
            // "D:\data\Hasan.DB" and "hasanXdb" both select the four-column layout.
            if (Regex.IsMatch(db_path, "hasan.db", RegexOptions.IgnoreCase))
            {
                hasan_bool = true;
            }

            // When the file does not exist, nothing is queried and the grid stays empty; start
            // still reports that the run finished.
            if (File.Exists(db_path))
            {
                System.Data.SQLite.SQLiteConnection sqlite_connect = null;
                System.Data.SQLite.SQLiteCommand command = null;
                System.Data.SQLite.SQLiteDataReader sqlite_data_reader = null;
                string keyword = "";

                try
                {
                    _Form1.Dispatcher.Invoke(() => {
                        if (!hasan_bool)
                        {
                            _Form1.MyDataGridView.Columns.Add("path", "パス");
                            _Form1.MyDataGridView.Columns.Add("title", "タイトル");
                            _Form1.MyDataGridView.Columns.Add("date", "日付");
                        }

                        if (hasan_bool)
                        {
                            _Form1.MyDataGridView.Columns.Add("path", "パス");
                            _Form1.MyDataGridView.Columns.Add("name", "名前");
                            _Form1.MyDataGridView.Columns.Add("jusho", "住所");
                            _Form1.MyDataGridView.Columns.Add("date", "日付");
                        }

                        keyword = _Form1.text_keyword.Text;
                    });

                    sqlite_connect = new System.Data.SQLite.SQLiteConnection("Data Source=" + db_path);
                    sqlite_connect.Open();

                    System.Console.WriteLine(keyword);

                    // The keyword is bound as a parameter and wrapped in % on both sides. Any % or
                    // _ typed into the keyword still acts as a LIKE wildcard.
                    string th_sql = "select * from table1 where text like '%' || @keyword || '%' or path like '%' || @keyword || '%'";

                    if (hasan_bool)
                    {
                        th_sql = "select * from table1 where name like '%' || @keyword || '%' or jusho like '%' || @keyword || '%' or path like '%' || @keyword || '%'";
                    }

                    // An empty keyword lists every row, whichever layout is used; the @keyword
                    // parameter added below then goes unused.
                    if (string.IsNullOrEmpty(keyword))
                    {
                        th_sql = "select * from table1";
                    }

                    System.Console.WriteLine(th_sql);

                    command = new System.Data.SQLite.SQLiteCommand(th_sql, sqlite_connect);
                    command.Parameters.AddWithValue("@keyword", keyword ?? "");
                    sqlite_data_reader = command.ExecuteReader();

                    int th_sql_count = 0;

                    while (sqlite_data_reader.Read())
                    {
                        th_sql_count++;

                        // When stop_flag is false, the row just read has already been counted. For
                        // example, stopping while the fifth row is read reports 5 with only 4 rows
                        // shown.
                        if (!_Form1.stop_flag)
                        {
                            if (sqlite_data_reader != null) sqlite_data_reader.Close();
                            if (sqlite_connect != null) sqlite_connect.Close();
                            break;
                        }

                        string path = "";
                        string title = "";

                        if (!hasan_bool)
                        {
                            try
                            {
                                // A NULL or non-text path column makes the cast throw; the catch
                                // leaves path and title empty or partly cleaned, and the row is
                                // still added.
                                path = (string)sqlite_data_reader["path"];

                                // 不要な文字列
                                title = Path.GetFileName(path);
                                path = path.Replace("./", "");
                                path = path.Replace("/", "\\");

                                // Removes a leading era date followed by its space, for example
                                // "令和2年1月5日 ".
                                title = Regex.Replace(title, @"(令和|平成)[0-9]+年[0-9]+月[0-9]+日 ", "");

                                // Removes a numbered suffix such as "_12.txt"; the unescaped dot
                                // matches any character.
                                title = Regex.Replace(title, @"_[0-9]+.txt", "");
                                title = title.Replace("_.txt", "");
                                title = title.Replace(".txt", "");
                                title = title.Replace("__", "");
                                title = title.Replace("_", "");
                            }
                            catch (Exception ex)
                            {
                                System.Console.WriteLine(ex.Message);
                            }
                        }

                        string jusho = "";
                        string date_st = "";

                        if (hasan_bool)
                        {
                            try
                            {
                                path = (string)sqlite_data_reader["path"];
                                path = path.Replace("./", "");
                                path = path.Replace("/", "\\");
                                // reg_chu_kan returns group 1 of the last match, so a path
                                // containing two dates yields the later one, for example
                                // "令和2年1月5日".
                                date_st = regexp_class.reg_chu_kan(path, "((平成|令和)[0-9]+年[0-9]+月[0-9]+日)", _Form1);
                                title = (string)sqlite_data_reader["name"];
                                jusho = (string)sqlite_data_reader["jusho"];
                            }
                            catch (Exception ex)
                            {
                                System.Console.WriteLine(ex.Message);
                            }
                        }

                        _Form1.Dispatcher.Invoke(() => {
                            if (!hasan_bool)
                            {
                                // In the three-column layout the date is extracted inside the
                                // UI-thread lambda, so any regex error is reported to the text box
                                // from there.
                                date_st = regexp_class.reg_chu_kan(path, "((平成|令和)[0-9]+年[0-9]+月[0-9]+日)", _Form1);

                                try
                                {
                                    _Form1.MyDataGridView.Rows.Add(path, title, date_st);
                                }
                                catch (Exception ex)
                                {
                                    System.Console.WriteLine(ex.Message);
                                }
                            }
                            if (hasan_bool)
                            {
                                try
                                {
                                    _Form1.MyDataGridView.Rows.Add(path, title, jusho, date_st);
                                }
                                catch (Exception ex)
                                {
                                    System.Console.WriteLine(ex.Message);
                                }
                            }
                        });
                    }

                    // Reports the number of rows read, with message category 3.
                    _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), th_sql_count.ToString(), 3);
                    // Returning from the try still runs the finally block below.
                    return;
                }
                catch (System.Exception e)
                {
                    _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e.Message, 2);
                    return;
                }
                finally
                {
                    // Runs on every exit path, including the early break on stop, where the reader
                    // and connection were already closed.
                    if (sqlite_data_reader != null) sqlite_data_reader.Close();
                    if (sqlite_connect != null) sqlite_connect.Close();
                    if (command != null) command.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs synchronously on the calling thread. end_flag stays false until the search and both
        /// messages are done.
        /// </summary>
        public void start()
        {
            _Form1.stop_flag = true;
            _Form1.end_flag = false;

            Stopwatch sw = new Stopwatch();
            sw.Start();

            main_loop();

            sw.Stop();
            TimeSpan ts = sw.Elapsed;

            string th_time_st = "";
            string hour = "";
            string minutes = "";
            string seconds = "";

            try
            {
                // Uses the Hours, Minutes and Seconds components, not the totals, and leaves out a
                // zero hour or minute part. For example 75 s gives "1分15秒", 3 s gives "3秒", and
                // 3725 s gives "1時間2分5秒"; whole days are not shown.
                if (ts.Hours >= 1)
                {
                    hour = ts.Hours.ToString() + "時間";
                }

                if (ts.Minutes >= 1)
                {
                    minutes = ts.Minutes.ToString() + "分";
                }

                seconds = ts.Seconds.ToString() + "秒";
            }
            catch (System.Exception e)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), (e.Message + e.StackTrace), 2);
            }

            th_time_st = hour + minutes + seconds;

            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "終わりました。", 2);
            _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), "処理時間:" + th_time_st, 2);
            _Form1.end_flag = true;
        }

        /// <summary>
        /// Instance variant that only logs read errors to the console; a missing key or a value
        /// other than "1" gives false.
        /// </summary>
        private bool config_bool_read(string keyword)
        {
            bool th_bool = false;
            try
            {
                th_bool = bool_to_text.to_bool(System.Configuration.ConfigurationManager.AppSettings.GetValues(keyword)[0]);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.Message + e.StackTrace);
            }

            return th_bool;
        }
    }
}
