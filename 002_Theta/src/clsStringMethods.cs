/*
 * Static helpers that normalize strings by removing spaces, whitespace or trailing zeros. The STL
 * text reader uses RemoveExtraSpaces and RemoveLeadingSpaces to reduce each line to tokens
 * separated by single spaces. Each helper returns a new string.
 */
using System;
using System.Linq;

namespace Theta
{
    public class clsStringMethods
    {
        public clsStringMethods()
        {

        }

        /// <summary>
        /// Strips leading spaces, then halves runs of spaces until no pair remains: "  a    b"
        /// becomes "a    b", then "a  b", then "a b". One trailing space can remain, and only the
        /// space character counts.
        /// </summary>
        public static string RemoveExtraSpaces(string s)
        {
            bool removeLeadingSpace = true;
            while (removeLeadingSpace)
            {
                if (s.StartsWith(" "))
                {
                    s = s.Substring(1);
                }
                else
                {
                    removeLeadingSpace = false;
                }
            }
            if (!s.Contains("  ")) { return s; }
            return RemoveExtraSpaces(s.Replace("  ", " "));
        }

        public static string RemoveLeadingSpaces(string s)
        {
            bool removeLeadingSpace = true;
            while (removeLeadingSpace)
            {
                if (s.StartsWith(" "))
                {
                    s = s.Substring(1);
                }
                else
                {
                    removeLeadingSpace = false;
                }
            }
            return s;
        }

        /// <summary>
        /// Returns an empty string for an empty string, and also for an all-space string once it
        /// is cut down to nothing.
        /// </summary>
        public static string RemoveTrailingSpaces(string s)
        {
            // Looks at the last character and removes one space per pass, so "ab  " becomes "ab".
            string endChar = s.Length > 0 ? s.Substring(s.Length - 1, 1) : "";
            bool removeLastChar = endChar == " " ? true : false;
            while (removeLastChar)
            {
                s = s.Substring(0, s.Length - 1);
                endChar = s.Length > 0 ? s.Substring(s.Length - 1, 1) : "";
                removeLastChar = endChar == " " ? true : false;
            }
            return s;
        }

        /// <summary>
        /// Removes carriage returns, line feeds, tabs and spaces, and nothing else.
        /// </summary>
        public static string RemoveAllWhiteSpaces(string s)
        {
            s = s.Replace("\r", "");
            s = s.Replace("\n", "");
            s = s.Replace("\t", "");
            s = s.Replace(" ", "");
            return s;
        }



        /// <summary>
        /// Acts only on strings containing a dot: "12.500" becomes "12.5", while "12.000" and "12."
        /// become "12". The loop stops at the dot and cuts it, so "1200" is returned unchanged.
        /// </summary>
        public static string RemoveTrailingZerosAndDecimal(string s)
        {
            if (s.IndexOf(".") == -1) { return s; }
            string endChar = s.Substring(s.Length - 1, 1);
            if (endChar == ".")
            {
                s = s.Substring(0, s.Length - 1);
                return s;
            }
            while ((endChar == "0") || (endChar == "."))
            {
                s = s.Substring(0, s.Length - 1);
                endChar = s.Substring(s.Length - 1, 1);
                if (endChar == ".")
                {
                    s = s.Substring(0, s.Length - 1);
                    return s;
                }
            }
            return s;
        }

    }
}
