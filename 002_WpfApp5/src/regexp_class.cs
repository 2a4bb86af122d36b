/*
 * Regex helpers that pull text out of OCR output and file paths. Each compiles a case-insensitive
 * pattern, walks every match with NextMatch and returns either a list or one captured string. The
 * Array variants collect matches, while the reg_chu_kan family keeps only the capture from the
 * last match. Names containing multi add RegexOptions.Multiline, so ^ and $ match at each line
 * instead of only at the ends of the text. An invalid pattern throws inside the try and is
 * reported to the window, and the caller gets an empty list or an empty string.
 */
using HtmlAgilityPack;
using PdfiumViewer;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;


namespace WpfApp5
{
    public class regexp_class
    {

        /// <summary>
        /// Returns whole matches (group 0) without repeats, in the order they were first seen.
        /// txt_read uses it to split OCR text into one block per debtor entry.
        /// </summary>
        public static List<string> reg_chu_multi_Array(string text ,string reg_st , MainWindow _Form1)
        {
            List<string> av;
            av = new List<string>();

            try
            {
                Regex regex = new Regex(reg_st, RegexOptions.IgnoreCase| RegexOptions.Multiline);
                Match match = regex.Match(text);

                while (match.Success)
                {
                    if (!av.Contains(match.Groups[0].Value))
                    {
                        av.Add(match.Groups[0].Value);
                    }
                    match = match.NextMatch();
                }
            }
            catch (Exception e)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e.Message, 2);
            }

            return av;
        }

        /// <summary>
        /// Like reg_chu_multi_Array, but keeps capture group 1 and does not use Multiline. A
        /// pattern with no first group yields a single empty string, because a missing group's
        /// Value is empty.
        /// </summary>
        public static List<string> reg_chu_dup_Array(string text, string reg_st , MainWindow _Form1)
        {

            List<string> av;
            av = new List<string>();

            try
            {
                Regex regex = new Regex(reg_st, RegexOptions.IgnoreCase);
                Match match = regex.Match(text);

                while (match.Success)
                {
                    if (!av.Contains(match.Groups[1].Value))
                    {
                        av.Add(match.Groups[1].Value);
                    }
                    match = match.NextMatch();
                }
            }
            catch (Exception e)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e.Message, 2);
            }

            return av;
        }

        /// <summary>
        /// An instance method, unlike the others. It keeps group 1 of every match including
        /// duplicates, so the list length equals the number of matches.
        /// </summary>
        public List<string> reg_chu_kan_Array(string text, string reg_st, MainWindow _Form1)
        {

            List<string> av;
            av = new List<string>();

            try
            {

                Regex regex = new Regex(reg_st, RegexOptions.IgnoreCase);
                Match match = regex.Match(text);

                while (match.Success)
                {
                    av.Add(match.Groups[1].Value);

                    match = match.NextMatch();
                }
            }
            catch (Exception e)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e.Message, 2);
            }

            return av;
        }

        /// <summary>
        /// Returns group 1 of the last match, not the first, because each pass overwrites kan. No
        /// match gives an empty string.
        /// </summary>
        public static string reg_chu_kan_multi(string text, string reg, MainWindow _Form1)
        {

            string kan = "";

            try
            {

                Regex regex = new Regex(reg, RegexOptions.IgnoreCase | RegexOptions.Multiline);
                Match match = regex.Match(text);

                while (match.Success)
                {

                    kan = match.Groups[1].Value;

                    match = match.NextMatch();
                }
            }
            catch (Exception e)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e.Message, 2);
            }

            return kan;
        }

        /// <summary>
        /// Same as reg_chu_kan_multi, but returns group 2, such as the name after the debtor label
        /// in the pattern that txt_read passes.
        /// </summary>
        public static string reg_chu_kan_multi2(string text, string reg, MainWindow _Form1)
        {

            string kan = "";

            try
            {

                Regex regex = new Regex(reg, RegexOptions.IgnoreCase | RegexOptions.Multiline);
                Match match = regex.Match(text);

                while (match.Success)
                {

                    kan = match.Groups[2].Value;

                    match = match.NextMatch();
                }
            }
            catch (Exception e)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e.Message, 2);
            }

            return kan;
        }

        /// <summary>
        /// Returns group 1 of the last match without Multiline. For a path containing 令和3年5月1日 and
        /// the date pattern used in sqlite.sql_hasan_write, it returns 令和3年5月1日.
        /// </summary>
        public static string reg_chu_kan(string text, string reg_st, MainWindow _Form1)
        {

            string kan = "";

            try
            {

                Regex regex = new Regex(reg_st, RegexOptions.IgnoreCase);
                Match match = regex.Match(text);

                while (match.Success)
                {

                    kan = match.Groups[1].Value;

                    match = match.NextMatch();
                }
            }
            catch (Exception e)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e.Message, 2);
            }

            return kan;
        }


        /// <summary>
        /// Returns group 2 of the last match. With (再生債務者|債務者)(.+?)(\n|\s) on 債務者X\n it returns X,
        /// because the lazy .+? stops at the first newline or whitespace.
        /// </summary>
        public static string reg_chu_kan2(string text, string reg_st, MainWindow _Form1)
        {

            string kan = "";

            try
            {

                Regex regex = new Regex(reg_st, RegexOptions.IgnoreCase);
                Match match = regex.Match(text);

                while (match.Success)
                {

                    kan = match.Groups[2].Value;

                    match = match.NextMatch();
                }
            }
            catch (Exception e)
            {
                _Form1.Dispatcher.Invoke(new del_mes(_Form1.textbox_add), e.Message, 2);
            }

            return kan;
        }

    }
}
