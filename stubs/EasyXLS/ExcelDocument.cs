// Stand-in for the EasyXLS library (not served by any registry): the workbook, its sheets and
// their loading, handed on to NPOI. Only the members the site calls.
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using EasyXLS.Themes;

namespace EasyXLS
{
    public class ExcelDocument
    {
        internal IWorkbook Workbook;
        internal IFormulaEvaluator Evaluator;
        private readonly List<ExcelSheet> _sheets = new List<ExcelSheet>();
        private ExcelTheme _theme = new ExcelTheme();

        /// <summary>True when the file is an Excel 97-2003 (OLE2 compound) workbook.</summary>
        public bool easy_IsExcel(string path)
        {
            byte[] head = new byte[8];
            using (FileStream stream = File.OpenRead(path))
            {
                if (stream.Read(head, 0, 8) < 8) return false;
            }
            return BitConverter.ToUInt64(head, 0) == 0xE11AB1A1E011CFD0UL;
        }

        public void easy_LoadXLSFile(string path)
        {
            using (FileStream stream = File.OpenRead(path))
                Load(new HSSFWorkbook(stream));
        }

        public void easy_LoadXLSXFile(string path)
        {
            using (FileStream stream = File.OpenRead(path))
                Load(new XSSFWorkbook(stream));
        }

        private void Load(IWorkbook workbook)
        {
            Workbook = workbook;
            Evaluator = workbook.GetCreationHelper().CreateFormulaEvaluator();
            _theme = ExcelTheme.Of(workbook);
            _sheets.Clear();
            for (int i = 0; i < workbook.NumberOfSheets; i++)
            {
                ISheet sheet = workbook.GetSheetAt(i);
                if (sheet is XSSFChartSheet)
                    _sheets.Add(new ExcelChartSheet(this, sheet));
                else
                    _sheets.Add(new ExcelWorksheet(this, sheet));
            }
        }

        /// <summary>
        /// Runs an evaluation. NPOI files a formula's cache entry under its hash code without making it positive, and
        /// Mono's hash codes are negative half the time: an evaluation that fails so is tried again with a new evaluator,
        /// whose entries have new hash codes.
        /// </summary>
        internal T Evaluate<T>(Func<IFormulaEvaluator, T> evaluation)
        {
            for (int attempt = 1; ; attempt++)
            {
                try { return evaluation(Evaluator); }
                catch (IndexOutOfRangeException) when (attempt < 40)
                {
                    Evaluator = Workbook.GetCreationHelper().CreateFormulaEvaluator();
                }
            }
        }

        public int SheetCount()
        {
            return _sheets.Count;
        }

        public ExcelSheet easy_getSheetAt(int index)
        {
            if (index < 0 || index >= _sheets.Count)
                throw new ArgumentOutOfRangeException("index", "There is no sheet number " + (index + 1) + " in this workbook.");
            return _sheets[index];
        }

        public ExcelSheet easy_getSheet(string name)
        {
            return _sheets.Find(s => s.getSheetName() == name);
        }

        public ExcelTheme getTheme()
        {
            return _theme;
        }
    }

    public class ExcelSheet
    {
        internal ExcelDocument Document;
        internal ISheet Sheet;
        private List<Drawings.ExcelImage> _images;

        internal ExcelSheet(ExcelDocument document, ISheet sheet)
        {
            Document = document;
            Sheet = sheet;
        }

        public string getSheetName()
        {
            return Sheet.SheetName;
        }

        public int ImageCount()
        {
            return Images.Count;
        }

        public Drawings.ExcelImage easy_getImageAt(int index)
        {
            return Images[index];
        }

        private List<Drawings.ExcelImage> Images
        {
            get
            {
                // an .xls sheet's charts are found in its records, which reading its drawing gathers up: charts first
                if (this is ExcelWorksheet) ((ExcelWorksheet)this).ChartCount();
                return _images ?? (_images = Drawings.ExcelImage.Read(this));
            }
        }
    }

    public class ExcelWorksheet : ExcelSheet
    {
        private ExcelTable _table;
        private List<ExcelConditionalFormatting> _conditionalFormats;
        private List<Charts.ExcelChart> _charts;

        public ExcelWorksheet() : base(null, null)
        {
        }

        internal ExcelWorksheet(ExcelDocument document, ISheet sheet) : base(document, sheet)
        {
        }

        public ExcelTable easy_getExcelTable()
        {
            return _table ?? (_table = new ExcelTable(this));
        }

        /// <summary>Computes every formula cell of the sheet; a formula that cannot be computed keeps the result saved in the file.</summary>
        public void easy_computeFormulas(ExcelDocument document, bool recalculate)
        {
            document.Evaluator.ClearAllCachedResultValues();
            foreach (IRow row in Sheet)
                foreach (ICell cell in row)
                    if (cell.CellType == CellType.Formula)
                    {
                        try { document.Evaluate(evaluator => evaluator.EvaluateFormulaCell(cell)); }
                        catch (Exception) { }
                    }
        }

        public int PivotTableCount()
        {
            XSSFSheet sheet = Sheet as XSSFSheet;
            return sheet == null ? 0 : sheet.GetPivotTables().Count;
        }

        public PivotTables.ExcelPivotTable easy_getPivotTableAt(int index)
        {
            return new PivotTables.ExcelPivotTable(((XSSFSheet)Sheet).GetPivotTables()[index]);
        }

        public int ConditionalFormattingCount()
        {
            return ConditionalFormats.Count;
        }

        public ExcelConditionalFormatting easy_getConditionalFormattingAt(int index)
        {
            return ConditionalFormats[index];
        }

        private List<ExcelConditionalFormatting> ConditionalFormats
        {
            get { return _conditionalFormats ?? (_conditionalFormats = ExcelConditionalFormatting.Read(this)); }
        }

        public int ChartCount()
        {
            return Charts.Count;
        }

        public Charts.ExcelChart easy_getChartAt(int index)
        {
            return Charts[index];
        }

        private List<Charts.ExcelChart> Charts
        {
            get { return _charts ?? (_charts = EasyXLS.Charts.ExcelChart.Read(this)); }
        }
    }

    public class ExcelChartSheet : ExcelSheet
    {
        internal ExcelChartSheet(ExcelDocument document, ISheet sheet) : base(document, sheet)
        {
        }

        public Charts.ExcelChart easy_getExcelChart()
        {
            return EasyXLS.Charts.ExcelChart.Read(this)[0];
        }
    }
}
