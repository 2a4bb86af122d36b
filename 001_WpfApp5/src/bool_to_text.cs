/*
 * Converts between booleans and "1"/"0" flag strings.
 */
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;

namespace WpfApp5
{
    public class bool_to_text
    {
        /// <summary>
        /// Only the exact string "1" gives true; "0", "true", " 1", null and anything else give
        /// false.
        /// </summary>
        public static bool to_bool(string text)
        {
            bool th_bool = false;
            if (text == "1") th_bool = true;
            if (text == "0") th_bool = false;
            return th_bool;
        }

        public static string to_st(bool flag)
        {
            string th_text = "";
            if (flag) th_text = "1";
            if (!flag) th_text = "0";
            return th_text;
        }
    }
}
