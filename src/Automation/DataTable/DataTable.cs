using System.Collections;
using System.Collections.Generic;

namespace Automation.DataTable
{
    /// <summary>
    /// Rows in table order, looked up by their string ID.
    /// </summary>
    public class DataTable<TRow> : IEnumerable<TRow> where TRow : IDataTableRow
    {
        private readonly List<TRow> m_rows;
        private readonly Dictionary<string, TRow> m_rowByID;

        public DataTable(List<TRow> pRows)
        {
            m_rows = pRows;
            m_rowByID = new Dictionary<string, TRow>();
            foreach (var row in pRows)
            {
                // Add throws on a duplicate ID, so every ID of a table must be unique.
                m_rowByID.Add(row.ID, row);
            }
        }

        public int Count => m_rows.Count;

        /// <summary>
        /// A missing ID throws KeyNotFoundException.
        /// </summary>
        public TRow this[string pID] => m_rowByID[pID];

        public bool ContainsID(string pID) => m_rowByID.ContainsKey(pID);

        public TRow ElementAt(int pIndex) => m_rows[pIndex];

        public IEnumerator<TRow> GetEnumerator() => m_rows.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
