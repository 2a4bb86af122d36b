/*
 * Runs the main window of a search tool that keeps a database path and a keyword in the exe's
 * appSettings, reading them on load and writing them back when the window closes. The start button
 * launches a background thread that hands this window to main_loop_class, and that class can
 * report back through textbox_add and the two static flags. The flags are static, so every
 * MainWindow instance and the worker share one pair. Clicking a row of the hosted WinForms grid
 * takes the row's first cell as a file path, may swap its extension according to the "表示タイプ"
 * setting, and opens the file with its associated program.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.Threading;
using System.Diagnostics;
using System.Data.SQLite;
using System.Configuration;
using System.IO;
namespace WpfApp5
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary> 
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Starts as true, which lets the first click on start launch a worker; Button_stop sets it
        /// back to true.
        /// </summary>
        private static bool _end_flag = true;
        private static bool _stop_flag = false;

      

        /// <summary>
        /// The handlers are attached after InitializeComponent, so the controls that Form1_Load
        /// fills and formClosing reads already exist when either runs.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            Loaded += Form1_Load;
            Closed += formClosing;
        }
       
        private void Form1_SizeChanged(object sender, EventArgs e)
        {


        }

        /// <summary>
        /// Runs on Closed, so the keyword and path typed in this session are saved as the window
        /// goes away.
        /// </summary>
        private void formClosing(object sender, EventArgs e)
        {
            save_config_file();
        }

        public Boolean end_flag
        {
            get { return _end_flag; }
            set { _end_flag = value; }
        }

        public Boolean stop_flag
        {
            get { return _stop_flag; }
            set { _stop_flag = value; }
        }
        private void Button_Click_setting_open(object sender, RoutedEventArgs e)
        {

            Window1 window1 = new Window1();

            window1.Show();
        }
       
        /// <summary>
        /// Its signature (string, int) matches textbox_add, so a delegate of this type can carry a
        /// message and its target code when a call is marshalled through the dispatcher.
        /// </summary>
        private delegate void del_mes(string mes_del,int select);
        
        /// <summary>
        /// A new thread starts only while end_flag is true; otherwise a notice is written to the
        /// console and nothing else happens.
        /// </summary>
        private void Button_Click_start(object sender, RoutedEventArgs e)
        {

            if (end_flag == true)
            {
                Thread thread = new Thread(search_start_thread);
                thread.Start();

            }
            else
            {
                Console.WriteLine("スレッドが既に開始してるので開始できません。終了してから開始してください。");
            }

        }
        private void Button_Click_clear(object sender, RoutedEventArgs e)
        {

            textbox_main_mes.Clear();
            
        }

        /// <summary>
        /// mes_sel picks the target: 2 appends a line to textbox_main_mes and scrolls, 3 writes to
        /// text_down_saidai, while 1 and any other value only go to the console. Setting Text
        /// touches a WPF control, so callers on the worker thread must marshal to the dispatcher
        /// first.
        /// </summary>
        public void textbox_add(string mes_val,int mes_sel )
        {
            Console.WriteLine(mes_val);
            switch (mes_sel)
            {
                case 1:
                  
                   break;
                case 2:
                    textbox_main_mes.AppendText(mes_val + Environment.NewLine);
                    textbox_main_mes.ScrollToEnd();
                    break;
                case 3:
                    text_down_saidai.Text = mes_val;                    
                    break;
                    

            }



        }
       
        /// <summary>
        /// Runs on the worker thread, not the UI thread; main_loop_class gets this window so it can
        /// reach textbox_add and the flags.
        /// </summary>
        private void search_start_thread()
        {
            
            main_loop_class main_loop = new main_loop_class(this);

            main_loop.start();

        }
        /// <summary>
        /// The existence check uses a relative path, so it depends on the current working directory
        /// and not on where the exe sits.
        /// </summary>
        private void read_config_file()
        {
            if (System.IO.File.Exists("./官報検索ソフト.exe.Config") == true)
            {
                try
                {
                    System.Collections.Specialized.NameValueCollection Collections = ConfigurationManager.AppSettings;
                    string[] text = null;

                    // GetValues returns null for a missing key, so a config without this entry
                    // throws on text[0]; the catch turns that into a message box and leaves the
                    // later fields unset.
                    text = Collections.GetValues("sqliteのパス");
                    text_db_path.Text = text[0];
                    text = Collections.GetValues("キーワード");
                    text_keyword.Text = text[0];

                }
                catch (Exception ex)
                {
                    MessageBox.Show("config書き込みでエラー：" + ex.Message);
                }
            }
            else
            {
                MessageBox.Show("exe.Configが無いです。");
            }

        }
        private void save_config_file()
        {
            if (System.IO.File.Exists("./官報検索ソフト.exe.Config") == true)
            {
                try
                {
                    // OpenExeConfiguration writes to the running exe's own config; a missing key
                    // makes Settings[...] null and the assignment below throws into the catch.
                    Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    AppSettingsSection appSettings = config.AppSettings;

                    appSettings.Settings["キーワード"].Value = text_keyword.Text;
                    appSettings.Settings["sqliteのパス"].Value = text_db_path.Text;
                    
                    // Modified mode writes only the changed entries, and RefreshSection makes
                    // later AppSettings reads see the new values instead of the cached ones.
                    config.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection("appSettings");
                }
                catch (Exception ex)
                {
                    MessageBox.Show("config書き込みでエラー：" + ex.Message);
                }
            }
            else
            {
                MessageBox.Show("exe.Configが無いです。");
            }

        }
              

        /// <summary>
        /// Settings are read first, so the text boxes hold the saved values before the user can
        /// change them.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {

            read_config_file();

            // The grid only lists results: rows can't be deleted and cells can't be edited.
            MyDataGridView.AllowUserToDeleteRows = false;
            MyDataGridView.ReadOnly = true;
            ComboBox1.Items.Add("kanpou.db");
            ComboBox1.Items.Add("hasan.db");

        }

        
        private void textbox_count_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void thread_start()
        {


        }
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void Button_update(object sender, RoutedEventArgs e)
        {
            
            



        }

        private void Button_list(object sender, RoutedEventArgs e)
        {
          

        }
        /// <summary>
        /// Gives back "" whenever the key is missing or the read fails, so callers can't tell a
        /// missing key from an empty value.
        /// </summary>
        private String config_text_read(String keyword)
        {
            String val = "";
            try
            {
                val = System.Configuration.ConfigurationManager.AppSettings.GetValues(keyword)[0];
                
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + ex.StackTrace);
            }
            return val;
        }
        
        private void Button_stop(object sender, RoutedEventArgs e)
        {
            stop_flag = false;
            end_flag = true;
        }
       

        private void Button_ver(object sender, RoutedEventArgs e)
        {
            System.Windows.MessageBox.Show("官報検索ソフト "+"ver1.0.0");
        }

        private void combo1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            text_db_path.Text = ComboBox1.SelectedItem.ToString();
        }
        /// <summary>
        /// Maps display_type 1 to 0, 2 to 2 and 3 to 3; any other number, a parse failure or a
        /// missing config leaves the default 1. For example, "2" gives 2, so DataGridView_MouseDown
        /// opens the .jpg.
        /// </summary>
        private int open_select()
        {
            int select_type = 1;  // 0,1:テキスト 2:jpg 3:PDF
            if (System.IO.File.Exists("./官報検索ソフト.exe.Config") == true)
            {
                try
                {

                    int display_type = int.Parse(System.Configuration.ConfigurationManager.AppSettings.GetValues("表示タイプ")[0]);
                    if (display_type == 1)
                    {
                        select_type = 0;
                    }
                    if (display_type == 2)
                    {
                        select_type = 2;
                    }
                    if (display_type == 3)
                    {
                        select_type = 3;
                    }


                }
                catch (Exception ex)
                {


                    Console.WriteLine(ex.Message);
                }
            }
            else
            {
                Console.WriteLine("exe.Configが無いです。");
            }
            return select_type;
        }
        private void DataGridView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                string file_path;
                // A click outside the data rows gives RowIndex -1, the indexer then throws, and
                // the catch below only logs it.
                System.Windows.Forms.DataGridView.HitTestInfo info = ((System.Windows.Forms.DataGridView)sender).HitTest(e.X, e.Y);
                file_path = MyDataGridView[0, info.RowIndex].Value.ToString();
                int open_type;

                open_type = open_select();

                switch (open_type)
                {
                    case 0: // テキストファイル
                        break;
                    case 1: // テキストファイル
                        break;
                    case 2: // jpgファイル
                        // Replace changes every ".txt" in the string, not just the extension:
                        // "a.txt" becomes "a.jpg".
                        file_path = file_path.Replace(".txt", ".jpg");
                        break;
                    case 3: // PDFファイル
                        file_path = file_path.Replace(".txt", ".pdf");
                        break;



                }
                // The existence check uses the unquoted path; the quotes added for FileName only
                // keep spaces in the path from splitting it.
                if (System.IO.File.Exists(file_path) == true)
                {

                    Process p = new Process();
                    p.StartInfo.FileName = "\"" + file_path + "\"";
                    // With shell execute the file opens in whatever program the system associates
                    // with its extension.
                    p.StartInfo.UseShellExecute = true;
                    p.Start();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void textbox_main_mes_TextChanged(object sender, TextChangedEventArgs e)
        {
            
        }

        private void TextBox_TextChanged_1(object sender, TextChangedEventArgs e)
        {

        }

        private void winformhost_ChildChanged(object sender, System.Windows.Forms.Integration.ChildChangedEventArgs e)
        {

        }
    }
}
