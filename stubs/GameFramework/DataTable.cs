// Stand-in for GameFramework.DataTable and UnityGameFramework.Runtime.DataTableComponent (not the library): tables of rows parsed from text, one row a line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using GameFramework;
using GameFramework.DataTable;

namespace GameFramework.DataTable
{
    public interface IDataRow
    {
        int Id { get; }
        void ParseDataRow(string dataRowText);
    }

    public interface IDataTable<T> : IEnumerable<T> where T : IDataRow
    {
        string Name { get; }
        int Count { get; }
        bool HasDataRow(int id);
        T GetDataRow(int id);
        T GetDataRow(Predicate<T> condition);
        T[] GetDataRows(Predicate<T> condition);
        T[] GetAllDataRows();
    }

    internal sealed class DataTable<T> : IDataTable<T> where T : class, IDataRow, new()
    {
        private readonly Dictionary<int, T> m_Rows = new Dictionary<int, T>();

        public DataTable(string name, string text)
        {
            Name = name;
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                if (line.Length == 0 || line[0] == '#' || line.Trim().Length == 0) continue;
                T row = new T();
                try { row.ParseDataRow(line); }
                catch (Exception e) { throw new GameFrameworkException(string.Format("Can not parse data table '{0}' row '{1}': {2}", name, line, e.Message)); }
                if (m_Rows.ContainsKey(row.Id)) throw new GameFrameworkException(string.Format("Already exist '{0}' in data table '{1}'.", row.Id, name));
                m_Rows.Add(row.Id, row);
            }
        }

        public string Name { get; }
        public int Count => m_Rows.Count;
        public bool HasDataRow(int id) => m_Rows.ContainsKey(id);
        public T GetDataRow(int id) => m_Rows.TryGetValue(id, out T row) ? row : null;
        public T GetDataRow(Predicate<T> condition) => m_Rows.Values.FirstOrDefault(r => condition(r));
        public T[] GetDataRows(Predicate<T> condition) => m_Rows.Values.Where(r => condition(r)).ToArray();
        public T[] GetAllDataRows() => m_Rows.Values.ToArray();
        public IEnumerator<T> GetEnumerator() => m_Rows.Values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace UnityGameFramework.Runtime
{
    /// <summary>Loads tables synchronously from their text assets (the table is ready when LoadDataTable returns).</summary>
    public sealed class DataTableComponent : GameFrameworkComponent
    {
        private readonly Dictionary<Type, object> m_Tables = new Dictionary<Type, object>();

        /// <summary>Reads the asset (e.g. "Assets/Game/DataTables/Scene.txt") and creates the table of rows T from it.</summary>
        public void LoadDataTable<T>(string dataTableName, string dataTableAssetName, object userData = null) where T : class, IDataRow, new()
        {
            LoadDataTable(typeof(T), dataTableName, dataTableAssetName, userData);
        }

        /// <summary>The same for a row type given at run time (the host can loop over the DR* types).</summary>
        public void LoadDataTable(Type dataRowType, string dataTableName, string dataTableAssetName, object userData = null)
        {
            string text = ResourceComponent.ReadText(dataTableAssetName);
            if (text == null)
            {
                Log.Error("Can not load data table '{0}' from '{1}'.", dataTableName, dataTableAssetName);
                return;
            }
            // Tables are keyed by row type alone, so dataTableName becomes only the table's Name
            // and a second load of the same row type replaces the first; GameFramework keys its
            // data tables by type and name together.
            try { m_Tables[dataRowType] = Activator.CreateInstance(typeof(DataTable<>).MakeGenericType(dataRowType), dataTableName, text); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        public bool HasDataTable<T>() where T : IDataRow => m_Tables.ContainsKey(typeof(T));

        public IDataTable<T> GetDataTable<T>() where T : IDataRow => m_Tables.TryGetValue(typeof(T), out object t) ? (IDataTable<T>)t : null;
    }
}
