using UnityEngine;
using GameFramework.DataTable;
using System.Globalization;

namespace SynoMex
{
    /// <summary>
    /// UI声音。
    /// </summary>
    public class DRUISound : IDataRow
    {
        public DRUISound()
        {
            
        }

        /// <summary>
        /// UI声音编号。
        /// </summary>
        public int Id
        {
            get;
            // Unlike the other rows, the setter is protected, so a subclass can assign Id.
            protected set;
        }

        /// <summary>
        /// 声音资源名称。
        /// </summary>
        public string AssetName
        {
            get;
            private set;
        }

        /// <summary>
        /// 优先级。
        /// </summary>
        public int Priority
        {
            get;
            private set;
        }

        /// <summary>
        /// 音量。
        /// </summary>
        public float Volume
        {
            get;
            private set;
        }

        /// <summary>
        /// 解析数据行。
        /// </summary>
        /// <param name="dataRowText">要解析的数据行文本。</param>
        public void ParseDataRow(string dataRowText)
        {
            string[] text = dataRowText.SplitDataRow();
            int index = 0;
            // Column 0 is skipped.
            index++;
            Id = int.Parse(text[index++]);
            // The column after Id is skipped as well, so AssetName is read from the fourth column.
            index++;
            AssetName = text[index++];
            Priority = int.Parse(text[index++]);
            // The table writes a dot for decimals whatever the device's culture.
            Volume = float.Parse(text[index++], CultureInfo.InvariantCulture);
        }

        private void AvoidJIT()
        {
            new System.Collections.Generic.Dictionary<int, DRUISound>();
        }
        
    }
}
