/*
 * Converts between the strings "1" and "0" and bool values, in both directions.
 */
namespace WpfApp5
{
    public class bool_to_text
    {

        /// <summary>
        /// Any text other than "1", including null or empty, gives false.
        /// </summary>
        public static bool to_bool(string text)
        {
            bool bl = false;

            if (text == "1")
            {
                bl = true;
            }

            if (text == "0")
            {
                bl = false;
            }

            return bl;
        }

        public static string to_st(bool flag)
        {
            string th_text = "";

            if (flag == true)
            {
                th_text = "1";
            }

            if (flag == false)
            {
                th_text = "0";
            }

            return th_text;
        }

    }
}
