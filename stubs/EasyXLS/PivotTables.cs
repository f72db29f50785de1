// Stand-in for the EasyXLS library (not served by any registry): a sheet's pivot table.
namespace EasyXLS.PivotTables
{
    public class ExcelPivotTable
    {
        internal readonly NPOI.XSSF.UserModel.XSSFPivotTable PivotTable;

        internal ExcelPivotTable(NPOI.XSSF.UserModel.XSSFPivotTable pivotTable)
        {
            PivotTable = pivotTable;
        }
    }
}
