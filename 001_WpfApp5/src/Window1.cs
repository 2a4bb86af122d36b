/*
 * Keeps a display-type choice between three radio buttons (txt, jpg, pdf) and the appSettings key
 * 表示タイプ, stored as 1, 2 or 3. The window loads the stored value when it is built and writes the
 * current choice back once it has closed. Both directions first check that 官報検索ソフト.exe.Config
 * exists in the current working directory, and show a message box instead when it does not. The
 * save refreshes the cached appSettings section, so later reads through ConfigurationManager in
 * the same process see the new value.
 */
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
        /// Main window passed to the second constructor; it stays null when the parameterless
        /// constructor is used.
        /// </summary>
        private MainWindow _Form1;

        public Window1()
        {
            InitializeComponent();
            // The handler is attached to Closed, so the choice is saved after the window is gone,
            // whatever way it was closed.
            this.Closed += new EventHandler(formClosing);
            // Must run after InitializeComponent, because it sets IsChecked on radio buttons that
            // the XAML creates.
            read_config_file();
        }

        /// <summary>
        /// Builds the window as the parameterless constructor does and keeps the main window.
        /// </summary>
        public Window1(MainWindow Window) : this()
        {
            _Form1 = Window;
        }

        private void formClosing(object sender, EventArgs e)
        {
            save_config_file();
        }

        private void save_config_file()
        {
            // The relative path is resolved against the working directory, while
            // OpenExeConfiguration below opens the configuration of the running executable; both
            // must be present for a save.
            if (File.Exists("./官報検索ソフト.exe.Config"))
            {
                try
                {
                    Configuration config = ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
                    AppSettingsSection appsection = config.AppSettings;

                    // Defaults to 1 when no button is checked; the checks run in order, so if
                    // several were checked the last one (pdf, 3) wins.
                    int th_int = 1;

                    if (this.radio_txt.IsChecked == true) th_int = 1;
                    if (this.radio_jpg.IsChecked == true) th_int = 2;
                    if (this.radio_pdf.IsChecked == true) th_int = 3;
                    // The key must already exist in the file: for a missing key the indexer gives
                    // null, and the resulting exception is shown by the catch below.
                    appsection.Settings["表示タイプ"].Value = th_int.ToString();

                    // Modified writes only the changed settings; RefreshSection drops the cached
                    // section so ConfigurationManager.AppSettings returns the saved value
                    // afterwards.
                    config.Save(ConfigurationSaveMode.Modified);

                    ConfigurationManager.RefreshSection("appSettings");
                }
                catch (System.Exception e)
                {
                    System.Windows.MessageBox.Show("config書き込みでエラー：" + e.Message);
                }
            }
            else
            {
                System.Windows.MessageBox.Show("exe.Configが無いです。");
            }
        }

        private void read_config_file()
        {
            if (File.Exists("./官報検索ソフト.exe.Config"))
            {
                try
                {
                    NameValueCollection col = System.Configuration.ConfigurationManager.AppSettings;

                    // A missing key makes GetValues return null, and a non-numeric value makes
                    // Parse throw; both land in the catch. A number other than 1 to 3 leaves the
                    // buttons as the XAML set them.
                    int th_int = int.Parse(col.GetValues("表示タイプ")[0]);

                    if (th_int == 1) this.radio_txt.IsChecked = true;
                    if (th_int == 2) this.radio_jpg.IsChecked = true;
                    if (th_int == 3) this.radio_pdf.IsChecked = true;
                }
                catch (System.Exception e)
                {
                    System.Windows.MessageBox.Show("config書き込みでエラー：" + e.Message);
                }
            }
            else
            {
                System.Windows.MessageBox.Show("exe.Configが無いです。");
            }
        }
    }
}
