using System;
using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic
{
    /// <summary>
    /// A collection of data tables used for a statistic
    /// </summary>
    [JsonObject]
    [ElementDocumentation("A collection of data tables used for a statistic")]
    public class TableCollection
    {
        /// <summary>
        /// Collection data tables
        /// </summary>
        [JsonProperty(PropertyName="TABLES", Required=Required.Always)]
        [ElementDocumentation("Collection data tables")]
        [Changelog(1)]
        public Table[] Tables { get { return _tables.ToArray(); } private set { _tables = new List<Table>(value); } }

        /// <summary>
        /// Unlike the other collections, the Tables setter has no null fallback: a null reaching it
        /// throws ArgumentNullException. TABLES is Required.Always, so the JSON must supply a
        /// non-null array.
        /// </summary>
        private List<Table> _tables = new List<Table>();

        public TableCollection()
        {
        }

        /// <summary>
        /// Adds a table to the collection
        /// </summary>
        public void AddTable(Table table)
        {
            // Null tables are accepted and stored.
            _tables.Add(table);
        }
    }

    /// <summary>
    /// PRESENTERID, COLUMNTYPE, COLUMNS and ROWS are Required.Always, so the JSON must contain each
    /// of them with a non-null value; only TITLE may be null. An empty array still satisfies the
    /// rule.
    /// </summary>
    [JsonObject]
    [ElementDocumentation("A table that contains statistic data")]
    public class Table
    {
        public Table()
        {
        }

        /// <summary>
        /// The title of this table
        /// </summary>
        [JsonProperty(PropertyName="TITLE", Required=Required.AllowNull)]
        [ElementDocumentation("The title of this table")]
        [Changelog(1)]
        public String Title { get; set; }
        
        /// <summary>
        /// Defines the presenter that should display this table
        /// </summary>
        [JsonProperty(PropertyName="PRESENTERID", Required=Required.Always)]
        [ElementDocumentation("Defines the presenter that should display this table")]
        [Changelog(1)]
        public String PresenterId { get; set; }
        
        /// <summary>
        /// Defines column type for the table
        /// </summary>
        [JsonProperty(PropertyName="COLUMNTYPE", Required=Required.Always)]
        [ElementDocumentation("Defines column type for the table")]
        [Changelog(1)]
        public TableColumnDataType ColumnDataType { get; set; }

        /// <summary>
        /// Defines the columns for this table
        /// </summary>
        [JsonProperty(PropertyName="COLUMNS", Required=Required.Always)]
        [ElementDocumentation("Defines the columns for this table")]
        [Changelog(1)]
        public TableColumn[] Columns { get; set; }

        /// <summary>
        /// Defines the rows for this table
        /// </summary>
        [JsonProperty(PropertyName="ROWS", Required=Required.Always)]
        [ElementDocumentation("Defines the rows for this table")]
        [Changelog(1)]
        public TableRow[] Rows { get; set; }
    } 

    [JsonObject]
    [ElementDocumentation("Defines a table column")]
    public class TableColumn
    {
        public TableColumn()
        {
        }

        /// <summary>
        /// The header text
        /// </summary>
        [JsonProperty(PropertyName="HEADER", Required=Required.Always)]
        [ElementDocumentation("The header text")]
        [Changelog(1)]
        public String Header { get; set; }
    }

    /// <summary>
    /// Nothing ties the length of a row's DATA to the number of COLUMNS. A table with 3 columns
    /// accepts a row of 2 or 5 values.
    /// </summary>
    [JsonObject]
    [ElementDocumentation("Defines a table row")]
    public class TableRow
    {
        public TableRow()
        {
        }

        /// <summary>
        /// The header for this row
        /// </summary>
        [JsonProperty(PropertyName="HEADER", Required=Required.AllowNull)]
        [ElementDocumentation("The header for this row")]
        [Changelog(1)]
        public String Header { get; set; }
            
        /// <summary>
        /// The data for this row
        /// </summary>
        [JsonProperty(PropertyName="DATA", Required=Required.Always)]
        [ElementDocumentation("The data for this row")]
        [Changelog(1)]
        public String[] Data { get; set; }
    }
}
