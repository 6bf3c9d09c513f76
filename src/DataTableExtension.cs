using System;

namespace SynoMex
{
    /// <summary>
    /// 数据表组件扩展。
    /// </summary>
    public static class DataTableExtension
    {
        private static readonly char[] DataSplitSeparators = new char[] { '\t' };
        private static readonly char[] DataTrimSeparators = new char[] { '\"', '\r' };

        /// <summary>
        /// Splits one table row at its tabs. Every column is returned, column 0 (the row's comment
        /// column) included, so rows start reading at index 1. Quotes around a cell and a line's
        /// trailing '\r' are removed.
        /// </summary>
        public static string[] SplitDataRow(this string dataRowText)
        {
            string[] columnTexts = dataRowText.Split(DataSplitSeparators, StringSplitOptions.None);
            for (int i = 0; i < columnTexts.Length; i++)
            {
                columnTexts[i] = columnTexts[i].Trim(DataTrimSeparators);
            }

            return columnTexts;
        }
    }
}
