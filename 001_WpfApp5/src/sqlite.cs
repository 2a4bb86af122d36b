/*
 * Operates on table1 in a SQLite file, adding rows only when they are absent and emptying the
 * table. sql_insert runs a caller-supplied select and, if it returns no rows, runs the
 * caller-supplied insert on a second connection. sql_del deletes every row in a transaction and
 * then calls VACUUM to compact the file. sql_insert posts its messages through Dispatcher.Invoke,
 * while sql_del and VACUUM call textbox_add directly. Each database step opens its own connection
 * and closes it in a finally block.
 */
using System;
using System.Windows;
using System.IO;
using System.Resources;

namespace WpfApp5
{
    public class sqlite
    {
        private delegate void del_mes(string mes_del, int select);

        /// <summary>
        /// Both SQL strings are executed as given, with no parameters. true means the select found
        /// a row and the insert was skipped. false means the file is missing (nothing runs), or the
        /// insert was attempted, which also happens after the select itself failed.
        /// </summary>
        public static bool sql_insert(string db_path, string select_sql, string insert_sql, MainWindow _Form1)
        {
            System.Console.WriteLine(select_sql);
            System.Console.WriteLine(insert_sql);
            bool hantei = false;

            if (!File.Exists(db_path))
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), db_path + ":dbが無いです。", 2);
            }

            if (File.Exists(db_path))
            {
                System.Data.SQLite.SQLiteConnection sqlite_connect = null;
                System.Data.SQLite.SQLiteCommand command = null;
                System.Data.SQLite.SQLiteDataReader sqlite_data_reader = null;

                try
                {
                    sqlite_connect = new System.Data.SQLite.SQLiteConnection("Data Source=" + db_path);
                    sqlite_connect.Open();
                    command = new System.Data.SQLite.SQLiteCommand(select_sql, sqlite_connect);
                    sqlite_data_reader = command.ExecuteReader();

                    // Every row is read only to set the flag; a single row is enough to make the
                    // result true.
                    while (sqlite_data_reader.Read())
                    {
                        hantei = true;
                    }
                }
                catch (System.Exception e)
                {
                    _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e.Message, 2);
                }
                finally
                {
                    // A failure while closing is reported but does not change the result.
                    try
                    {
                        if (sqlite_data_reader != null) sqlite_data_reader.Close();
                        if (sqlite_connect != null) sqlite_connect.Close();
                        if (command != null) command.Dispose();
                    }
                    catch (System.Exception e)
                    {
                        _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e.Message, 2);
                    }
                }

                // sql insert
                if (hantei == false)
                {
                    System.Data.SQLite.SQLiteConnection sqlite_connect2 = null;
                    System.Data.SQLite.SQLiteCommand command2 = null;
                    try
                    {
                        sqlite_connect2 = new System.Data.SQLite.SQLiteConnection("Data Source=" + db_path);
                        sqlite_connect2.Open();
                        command2 = new System.Data.SQLite.SQLiteCommand(insert_sql, sqlite_connect2);
                        command2.ExecuteNonQuery();
                    }
                    catch (System.Exception e)
                    {
                        _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e.Message, 2);
                    }
                    finally
                    {
                        try
                        {
                            if (sqlite_connect2 != null) sqlite_connect2.Close();
                            if (command2 != null) command2.Dispose();
                        }
                        catch (System.Exception)
                        {

                        }
                    }
                }
            }
            return hantei;
        }

        /// <summary>
        /// Reports the start, then clears table1 and compacts the file. When the file is missing,
        /// the delete is skipped and VACUUM finds no file either.
        /// </summary>
        public static void sql_del(string db_path, MainWindow _Form1)
        {
            _Form1.textbox_add(db_path + "を初期化します。", 2);
            if (!File.Exists(db_path))
            {
                _Form1.textbox_add(db_path + ":入力DBファイルが無いです。", 2);
            }

            if (System.IO.File.Exists(db_path))
            {
                System.Data.SQLite.SQLiteConnection sqlite_connect = null;
                System.Data.SQLite.SQLiteCommand command = null;

                try
                {
                    sqlite_connect = new System.Data.SQLite.SQLiteConnection("Data Source=" + db_path);
                    sqlite_connect.Open();
                    // If the delete throws, Commit is skipped and the method returns through the
                    // catch without compacting.
                    System.Data.SQLite.SQLiteTransaction tran = sqlite_connect.BeginTransaction();
                    command = sqlite_connect.CreateCommand();
                    command.CommandText = "DELETE FROM table1";
                    command.ExecuteNonQuery();
                    tran.Commit();
                }
                catch (System.Exception e)
                {
                    _Form1.textbox_add(e.Message, 2);
                    return;
                }
                finally
                {
                    try
                    {
                        if (sqlite_connect != null) sqlite_connect.Close();
                        if (command != null) command.Dispose();
                    }
                    catch (System.Exception e)
                    {
                        _Form1.textbox_add(e.Message, 2);
                    }

                }
            }

            // VACUUM runs only when the delete did not fail, and reports the reset only when
            // it ran.
            VACUUM(db_path, _Form1);
        }

        /// <summary>
        /// VACUUM rebuilds the file to free the space left by the delete; SQLite cannot run it
        /// inside a transaction, so it uses a separate connection after the commit.
        /// </summary>
        static void VACUUM(string db_path, MainWindow _Form1)
        {
            if (System.IO.File.Exists(db_path))
            {
                System.Data.SQLite.SQLiteConnection sqlite_connect = null;
                System.Data.SQLite.SQLiteCommand command = null;

                try
                {
                    sqlite_connect = new System.Data.SQLite.SQLiteConnection("Data Source=" + db_path);
                    sqlite_connect.Open();
                    command = sqlite_connect.CreateCommand();
                    command.CommandText = "VACUUM;";
                    command.ExecuteNonQuery();
                    // The completion message is shown only when VACUUM succeeded.
                    _Form1.textbox_add("初期化されました。", 2);
                }
                catch (System.Exception e)
                {
                    _Form1.textbox_add(e.Message, 2);
                }
                finally
                {
                    try
                    {
                        if (sqlite_connect != null) sqlite_connect.Close();
                        if (command != null) command.Dispose();
                    }
                    catch (System.Exception e)
                    {
                        _Form1.textbox_add(e.Message, 2);
                    }
                }
            }
        }
    }
}
