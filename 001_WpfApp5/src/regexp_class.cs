/*
 * Regex extraction helpers that build a case-insensitive pattern on each call. Each helper
 * collects either whole matches or group 1, keeping either the distinct values or every value, or
 * returns only the value from the last match. A bad pattern or null text throws inside the try,
 * and the error is posted to the window's text box. The helper then returns the empty list, or "".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace WpfApp5
{
    public class regexp_class
    {
        private delegate void del_mes(string mes_del, int select);

        /// <summary>
        /// Collects whole matches without duplicates, in first-seen order. Multiline makes ^ and $
        /// match at line starts and ends.
        /// </summary>
        public static List<string> reg_chu_multi_Array(string text, string reg_st, MainWindow _Form1)
        {
            List<string> lst_cap = new List<string>();

            try
            {
                Regex rgx = new Regex(reg_st, RegexOptions.IgnoreCase | RegexOptions.Multiline);

                for (Match m = rgx.Match(text); m.Success; m = m.NextMatch())
                {
                    if (!lst_cap.Contains(m.Groups[0].Value)) lst_cap.Add(m.Groups[0].Value);
                }
            }
            catch (Exception e)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e.Message, 2);
            }
            return lst_cap;
        }

        /// <summary>
        /// Collects group 1 without duplicates. If the pattern has no group 1, each match
        /// contributes "", so the list holds a single "".
        /// </summary>
        public static List<string> reg_chu_dup_Array(string text, string reg_st, MainWindow _Form1)
        {
            List<string> lst_cap = new List<string>();

            try
            {
                Regex rgx = new Regex(reg_st, RegexOptions.IgnoreCase);

                for (Match m = rgx.Match(text); m.Success; m = m.NextMatch())
                {
                    if (!lst_cap.Contains(m.Groups[1].Value)) lst_cap.Add(m.Groups[1].Value);
                }
            }
            catch (Exception e)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e.Message, 2);
            }
            return lst_cap;
        }

        /// <summary>
        /// Instance method that keeps every group-1 value, duplicates included, in match order.
        /// </summary>
        public List<string> reg_chu_kan_Array(string text, string reg_st, MainWindow _Form1)
        {
            List<string> lst_cap = new List<string>();

            try
            {
                Regex rgx = new Regex(reg_st, RegexOptions.IgnoreCase);

                for (Match m = rgx.Match(text); m.Success; m = m.NextMatch())
                {
                    lst_cap.Add(m.Groups[1].Value);
                }
            }
            catch (Exception e)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e.Message, 2);
            }
            return lst_cap;
        }

        /// <summary>
        /// Returns group 1 of the last match, or "" when nothing matches; Multiline changes only
        /// what ^ and $ match.
        /// </summary>
        public static string reg_chu_kan_multi(string text, string reg, MainWindow _Form1)
        {
            string th_st = "";
            try
            {
                Regex rgx = new Regex(reg, RegexOptions.IgnoreCase | RegexOptions.Multiline);

                for (Match m = rgx.Match(text); m.Success; m = m.NextMatch())
                {
                    th_st = m.Groups[1].Value;
                }
            }
            catch (Exception e)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e.Message, 2);
            }
            return th_st;
        }

        /// <summary>
        /// Example: for "平成30年1月1日 令和2年3月4日" with the era-date pattern used by the search, every
        /// match is visited and "令和2年3月4日" is returned.
        /// </summary>
        public static string reg_chu_kan(string text, string reg_st, MainWindow _Form1)
        {
            string th_st = "";
            try
            {
                Regex rgx = new Regex(reg_st, RegexOptions.IgnoreCase);

                for (Match m = rgx.Match(text); m.Success; m = m.NextMatch())
                {
                    th_st = m.Groups[1].Value;
                }
            }
            catch (Exception e)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e.Message, 2);
            }
            return th_st;
        }
    }
}
