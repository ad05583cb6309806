using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ClosedXML.Excel;

namespace SyreLio.Core.Base.Utils
{
    /// <summary>
    /// Reading and writing worksheet cells by label: values go in with the invariant culture and
    /// come out converted to the type asked for.
    /// </summary>
    public static class ClosedXMLUtils
    {
        /// <summary>
        /// Column letters by zero-based column number: ColumnFormat[0] is "A".
        /// </summary>
        public static readonly string[] ColumnFormat = Enumerable.Range(0, 26).Select(i => ((char)('A' + i)).ToString()).ToArray();

        /// <summary>
        /// ("B", 3) gives "B3".
        /// </summary>
        public static string GetCellAddress(string column, int row)
        {
            return column + row.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Columns count from zero: (0, 1) gives "A1", (27, 2) gives "AB2".
        /// </summary>
        public static string GetCellAddress(int column, int row)
        {
            string letters = string.Empty;
            for (int number = column + 1; number > 0; number = (number - 1) / 26)
            {
                letters = (char)('A' + (number - 1) % 26) + letters;
            }

            return GetCellAddress(letters, row);
        }

        public static IXLCell GetCell(this IXLWorksheet worksheet, string address)
        {
            return worksheet.Cell(address);
        }

        /// <summary>
        /// Writes the value into the cell at the address, bold and framed if asked, and returns
        /// the cell.
        /// </summary>
        public static IXLCell SetCellValue(this IXLWorksheet worksheet, string address, object value, bool bold = false, bool border = false)
        {
            IXLCell cell = worksheet.Cell(address);
            cell.SetValue(ToCellValue(value));
            if (bold)
            {
                cell.Style.Font.SetBold(true);
            }

            if (border)
            {
                cell.Style.Border.SetOutsideBorder(XLBorderStyleValues.Thin);
            }

            return cell;
        }

        /// <summary>
        /// Writes the values into the row from column A on and returns their cells.
        /// </summary>
        public static List<IXLCell> AddRow(this IXLWorksheet worksheet, int row, params object[] values)
        {
            var cells = new List<IXLCell>();
            for (int i = 0; i < values.Length; i++)
            {
                IXLCell cell = worksheet.Cell(row, i + 1);
                cell.SetValue(ToCellValue(values[i]));
                cells.Add(cell);
            }

            return cells;
        }

        public static void SetBold(this IEnumerable<IXLCell> cells)
        {
            foreach (IXLCell cell in cells)
            {
                cell.Style.Font.SetBold(true);
            }
        }

        /// <summary>
        /// Outside frames the cells as one block (taken as a row: left of the first, right of the
        /// last, above and below all); another side draws that side of every cell.
        /// </summary>
        public static void SetBorder(this IEnumerable<IXLCell> cells, BorderIdentification side, XLBorderStyleValues style)
        {
            var list = cells.ToList();
            for (int i = 0; i < list.Count; i++)
            {
                IXLBorder border = list[i].Style.Border;
                switch (side)
                {
                    case BorderIdentification.Top:
                        border.SetTopBorder(style);
                        break;
                    case BorderIdentification.Bottom:
                        border.SetBottomBorder(style);
                        break;
                    case BorderIdentification.Left:
                        border.SetLeftBorder(style);
                        break;
                    case BorderIdentification.Right:
                        border.SetRightBorder(style);
                        break;
                    case BorderIdentification.Outside:
                        border.SetTopBorder(style).Border.SetBottomBorder(style);
                        if (i == 0)
                        {
                            border.SetLeftBorder(style);
                        }

                        if (i == list.Count - 1)
                        {
                            border.SetRightBorder(style);
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// The first used cell whose text is the one given, searching row by row from the cell
        /// given (itself included), or from the top; null when none is.
        /// </summary>
        public static IXLCell FindCell(this IXLWorksheet worksheet, string text, IXLCell startCell = null)
        {
            int startRow = startCell == null ? 1 : startCell.Address.RowNumber;
            int startColumn = startCell == null ? 1 : startCell.Address.ColumnNumber;
            return worksheet.CellsUsed()
                .Where(c => c.Address.RowNumber > startRow || (c.Address.RowNumber == startRow && c.Address.ColumnNumber >= startColumn))
                .OrderBy(c => c.Address.RowNumber).ThenBy(c => c.Address.ColumnNumber)
                .FirstOrDefault(c => string.Equals(c.GetValueAsString().Trim(), text, StringComparison.Ordinal));
        }

        /// <summary>
        /// The cell right of the label (where its value is written), or null when there is no
        /// such label.
        /// </summary>
        public static IXLCell GetRightCellByName(this IXLWorksheet worksheet, string name)
        {
            IXLCell label = worksheet.FindCell(name);
            return label == null ? null : label.CellRight();
        }

        /// <summary>
        /// Whether the cell in the given column of this cell's row holds the text.
        /// </summary>
        public static bool IsRowContainsCell(this IXLCell cell, string column, string text)
        {
            IXLCell other = cell.Worksheet.Cell(GetCellAddress(column, cell.Address.RowNumber));
            return string.Equals(other.GetValueAsString().Trim(), text, StringComparison.Ordinal);
        }

        /// <summary>
        /// The value as text, numbers written with the invariant culture; empty for a blank cell.
        /// </summary>
        public static string GetValueAsString(this IXLCell cell)
        {
            return cell.Value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A number, or text holding one; 0 for a blank cell. Other text throws FormatException.
        /// </summary>
        public static double GetValueAsDouble(this IXLCell cell)
        {
            XLCellValue value = cell.Value;
            if (value.IsBlank)
            {
                return 0;
            }

            if (value.IsNumber)
            {
                return value.GetNumber();
            }

            if (value.IsBoolean)
            {
                return value.GetBoolean() ? 1 : 0;
            }

            return double.Parse(value.ToString(CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// As <see cref="GetValueAsDouble"/>, rounded to the nearest whole number.
        /// </summary>
        public static int GetValueAsInt(this IXLCell cell)
        {
            return Convert.ToInt32(GetValueAsDouble(cell));
        }

        public static uint GetValueAsUInt(this IXLCell cell)
        {
            return Convert.ToUInt32(GetValueAsDouble(cell));
        }

        /// <summary>
        /// TRUE/FALSE, a number (true unless 0) or the text "true"/"false" (any case); false for a
        /// blank cell.
        /// </summary>
        public static bool GetValueAsBool(this IXLCell cell)
        {
            XLCellValue value = cell.Value;
            if (value.IsBoolean)
            {
                return value.GetBoolean();
            }

            if (value.IsBlank)
            {
                return false;
            }

            if (value.IsNumber)
            {
                return value.GetNumber() != 0;
            }

            string text = value.ToString(CultureInfo.InvariantCulture).Trim();
            double number;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return number != 0;
            }

            return bool.Parse(text);
        }

        /// <summary>
        /// The member named by the text (any case), or numbered by the number, in the cell.
        /// </summary>
        public static T GetValueAsEnum<T>(this IXLCell cell) where T : struct
        {
            XLCellValue value = cell.Value;
            if (value.IsNumber)
            {
                return (T)Enum.ToObject(typeof(T), Convert.ToInt64(value.GetNumber()));
            }

            return (T)Enum.Parse(typeof(T), value.ToString(CultureInfo.InvariantCulture).Trim(), true);
        }

        private static XLCellValue ToCellValue(object value)
        {
            if (value == null)
            {
                return Blank.Value;
            }

            // Enums are written by name, as the readers expect them back.
            if (value is Enum)
            {
                return value.ToString();
            }

            return XLCellValue.FromObject(value, CultureInfo.InvariantCulture);
        }
    }
}
