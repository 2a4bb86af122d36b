/*
 * WPF application class whose Startup handler has an empty body, so it adds no startup logic.
 */
using System.Windows;

namespace WpfApp5
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
        }

    }

}
