/*
 * Main window that checks URLs from an input prompt, the clipboard or a drag-drop, stores an
 * accepted URL in input_url and starts a new thread that runs one main_loop_class entry point with
 * this window passed in. A start is allowed only while end_flag is true; otherwise a notice is
 * appended to the log box. prog, prog2 and textbox_add let callers set two progress bars, the log
 * text box and four status controls through numeric selector codes. end_flag, stop_flag and
 * input_url are backed by static fields, so every MainWindow instance shares their values.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace WpfApp5
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Static, so one value is shared by every MainWindow instance; it starts true, which is
        /// the state in which the start handlers allow a new worker thread.
        /// </summary>
        private static Boolean _end_flag = true;
        /// <summary>
        /// Static and shared like _end_flag; it starts false, and Button_stop sets it back to
        /// false.
        /// </summary>
        private static Boolean _stop_flag = false;
        /// <summary>
        /// Static holder for the URL a start handler has accepted; each handler assigns it before
        /// it creates the worker thread.
        /// </summary>
        private static string _input_url;

        public MainWindow()
        {
            InitializeComponent();
            // Form1_Load has an empty body, so this subscription does nothing when the window
            // loads.
            this.Loaded += new RoutedEventHandler(Form1_Load);
            // Set after InitializeComponent, so it overrides any SizeToContent value given in the
            // XAML and the window sizes itself to its content in both directions.
            SizeToContent = SizeToContent.WidthAndHeight;
        }
        /// <summary>
        /// Instance wrapper over the static _end_flag; the start handlers read it before creating a
        /// thread, and Button_stop sets it to true.
        /// </summary>
        public Boolean end_flag
        {
            set
            {
                _end_flag = value;
            }
            get
            {
                return _end_flag;
            }
        }
        /// <summary>
        /// Instance wrapper over the static _stop_flag with no extra logic.
        /// </summary>
        public Boolean stop_flag
        {
            set
            {
                _stop_flag = value;
            }
            get
            {
                return _stop_flag;
            }
        }
        /// <summary>
        /// select_c picks the action: 1 sets Minimum, 2 Maximum, 3 Value. Any other number does
        /// nothing.
        /// </summary>
        public void prog2(int value ,int select_c)
        {
            try
            {
                if (select_c == 1)
                {
                    prog_kiji.Minimum = value;
                }
                if (select_c == 2)
                {
                    prog_kiji.Maximum = value;
                }
                if (select_c == 3)
                {
                    // Values above Maximum are dropped and the bar keeps its old Value; with
                    // Maximum 10, a call with value 12 changes nothing, while 10 fills the bar. A
                    // caller that needs a larger value must send code 2 with the new Maximum
                    // first.
                    if (prog_kiji.Maximum >= value)
                    {
                        prog_kiji.Value = value;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from the bar is written to the console and swallowed, so the
                // caller gets no signal that the update failed.
                System.Console.WriteLine(e.Message + e.StackTrace);
            }
        }
        /// <summary>
        /// Uses the same select_c codes as prog2 (1 Minimum, 2 Maximum, 3 Value guarded by
        /// Maximum), but applies them to prog_page instead of prog_kiji.
        /// </summary>
        public void prog(int value, int select_c)
        {
            try
            {
                if (select_c == 1)
                {
                    prog_page.Minimum = value;
                }
                if (select_c == 2)
                {
                    prog_page.Maximum = value;
                }
                if (select_c == 3)
                {
                    if (prog_page.Maximum >= value)
                    {
                        prog_page.Value = value;
                    }
                }
            }catch(Exception e) {
                System.Console.WriteLine(e.Message + e.StackTrace);
            }
        }

        /// <summary>
        /// Returns the clipboard text, or an empty string instead of null when the clipboard holds
        /// no text.
        /// </summary>
        public string clipboard_get()
        {
            string clipboard_text = "";
            if (Clipboard.ContainsText())
            {
                clipboard_text = Clipboard.GetText();
            }
            return clipboard_text;
        }

        public string input_url
        {
            set
            {
                _input_url = value;
            }
            get
            {
                return _input_url;
            }
        }



        private void Button_Click_setting_open(object sender, RoutedEventArgs e)
        {
            WpfApp5.Window1 window1 = new WpfApp5.Window1();
            window1.Show();
        }

        private void Button_Click_clear(object sender, RoutedEventArgs e)
        {
            textbox_main_mes.Clear();
        }

        /// <summary>
        /// Every call writes mes_val to the console first. mes_sel then picks the target: 1 empties
        /// the log box and ignores mes_val, 2 appends mes_val as a new line to the log and scrolls
        /// to its end, and 3 to 6 replace the text of four separate status controls. Any other code
        /// reaches only the console.
        /// </summary>
        public void textbox_add(string mes_val,int mes_sel)
        {
            System.Console.WriteLine(mes_val);
            if (mes_sel == 1)
            {
                textbox_main_mes.Text = "";
            }
            else if (mes_sel == 2)
            {
                textbox_main_mes.AppendText(mes_val + Environment.NewLine);
                textbox_main_mes.ScrollToEnd();
            }
            else if (mes_sel == 3)
            {
                text_down_saidai.Text = mes_val;
            }
            else if (mes_sel == 4)
            {
                text_down_genzai.Text = mes_val;
            }
            else if (mes_sel == 5)
            {
                text_mutli_saidai.Text = mes_val;
            }
            else if (mes_sel == 6)
            {
                text_mutli_genzai.Text = mes_val;
            }
        }
        /// <summary>
        /// Each *_start_thread method is a thread entry point: it builds a new main_loop_class
        /// around this window and calls one of its start methods, so every run gets its own
        /// main_loop_class object.
        /// </summary>
        private void hasan_write_start_thread()
        {
            main_loop_class main_loop = new main_loop_class(this);
            main_loop.hasan_write_start();
        }
        private void new_start_thread()
        {
            main_loop_class main_loop = new main_loop_class(this);
            main_loop.new_start();
        }
        private void kako_start_thread()
        {
            main_loop_class main_loop = new main_loop_class(this);
            main_loop.kako_start();
        }
        private void kako_tochu_start_thread()
        {
            main_loop_class main_loop = new main_loop_class(this);
            main_loop.kako_tochu_start();
        }
        private void dead_link_check_start_thread()
        {
            main_loop_class main_loop = new main_loop_class(this);
            main_loop.dead_link_check_start();
        }
        private void Form1_Load(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Asks for a URL with the Visual Basic InputBox and runs three checks in order before it
        /// starts kako_tochu_start_thread. The first check that fails appends its message to the
        /// log and returns without starting anything.
        /// </summary>
        private void Button_Click_tochu(object sender, RoutedEventArgs e)
        {
            if (end_flag == true)
            {
                // InputBox returns an empty string when the dialog is cancelled, so the next check
                // reports a cancel as empty input.
                input_url = Microsoft.VisualBasic.Interaction.InputBox("官報の途中の年月のurlを入力してください", "");
                if (string.IsNullOrEmpty(input_url) == true)
                {
                    textbox_add("入力が空です。",2);
                    return;
                }
                // Requires the text to begin with http or https, ignoring case.
                if (Regex.IsMatch(input_url, "^https?.*", RegexOptions.IgnoreCase) == false)
                {
                    textbox_add("入力がurlでないです。。",2);
                    return;
                }
                // The pattern is not anchored, so it may appear anywhere in the input; for
                // example, any URL that contains kanpou.npb.go.jp/old/123.html passes.
                if (Regex.IsMatch(input_url, "https://kanpou.npb.go.jp/old/[0-9]+.html", RegexOptions.IgnoreCase) == false)
                {
                    textbox_add("入力がurlが不正です。。",2);
                    return;
                }
                // A new Thread has IsBackground false by default, so this thread, like those in
                // the other start handlers, keeps the process alive until its work returns.
                System.Threading.Thread main_thread = new System.Threading.Thread(kako_tochu_start_thread);
                main_thread.Start();
            }
            else
            {
                textbox_add("スレッドが既に開始してるので開始できません。終了してから開始してください。",2);
            }
        }

        /// <summary>
        /// Starts hasan_write_start_thread when end_flag allows it; otherwise it only logs that a
        /// thread is already running.
        /// </summary>
        private void Button_Click_write(object sender, RoutedEventArgs e)
        {
            if (end_flag == true)
            {
                System.Threading.Thread main_thread = new System.Threading.Thread(hasan_write_start_thread);
                main_thread.Start();
            }
            else
            {
                textbox_add("スレッドが既に開始してるので開始できません。終了してから開始してください。",2);
            }
        }

        /// <summary>
        /// Same guard as Button_Click_write, but it starts kako_start_thread.
        /// </summary>
        private void Button_Click_kako(object sender, RoutedEventArgs e)
        {
            if (end_flag == true)
            {
                System.Threading.Thread main_thread = new System.Threading.Thread(kako_start_thread);
                main_thread.Start();
            }
            else
            {
                textbox_add("スレッドが既に開始してるので開始できません。終了してから開始してください。",2);
            }
        }

        /// <summary>
        /// Same guard again, but it starts new_start_thread.
        /// </summary>
        private void Button_Click_start(object sender, RoutedEventArgs e)
        {
            if (end_flag == true)
            {
                System.Threading.Thread main_thread = new System.Threading.Thread(new_start_thread);
                main_thread.Start();
            }
            else
            {
                textbox_add("スレッドが既に開始してるので開始できません。終了してから開始してください。",2);
            }
        }

        private void Button_Click_paste(object sender, RoutedEventArgs e)
        {
            if (Clipboard.ContainsText())
            {
                if (Regex.IsMatch(Clipboard.GetText(), "https?://.*", RegexOptions.IgnoreCase) == false)
                {
                    return;
                }
                // Each matching pattern stores the clipboard text in input_url before its own
                // end_flag check, so input_url changes even when the start is then refused.
                if (Regex.IsMatch(Clipboard.GetText(), "https://kanpou.npb.go.jp/(old/|)[0-9]+/[0-9a-z]+/[0-9a-z]+f.html", RegexOptions.IgnoreCase) == true)
                {
                    input_url = Clipboard.GetText();
                    if (end_flag == true)
                    {
                        System.Threading.Thread main_thread = new System.Threading.Thread(single_start_thread);
                        main_thread.Start();
                    }
                    else
                    {
                        textbox_add("スレッドが既に開始してるので開始できません。終了してから開始してください。",2);
                    }
                }
                if (Regex.IsMatch(Clipboard.GetText(), "https://kanpou.npb.go.jp/old/[0-9]+.html", RegexOptions.IgnoreCase) == true)
                {
                    input_url = Clipboard.GetText();
                    if (end_flag == true)
                    {
                        System.Threading.Thread main_thread = new System.Threading.Thread(month_start_thread);
                        main_thread.Start();
                    }
                    else
                    {
                        textbox_add("スレッドが既に開始してるので開始できません。終了してから開始してください。",2);
                    }
                }
                
            }
        }

        /// <summary>
        /// Accepts any drag over the grid and shows the link cursor whatever data is being dragged;
        /// Grid_Drop does the filtering.
        /// </summary>
        private void Grid_PreviewDragOver(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Link;
        }

        /// <summary>
        /// Routes the dropped text the same way Button_Click_paste routes clipboard text; a drop
        /// without text data is ignored.
        /// </summary>
        private void Grid_Drop(object sender, DragEventArgs e)
        {
            string url = e.Data.GetData(DataFormats.Text) as string;
            if (string.IsNullOrEmpty(url) == false)
            {
                if (Regex.IsMatch(url, "https?://.*", RegexOptions.IgnoreCase) == false)
                {
                    return;
                }
                if (Regex.IsMatch(url, "https://kanpou.npb.go.jp/(old/|)[0-9]+/[0-9a-z]+/[0-9a-z]+f.html", RegexOptions.IgnoreCase) == true)
               {
                    input_url = "";
                    input_url = url;
                    if (end_flag == true)
                    {
                        System.Threading.Thread main_thread = new System.Threading.Thread(single_start_thread);
                        main_thread.Start();
                    }
                    else
                    {
                        textbox_add("スレッドが既に開始してるので開始できません。終了してから開始してください。",2);
                    }
                }
                if (Regex.IsMatch(url, "https://kanpou.npb.go.jp/old/[0-9]+.html", RegexOptions.IgnoreCase) == true)
                {
                    input_url = "";
                    input_url = url;
                    if (end_flag == true)
                    {
                        System.Threading.Thread main_thread = new System.Threading.Thread(month_start_thread);
                        main_thread.Start();
                    }
                    else
                    {
                        textbox_add("スレッドが既に開始してるので開始できません。終了してから開始してください。",2);
                    }
                }
            }
        }
        private void single_start_thread()
        {
            main_loop_class main_loop = new main_loop_class(this);
            main_loop.single_start();
        }
        private void month_start_thread()
        {
            main_loop_class main_loop = new main_loop_class(this);
            main_loop.month_start();
        }

        /// <summary>
        /// Sets stop_flag to false and end_flag to true; with end_flag true, the start handlers
        /// accept a new start again.
        /// </summary>
        private void Button_stop(object sender, RoutedEventArgs e)
        {
            stop_flag = false;
            end_flag = true;
        }
        private void Button_ver(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("官報登録ソフト ver1.0.1");
        }
        /// <summary>
        /// The Windows Forms box offers Yes, No and Cancel, with No as the default button. Only an
        /// explicit Yes passes hasan.db and then kanpou.db, each with this window, to
        /// sqlite.sql_del.
        /// </summary>
        private void Button_Click_format(object sender, RoutedEventArgs e)
        {
            if (System.Windows.Forms.MessageBox.Show("データベースを初期化しますか？", "確認", System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
            {
                sqlite.sql_del("hasan.db",this);
                sqlite.sql_del("kanpou.db",this);
            }
        }
        /// <summary>
        /// After the same kind of confirmation, it starts dead_link_check_start_thread; unlike the
        /// other start paths, this one does not check end_flag.
        /// </summary>
        private void Button_Click_link_del(object sender, RoutedEventArgs e)
        {
            if (System.Windows.Forms.MessageBox.Show("リンクチェックしますか？", "確認", System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
            {
                System.Threading.Thread main_thread = new System.Threading.Thread(dead_link_check_start_thread);
                main_thread.Start();
            }
        }

        private void TextBox_TextChanged_1(object sender, TextChangedEventArgs e)
        {

        }
    }
}
