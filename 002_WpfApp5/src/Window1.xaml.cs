/*
 * Settings window that loads five appSettings entries from the executable's config file into two
 * text boxes and three check boxes when it is built, and writes them back when it closes. The save
 * folder and the tesseract path can be filled through a dialog or by dropping a folder or file
 * onto the window. The check box states are converted to and from text through bool_to_text.
 */
using Microsoft.VisualBasic;
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace WpfApp5
{
    /// <summary>
    /// Window1.xaml の相互作用ロジック
    /// </summary>
    public partial class Window1 : Window
    {
        /// <summary>
        /// Set only by the constructor overload that takes a MainWindow; the parameterless
        /// constructor leaves it null.
        /// </summary>
        MainWindow _Form1;

        public Window1()
        {
            InitializeComponent();
            // Saving is tied to Closed, so settings are written after the window has closed, from
            // the values its controls still hold.
            this.Closed += new EventHandler(formClosing);
            // Called after InitializeComponent because it writes into controls that the XAML
            // creates.
            read_config_file();
        }
        /// <summary>
        /// Builds the window as the parameterless constructor does and keeps the main window.
        /// </summary>
        public Window1(MainWindow Window) : this()
        {
            _Form1 = Window;
        }

        /// <summary>
        /// Shows the copy cursor only for file drops and marks the event handled, so other drags
        /// are refused over the grid.
        /// </summary>
        private void Grid_PreviewDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop, true) == true)
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        private void Grid_Drop(object sender, DragEventArgs e)
        {
            //アプリケーションで開けるファイルかどうかチェックして
            //取り込む処理
            string[] sFileName = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (sFileName == null)
            {
                return;
            }
            //1つ目のファイルを開く
            string strFile = sFileName[0];
            if (System.IO.Directory.Exists(strFile) == true)
            {
                textbox_down_folder.Text = strFile + @"\";
            }
        }
        private void Grid_Drop2(object sender, DragEventArgs e)
        {
            //アプリケーションで開けるファイルかどうかチェックして
            //取り込む処理
            string[] sFileName = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (sFileName == null)
            {
                return;
            }
            //1つ目のファイルを開く
            string strFile = sFileName[0];
            // Only an existing file is accepted; a dropped folder leaves the tesseract path
            // unchanged.
            if (System.IO.File.Exists(strFile) == true)
            {
                textbox_tesseract_path.Text = strFile;
            }
        }



        private void formClosing(object sender, EventArgs e)
        {
            save_config_file();
        }
        private void Button_Click_folder_setting2(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Title = "tesseractを選択してください。";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (System.IO.File.Exists(dialog.FileName) == true)
                {
                    textbox_tesseract_path.Text = dialog.FileName;
                }
            }
        }
        private void Button_Click_folder_setting(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = "保存フォルダを選択してください。";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (Directory.Exists(dialog.SelectedPath) == true)
                {
                    textbox_down_folder.Text = dialog.SelectedPath + @"\";
                }
            }
        }
        private void save_config_file()
        {
            // The relative path resolves against the current working directory, which need not be
            // the executable's folder. Without the file nothing is saved, and a message box
            // reports it.
            if (System.IO.File.Exists("./官報登録ソフト.exe.Config") == true)
            {
                try
                {
                    Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    AppSettingsSection settings = config.AppSettings;
                    // Indexing a missing key yields null and the .Value access throws, and
                    // IsChecked.Value throws when a check box is indeterminate. Either case lands
                    // in the catch, and nothing is saved because config.Save has not run yet.
                    settings.Settings["自働クリア"].Value = bool_to_text.to_st(check_clear.IsChecked.Value);
                    settings.Settings["本紙のみを取得"].Value = bool_to_text.to_st(check_honshi.IsChecked.Value);
                    settings.Settings["tesseractをフルパスで取得する"].Value = bool_to_text.to_st(check_tesseract.IsChecked.Value);
                    settings.Settings["保存フォルダ"].Value = textbox_down_folder.Text;
                    settings.Settings["tesseractのフルパス"].Value = textbox_tesseract_path.Text;
                    config.Save(ConfigurationSaveMode.Modified);
                    // Refreshing appSettings makes the next ConfigurationManager.AppSettings read,
                    // such as the one in read_config_file when the window opens again, see the
                    // saved values instead of cached ones.
                    ConfigurationManager.RefreshSection("appSettings");
                }
                catch (System.Exception e)
                {
                    MessageBox.Show("config書き込みでエラー：" + e.Message);
                }
            }
            else
            {
                MessageBox.Show("exe.Configが無いです。");
            }

            
        }

        private void read_config_file()
        {
            if (System.IO.File.Exists("./官報登録ソフト.exe.Config") == true)
            {
                try
                {
                    NameValueCollection settings;
                    settings = System.Configuration.ConfigurationManager.AppSettings;
                    string[] setting_value={};
                    // GetValues returns null for a missing key, so indexing [0] throws. The catch
                    // then shows the error, and controls filled before that key keep their loaded
                    // values.
                    setting_value = settings.GetValues("保存フォルダ");
                    textbox_down_folder.Text = setting_value[0];
                    setting_value = settings.GetValues("tesseractのフルパス");
                    textbox_tesseract_path.Text = setting_value[0];
                    setting_value = settings.GetValues("自働クリア");
                    check_clear.IsChecked = bool_to_text.to_bool(setting_value[0]);
                    setting_value = settings.GetValues("本紙のみを取得");
                    check_honshi.IsChecked = bool_to_text.to_bool(setting_value[0]);
                    setting_value = settings.GetValues("tesseractをフルパスで取得する");
                    check_tesseract.IsChecked = bool_to_text.to_bool(setting_value[0]);
                }
                catch (System.Exception e)
                {
                    MessageBox.Show("config書き込みでエラー：" + e.Message);
                }
            }
            else
            {
                MessageBox.Show("exe.Configが無いです。");
            }
        }
    }
}
