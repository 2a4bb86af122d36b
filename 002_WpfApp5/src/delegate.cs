/*
 * Declares a delegate with the same string-and-int shape as MainWindow.textbox_add.
 */
namespace WpfApp5
{
    delegate void del_mes(string mes_del,int select);
}
