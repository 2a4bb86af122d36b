/*
 * Keeps a SQLite table, table1, of names, addresses and source paths, and exports it. sql_insert
 * adds a row only when a caller-supplied select finds none. sql_dead_link_check walks every row
 * and calls sql_dead_link_del for rows whose path no longer exists on disk. sql_hasan_write turns
 * the hasan.db rows into hasan.csv, and sql_del empties the table and then calls VACUUM. Each
 * method opens its own connection from the database path, and the row scans stop early when
 * MainWindow.stop_flag turns false.
 */
using HtmlAgilityPack;
using PdfiumViewer;
using System;
using System.Data.SQLite;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;


namespace WpfApp5
{
    public class sqlite
    {

        /// <summary>
        /// Deletes every row whose path column equals path. The path is bound as a parameter, so
        /// quotes in it need no escaping. Nothing happens when the database file is absent.
        /// </summary>
        private static void sql_dead_link_del(string db_path, string path,MainWindow _Form1)
        {
            if (File.Exists(db_path))
            {

                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), path+"をDBから削除します。", 2);
                SQLiteConnection cn = null;
                SQLiteCommand cm = null;
                SQLiteDataReader dr = null;

                try
                {
                    cn = new SQLiteConnection(@"Data Source=" + db_path);
                    cn.Open();

                    string sql = "delete from table1 where path=@path";
                    Console.WriteLine(sql);
                    cm = new SQLiteCommand(sql, cn);
                    cm.Parameters.AddWithValue("@path", path);
                    // ExecuteReader still runs the DELETE; the reader it returns is only printed
                    // and then closed in the finally block.
                    dr = cm.ExecuteReader();
                    Console.WriteLine(dr);

                }
                catch (Exception d)
                {
                    _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), d.Message, 2);
                }
                finally
                {
                    // Cleanup has its own try, so a failure while closing goes to the console
                    // instead of leaving the method.
                    try
                    {
                        if (dr != null)
                        {
                            dr.Close();
                        }
                        if (cn != null)
                        {
                            cn.Close();
                        }
                        if (cm != null)
                        {
                            cm.Dispose();
                        }
                    }
                    catch (Exception e)
                    {

                        Console.WriteLine(e.Message);
                    }
                }

            }
        }

        /// <summary>
        /// Scans all rows and removes those whose path file is gone. Errors in the scan go only to
        /// the console, not to the window.
        /// </summary>
        public static void sql_dead_link_check(string db_path ,MainWindow _Form1)
        {
            if (File.Exists(db_path))
            {
                SQLiteConnection cn = null;
                SQLiteCommand cm = null;
                SQLiteDataReader dr = null;

                try
                {

                    cn = new SQLiteConnection(@"Data Source=" + db_path);
                    cn.Open();



                    string sql = "select * from table1";
                    Console.WriteLine(sql);
                    cm = new SQLiteCommand(sql, cn);
                    dr = cm.ExecuteReader();
                    while (dr.Read())
                    {
                        // The scan continues only while stop_flag is true. A false value closes
                        // the reader and connection at once and leaves the loop, and the finally
                        // block then runs as well.
                        if (_Form1.stop_flag == false)
                        {
                            if (dr != null)
                            {
                                dr.Close();
                            }
                            if (cn != null)
                            {
                                cn.Close();
                            }
                            break;
                        }
                        // A NULL path cannot be cast to String, so the exception ends the whole
                        // scan through the catch below.
                        String path = (String)dr["path"];
                        if (!File.Exists(path))
                        {
                            // Each deletion opens a separate connection to the same file while
                            // this reader is still open.
                            sql_dead_link_del(db_path, path, _Form1);
                        }
                    }

                }
                catch (Exception d)
                {
                    Console.WriteLine(d.Message);
                }
                finally
                {
                    try
                    {
                        if (dr != null)
                        {
                            dr.Close();
                        }
                        if (cn != null)
                        {
                            cn.Close();
                        }
                        if (cm != null)
                        {
                            cm.Dispose();
                        }
                    }
                    catch (Exception e)
                    {

                        Console.WriteLine(e.Message);
                    }
                }

            }
        }
        /// <summary>
        /// The signature matches MainWindow.textbox_add, so calls can be marshalled to the window's
        /// thread with Dispatcher.Invoke.
        /// </summary>
        private delegate void del_mes(string mes_del , int select);

        /// <summary>
        /// Runs select_sql and, only if it returns no row, runs insert_sql on a fresh connection.
        /// It returns true when a row already existed, so true means nothing was inserted. A
        /// missing database returns false after a message. A failing select also leaves selected
        /// false, so the insert is still tried.
        /// </summary>
        public static bool sql_insert(string db_path, string select_sql, string insert_sql, MainWindow _Form1)
        {

            Console.WriteLine(select_sql);
            Console.WriteLine(insert_sql);

            bool selected = false;

            if (!File.Exists(db_path))
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), db_path+":dbが無いです。", 2);
            }

            if (File.Exists(db_path))
            {
                SQLiteConnection cn = null;
                SQLiteCommand cm = null;
                SQLiteDataReader dr = null;

                try
                {
                    cn = new SQLiteConnection(@"Data Source=" + db_path);
                    cn.Open();
                    cm = new SQLiteCommand(select_sql, cn);
                    dr = cm.ExecuteReader();

                    // Reading to the end only sets the flag; the row contents are never used.
                    while (dr.Read())
                    {
                        selected = true;
                    }
                }
                catch (Exception e)
                {
                    _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e.Message, 2);
                }
                finally
                {
                    try
                    {
                        if (dr != null)
                        {
                            dr.Close();
                        }
                        if (cn != null)
                        {
                            cn.Close();
                        }
                        if (cm != null)
                        {
                            cm.Dispose();
                        }
                    }
                    catch (Exception e)
                    {
                        _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e.Message, 2);
                    }
                }

                // The select's connection is closed in its finally block before the insert opens a
                // second connection.
                if (selected == false)
                {

                    SQLiteConnection cn3 = null;
                    SQLiteCommand cmd3 = null;

                    try
                    {
                        cn3 = new SQLiteConnection(@"Data Source=" + db_path);
                        cn3.Open();
                        cmd3 = new SQLiteCommand(insert_sql, cn3);
                        cmd3.ExecuteNonQuery();

                    }
                    catch (Exception e)
                    {
                        _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e.Message, 2);
                    }
                    finally
                    {
                        try
                        {
                            if (cn3 != null)
                            {
                                cn3.Close();
                            }
                            if (cmd3 != null)
                            {
                                cmd3.Dispose();
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }


                }
            }
            return selected;

        }

        /// <summary>
        /// Appends text to hasan.csv in the working directory as Shift_JIS, opening and closing the
        /// file on each call. Any error is swallowed, and the text is lost.
        /// </summary>
        private static void file_write(string text)
        {

            try
            {
                StreamWriter sr = new StreamWriter(@"hasan.csv", true, Encoding.GetEncoding("shift_jis"));

                sr.Write(text);

                sr.Close();
            }

            catch (Exception) { }

        }

        /// <summary>
        /// Rebuilds hasan.csv from hasan.db. The old file is deleted first because file_write only
        /// appends. Each row then becomes one line of the form name,jusho,kan_id,hizuke.
        /// </summary>
        public static void sql_hasan_write(MainWindow _Form1)
        {

            if (File.Exists("hasan.csv"))
            {
                try
                {
                    File.Delete("hasan.csv");
                }
                catch (Exception) { }
            }

            string db_path = "hasan.db";
            if (File.Exists(db_path))
            {
                SQLiteConnection cn = null;
                SQLiteCommand cm = null;
                SQLiteDataReader dr = null;
                
                try
                {
                    
                    cn = new SQLiteConnection(@"Data Source=" + db_path);
                    cn.Open();
                    string sql = "select * from table1";
                    Console.WriteLine(sql);
                    cm = new SQLiteCommand(sql, cn);
                    dr = cm.ExecuteReader();
                    while (dr.Read())
                    {
                        // As in sql_dead_link_check, a false stop_flag ends the export early,
                        // keeping whatever lines were already written.
                        if (_Form1.stop_flag == false)
                        {
                            if (dr != null)
                            {
                                dr.Close();
                            }
                            if (cn != null)
                            {
                                cn.Close();
                            }
                            break;
                        }
                        String path = (String)dr["path"];
                        Console.WriteLine(path);

                        // The date and issue number come from the stored path, not from table
                        // columns. Each is the last match in the path, or empty when the path has
                        // none.
                        string hizuke = regexp_class.reg_chu_kan(path, @"((平成|令和)[0-9]+年[0-9]+月[0-9]+日)", _Form1);
                        string kan_id = regexp_class.reg_chu_kan(path, @"((本紙|号外|特別号外|政府調達|官報目録) 第[0-9]+号)", _Form1);


                        // A NULL name or jusho fails the cast, and the catch below then ends the
                        // export.
                        String name = (String)dr["name"];
                        String jusho = (String)dr["jusho"];

                        Console.WriteLine(name);

                        // Commas are removed from every field because they would split the CSV
                        // line into extra columns. For example, jusho A県B市,C町 is written as
                        // A県B市C町.
                        name = name.Replace(",", "");
                        jusho = jusho.Replace(",", "");
                        kan_id = kan_id.Replace(",", "");
                        hizuke = hizuke.Replace(",", "");
                        file_write(name + "," + jusho + "," + kan_id + "," + hizuke + Environment.NewLine);
                    }

                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
                finally
                {
                    // Unlike the other methods, these closes are not wrapped in a try, so an
                    // exception here leaves the method.
                    if (dr != null)
                    {
                        dr.Close();
                    }
                    if (cn != null)
                    {
                        cn.Close();
                    }
                    if (cm != null)
                    {
                        cm.Dispose();
                    }
                }

            }
        }

        /// <summary>
        /// Empties table1 and then compacts the file with VACUUM. Messages go to textbox_add
        /// directly rather than through the Dispatcher.
        /// </summary>
        public static void sql_del(string db_path, MainWindow _Form1)
        {

            _Form1.textbox_add(db_path + "を初期化します。", 2);

            if (!File.Exists(db_path))
            {
                _Form1.textbox_add(db_path + ":入力DBファイルが無いです。", 2);
            }


            if (File.Exists(db_path))
            {
                SQLiteConnection cn = null;
                SQLiteCommand cmd = null;

                
                try
                {
                    cn = new SQLiteConnection("Data Source=" + db_path);
                    cn.Open();


                    //トランザクション開始
                    SQLiteTransaction trans = cn.BeginTransaction();

                    cmd = cn.CreateCommand();
                    cmd.CommandText = "DELETE FROM table1";
                    cmd.ExecuteNonQuery();

                    // Commit makes the delete permanent. If ExecuteNonQuery throws, Commit is
                    // skipped and the transaction is never committed.
                    trans.Commit();
                }
                catch (Exception e1)
                {
                    _Form1.textbox_add(e1.Message, 2);
                    // Returning here skips VACUUM after a failed delete; the finally block still
                    // closes the connection.
                    return;
                }
                finally
                {
                    try
                    {
                        if (cn != null)
                        {
                            cn.Close();
                        }
                        if (cmd != null)
                        {
                            cmd.Dispose();
                        }
                    }
                    catch (Exception e1)
                    {
                        _Form1.textbox_add(e1.Message, 2);
                    }
                }

            }
            // VACUUM runs after the transaction has been committed and its connection closed,
            // because SQLite rejects VACUUM inside an open transaction. A missing file also
            // reaches this call, and VACUUM then does nothing.
            VACUUM(db_path, _Form1);
        }

        /// <summary>
        /// Rebuilds the database file so the pages freed by the delete are given back and the file
        /// shrinks. The success message appears only when VACUUM completes.
        /// </summary>
        static private void VACUUM(string db_path, MainWindow _Form1)
        {

            if (File.Exists(db_path))
            {
                SQLiteConnection cn = null;
                SQLiteCommand cmd = null;


                try
                {
                    cn = new SQLiteConnection("Data Source=" + db_path);
                    cn.Open();


                    cmd = cn.CreateCommand();
                    cmd.CommandText = "VACUUM;";
                    cmd.ExecuteNonQuery();
                    _Form1.textbox_add("初期化されました。", 2);
                }
                catch (Exception e1)
                {
                    _Form1.textbox_add(e1.Message, 2);
                }
                finally
                {
                    try
                    {
                        if (cn != null)
                        {
                            cn.Close();
                        }
                        if (cmd != null)
                        {
                            cmd.Dispose();
                        }
                    }
                    catch (Exception e1)
                    {
                        _Form1.textbox_add(e1.Message, 2);
                    }

                }

            }

        }


    }
}
