/*
 * Defines the WPF application class and a startup handler that receives the command-line
 * arguments.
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
            foreach (string s in e.Args)
            {
            }
        }
    }
}
