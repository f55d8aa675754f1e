using System.Drawing;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace IxtaZa
{
    /// <summary>
    /// Table formatting on EPPlus ranges for the Excel export.
    /// </summary>
    public static class Functions_Epplus
    {
        /// <summary>
        /// Copies a template block (values, styles, merges) with its row heights to dst.
        /// </summary>
        public static void CopyRange(ExcelNamedRange src, ExcelRange dst)
        {
            src.Copy(dst);
            for (int r = 0; r < src.Rows; r++)
            {
                dst.Worksheet.Row(dst.Start.Row + r).Height = src.Worksheet.Row(src.Start.Row + r).Height;
            }
        }

        /// <summary>
        /// Fills every second row of the range (the 2nd, 4th, ...) with a light grey.
        /// </summary>
        public static void ToMauXenKe(ExcelRange rng)
        {
            for (int r = rng.Start.Row + 1; r <= rng.End.Row; r += 2)
            {
                var hang = rng.Worksheet.Cells[r, rng.Start.Column, r, rng.End.Column];
                hang.Style.Fill.PatternType = ExcelFillStyle.Solid;
                hang.Style.Fill.BackgroundColor.SetColor(Color.FromArgb(242, 242, 242));
            }
        }

        /// <summary>
        /// Thin borders round every cell of the range.
        /// </summary>
        public static void KeBang(ExcelRange rng)
        {
            rng.Style.Border.Top.Style = ExcelBorderStyle.Thin;
            rng.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
            rng.Style.Border.Left.Style = ExcelBorderStyle.Thin;
            rng.Style.Border.Right.Style = ExcelBorderStyle.Thin;
        }

        public static void CanLe(ExcelRange rng, ExcelHorizontalAlignment canLe)
        {
            rng.Style.HorizontalAlignment = canLe;
        }

        public static void DinhDangSo(ExcelRange rng, string dinhDang)
        {
            rng.Style.Numberformat.Format = dinhDang;
        }

        public static void AutoFitColumns(ExcelRange rng, double doRongToiThieu)
        {
            rng.AutoFitColumns(doRongToiThieu);
        }
    }
}
