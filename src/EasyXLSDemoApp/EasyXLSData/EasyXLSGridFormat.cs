using System;
using System.Text;

namespace EasyXLSDemoApp.EasyXLSData
{
    /// <summary>
    /// Translates Excel date and time number formats into .NET format strings.
    /// </summary>
    public class EasyXLSGridFormat
    {
        /// <summary>
        /// This method writes a date with an Excel number format.
        /// </summary>
        /// <param name="date">the date to write.</param>
        /// <param name="excelFormat">the cell's Excel number format.</param>
        /// <returns>the date as the format shows it; the plain date where the format is not a date or time.</returns>
        public static string ReturnUnreadableDateTimeValues(DateTime date, string excelFormat)
        {
            string format = FormatTheDateAndTime(excelFormat);
            if (format == "")
                return date.ToString();
            // A one-character string such as "d" would be read as a standard .NET format (short
            // date), so "%" forces the custom specifier instead.
            return date.ToString(format.Length == 1 ? "%" + format : format);
        }

        /// <summary>
        /// This method returns the .NET date/time format string for an Excel date/time format (e.g. dd/mm/yyyy gives dd/MM/yyyy).
        /// </summary>
        /// <param name="excelFormat">the Excel number format.</param>
        /// <returns>the .NET format string, "" when the format is not a date or time.</returns>
        public static string FormatTheDateAndTime(string excelFormat)
        {
            if (excelFormat == null)
                return "";

            // only the first section of the format (the one for positive values) counts
            // elapsed time ([h], [mm], [ss]) is written as plain hours, minutes and seconds
            string section = System.Text.RegularExpressions.Regex.Replace(excelFormat.Split(';')[0], @"\[([hHmMsS]+)\]", "$1");
            // Checked once for the whole section, so hours that come before the AM/PM marker are
            // still written as 12-hour "h".
            bool twelveHours = section.ToUpper().Contains("AM/PM") || section.ToUpper().Contains("A/P");
            StringBuilder result = new StringBuilder();
            bool isDateOrTime = false;
            bool lastWasHour = false;

            for (int i = 0; i < section.Length; i++)
            {
                char c = section[i];
                char lower = char.ToLower(c);
                // Counts the letter's repeats case-insensitively, so "yyyy" and "YYyy" both give a
                // run of 4.
                int run = 1;
                while (i + run < section.Length && char.ToLower(section[i + run]) == lower)
                    run++;

                // Elapsed-time brackets were already unwrapped above, so any bracket left is
                // skipped whole. With no closing bracket, the rest of the section is dropped.
                if (c == '[')
                {
                    // [Red], [$-409] and the like are no part of the date
                    int end = section.IndexOf(']', i);
                    i = (end < 0 ? section.Length : end);
                    continue;
                }
                // Excel's double-quoted text becomes a .NET single-quoted literal. An unclosed
                // quote runs to the end of the section.
                if (c == '"')
                {
                    int end = section.IndexOf('"', i + 1);
                    if (end < 0) end = section.Length;
                    result.Append("'" + section.Substring(i + 1, end - i - 1) + "'");
                    i = end;
                    continue;
                }
                // A trailing backslash has nothing to escape and is copied as plain text.
                if (c == '\\' && i + 1 < section.Length)
                {
                    result.Append("\\" + section[i + 1]);
                    i++;
                    continue;
                }
                // This must come before the switch, or the "M" of AM/PM would be written as a
                // month or minute. The loop's own increment skips the fifth character.
                if (section.Substring(i).ToUpper().StartsWith("AM/PM"))
                {
                    result.Append("tt");
                    i += 4;
                    continue;
                }
                // "t" writes only the designator's first letter.
                if (section.Substring(i).ToUpper().StartsWith("A/P"))
                {
                    result.Append("t");
                    i += 2;
                    continue;
                }

                switch (lower)
                {
                    case 'y':
                        // One or two y's give "yy", and three or more give "yyyy".
                        result.Append(run > 2 ? "yyyy" : "yy");
                        isDateOrTime = true;
                        break;
                    case 'd':
                        // A run of five or more d's is capped at "dddd", the full day name.
                        result.Append(new string('d', Math.Min(run, 4)));
                        isDateOrTime = true;
                        break;
                    case 'h':
                        result.Append(new string(twelveHours ? 'h' : 'H', Math.Min(run, 2)));
                        isDateOrTime = true;
                        break;
                    case 's':
                        result.Append(new string('s', Math.Min(run, 2)));
                        isDateOrTime = true;
                        break;
                    case 'm':
                        // "m" after an hour or before seconds is minutes, else it is the month
                        string rest = section.Substring(i + run).TrimStart(' ', ':');
                        // "mmm" and longer are always the month. "h:mm" and "mm:ss" give minutes,
                        // while "mm/dd" gives "MM".
                        bool minutes = run <= 2 && (lastWasHour || rest.ToLower().StartsWith("s"));
                        result.Append(new string(minutes ? 'm' : 'M', Math.Min(run, 4)));
                        isDateOrTime = true;
                        break;
                    default:
                        result.Append(section, i, run);
                        break;
                }
                // Colons and spaces leave the flag alone, so the "mm" in "h : mm" still reads as
                // minutes.
                if (lower != ':' && lower != ' ')
                    lastWasHour = (lower == 'h');
                // The loop's increment then moves past the last letter of the run.
                i += run - 1;
            }

            // A format with no date or time letter, such as "0.00", gives "".
            return isDateOrTime ? result.ToString() : "";
        }
    }
}
