/*
 * Writes parameter data into ClosedXML worksheets. Each fill method first calls PrepareSheet,
 * which writes a bold header row, and then writes one row per item starting at row 2. Numbers are
 * put in cells as the strings ToInvariantString returns, not as numeric cells.
 */
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using QuataTix.Models.BusinessLogic.Extensions;
using QuataTix.Models.POCO;

namespace QuataTix.Models.BusinessLogic.Helpers
{
    public static class ExcelHelper
    {
        /// <summary>
        /// One row per parameter, in the given order, under a bold header row.
        /// </summary>
        public static void FillParametersSheet(IXLWorksheet sheet, IEnumerable<Parameter> parameters)
        {
            // The seven headers match columns 1 to 7 filled below, so reordering one means
            // reordering the other.
            PrepareSheet(sheet, "Index", "Abbreviation", "Description", "Value", "Unit", "Min", "Max");
            // Row 1 holds the headers.
            var row = 2;
            foreach (var parameter in parameters)
            {
                sheet.Cell(row, 1).Value = parameter.IndexBS;
                sheet.Cell(row, 2).Value = parameter.Abbreviation;
                // Null-conditional: a parameter with no Description or Unit gets a null cell value
                // instead of throwing.
                sheet.Cell(row, 3).Value = parameter.Description?.InvariantName;
                sheet.Cell(row, 4).Value = parameter.Value.ToInvariantString();
                sheet.Cell(row, 5).Value = parameter.Unit?.InvariantName;
                sheet.Cell(row, 6).Value = parameter.MinValue.ToInvariantString();
                sheet.Cell(row, 7).Value = parameter.MaxValue.ToInvariantString();
                row++;
            }
        }

        /// <summary>
        /// One row per abbreviation with its value, in the dictionary's order.
        /// </summary>
        public static void FillParametersSheet(IXLWorksheet sheet, Dictionary<string, decimal> values)
        {
            PrepareSheet(sheet, "Abbreviation", "Value");
            var row = 2;
            foreach (var value in values)
            {
                sheet.Cell(row, 1).Value = value.Key;
                sheet.Cell(row, 2).Value = value.Value.ToInvariantString();
                row++;
            }
        }

        private static void PrepareSheet(IXLWorksheet sheet, params string[] headers)
        {
            sheet.Row(1).Style.Font.Bold = true;
            // Sets the sheet-wide default width, so every column is 11 wide, including unused
            // ones.
            sheet.ColumnWidth = 11;
            sheet.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
            for (var i = 0; i < headers.Length; i++)
                sheet.Cell(1, i + 1).Value = headers[i];
        }
    }
}
