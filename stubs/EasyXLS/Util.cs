// Stand-in for the EasyXLS library (not served by any registry): cell reference parsing and the
// list type the site reads. Only the members the site calls.
using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace EasyXLS.Util
{
    /// <summary>A list of objects, in the order they were added.</summary>
    public class List : IEnumerable
    {
        private readonly ArrayList _items = new ArrayList();

        public void addElement(object item)
        {
            _items.Add(item);
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }

    public class FormulaParser
    {
        private static readonly Regex CellReference = new Regex(@"^\$?([A-Za-z]{1,3})\$?([0-9]{1,7})$");

        /// <summary>"C7" or "$C$7" gives {2, 6}: the column and the row, counted from 0.</summary>
        public static int[] get2DCellElements(string cellReference)
        {
            Match match = CellReference.Match((cellReference ?? "").Trim());
            int row = match.Success ? int.Parse(match.Groups[2].Value) - 1 : -1;
            if (!match.Success || row < 0)
                throw new FormatException("'" + cellReference + "' is not a cell reference.");
            int column = 0;
            foreach (char letter in match.Groups[1].Value.ToUpperInvariant())
                column = column * 26 + (letter - 'A' + 1);
            return new int[] { column - 1, row };
        }
    }
}

namespace EasyXLS
{
    public class Formula
    {
        /// <summary>"'My sheet'!$A$2:$C$9" gives {"My sheet", 0, 1, 2, 8}: the sheet, then the first and last column and row.</summary>
        public object[] get3DRangeElements(string range)
        {
            string sheet = SheetOf(ref range);
            string[] corners = range.Split(':');
            int[] first = Util.FormulaParser.get2DCellElements(corners[0]);
            int[] last = Util.FormulaParser.get2DCellElements(corners[corners.Length - 1]);
            return new object[] { sheet, first[0], first[1], last[0], last[1] };
        }

        /// <summary>"Sheet1!$B$1" gives {"Sheet1", 1, 0}: the sheet, the column and the row.</summary>
        public object[] get3DCellElements(string cell)
        {
            string sheet = SheetOf(ref cell);
            int[] elements = Util.FormulaParser.get2DCellElements(cell);
            return new object[] { sheet, elements[0], elements[1] };
        }

        private static string SheetOf(ref string reference)
        {
            int bang = reference.LastIndexOf('!');
            string sheet = bang < 0 ? "" : reference.Substring(0, bang).Trim('\'').Replace("''", "'");
            reference = reference.Substring(bang + 1);
            return sheet;
        }
    }
}
