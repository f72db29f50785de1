using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using EasyXLS;

namespace EasyXLSDemoApp.EasyXLSData
{
    /// <summary>
    /// Rebuilds a conditional format's formula for each cell of its range: relative references shift with the cell.
    /// </summary>
    public class EasyXLSGridFormula
    {
        // a cell reference: not part of a name, a number or a sheet name, and not a function's name
        private static readonly Regex CellReference = new Regex(@"(?<![A-Za-z0-9_.$])(\$?)([A-Za-z]{1,3})(\$?)([0-9]+)(?![A-Za-z0-9_(])");

        /// <summary>
        /// This method splits a formula into its pieces, in order: plain text as a string, and each cell reference as a
        /// string[rows, cols] holding that reference as it reads for every cell of the range.
        /// </summary>
        /// <param name="firstRow">the range's first row.</param>
        /// <param name="firstCol">the range's first column.</param>
        /// <param name="lastRow">the range's last row.</param>
        /// <param name="lastCol">the range's last column.</param>
        /// <param name="formula">the formula, as written for the range's first cell.</param>
        /// <param name="document">the Excel document.</param>
        /// <param name="worksheet">the worksheet of the range.</param>
        /// <param name="table">the worksheet's table.</param>
        /// <returns>the list of the formula's pieces.</returns>
        public EasyXLS.Util.List getDynamicReferenceFormula(int firstRow, int firstCol, int lastRow, int lastCol, string formula,
            ExcelDocument document, ExcelWorksheet worksheet, ExcelTable table)
        {
            EasyXLS.Util.List pieces = new EasyXLS.Util.List();
            // Both sizes assume the last row and column are not below the first ones.
            int rows = lastRow - firstRow + 1;
            int cols = lastCol - firstCol + 1;
            int position = 0;

            // no reference is read inside a string literal
            foreach (Match match in CellReference.Matches(formula))
            {
                // An odd number of quotes before the match means it lies inside a string literal.
                // An escaped "" adds two quotes and leaves the count's parity unchanged.
                if (CountQuotes(formula, match.Index) % 2 == 1)
                    continue;

                // The text before the reference may be "". The list always alternates text and
                // array, and begins and ends with text.
                pieces.addElement(formula.Substring(position, match.Index - position));

                // The code reads cell[0] as the zero-based column and cell[1] as the zero-based
                // row.
                int[] cell = EasyXLS.Util.FormulaParser.get2DCellElements(match.Value);
                bool absoluteCol = match.Groups[1].Value == "$";
                bool absoluteRow = match.Groups[3].Value == "$";
                string[,] references = new string[rows, cols];
                for (int r = 0; r < rows; r++)
                {
                    for (int c = 0; c < cols; c++)
                    {
                        // Only the parts without "$" shift with the cell's offset. For range
                        // B2:C3, "A1" becomes "B2" and "$A1" becomes "$A2" at the cell C3.
                        int col = absoluteCol ? cell[0] : cell[0] + c;
                        int row = absoluteRow ? cell[1] : cell[1] + r;
                        references[r, c] = (absoluteCol ? "$" : "") + ColumnName(col) + (absoluteRow ? "$" : "") + (row + 1);
                    }
                }
                pieces.addElement(references);
                position = match.Index + match.Length;
            }
            // Holds the text after the last reference, or "" where the formula ends with one.
            pieces.addElement(formula.Substring(position));

            return pieces;
        }

        /// <summary>
        /// This method returns the key, {firstRow, firstCol, lastRow, lastCol, condition}, whose range holds the cell, for the condition.
        /// </summary>
        /// <param name="row">the cell's row.</param>
        /// <param name="col">the cell's column.</param>
        /// <param name="condition">the condition's index in its conditional formatting.</param>
        /// <param name="dictionary">the formulas' pieces by their ranges and conditions.</param>
        /// <returns>the key whose range holds the cell, null where none does.</returns>
        public int[] getTheRequiredList(int row, int col, int condition, Dictionary<int[], EasyXLS.Util.List> dictionary)
        {
            // int[] keys compare by reference, so a lookup with a new array would miss. The keys
            // are scanned instead, with inclusive bounds.
            foreach (int[] key in dictionary.Keys)
            {
                if (key[0] <= row && row <= key[2] && key[1] <= col && col <= key[3] && key[4] == condition)
                    return key;
            }
            return null;
        }

        private static int CountQuotes(string text, int end)
        {
            int count = 0;
            for (int i = 0; i < end; i++)
            {
                if (text[i] == '"') count++;
            }
            return count;
        }

        /// <summary>
        /// Turns a zero-based column into letters: 0 gives "A", 25 gives "Z", 26 gives "AA" and 701
        /// gives "ZZ". A negative column gives "".
        /// </summary>
        private static string ColumnName(int col)
        {
            string name = "";
            for (col++; col > 0; col = (col - 1) / 26)
                name = (char)('A' + (col - 1) % 26) + name;
            return name;
        }
    }
}
