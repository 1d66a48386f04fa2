using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Automation.DataTable
{
    public static class DataTableLoader
    {
        /// <summary>
        /// Each row type has one table in Resources/DataTable, named after the row type and
        /// stored as a JSON array of rows.
        /// </summary>
        public static DataTable<TRow> GetTable<TRow>() where TRow : IDataTableRow
        {
            var path = "DataTable/" + typeof(TRow).Name;
            var asset = Resources.Load<TextAsset>(path);
            if (asset == null)
            {
                throw new FileNotFoundException($"Table [{path}] is not found in Resources");
            }
            return new DataTable<TRow>(JsonConvert.DeserializeObject<List<TRow>>(asset.text));
        }
    }
}
