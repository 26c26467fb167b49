using System.Collections.Generic;

namespace S57FileDataBase
{
    public class DataBase
    {
        #region Constructors and Destructor

        public DataBase()
        {
            tableList = new List<Table>();
        }

        #endregion

        #region Fields

        public List<Table> tableList;

        #endregion

        #region Public and private methods

        /// <summary>
        /// Adds a table to database.
        /// </summary>
        /// <param name="table">The table.</param>
        public void AddTable(Table table)
        {
            // Duplicate names are accepted, but GetTable only ever returns the earliest one.
            tableList.Add(table);
        }

        /// <summary>
        /// Gets the table.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        public Table GetTable(string tableName)
        {
            // List.Find returns the first table whose name matches exactly, or null when none
            // does.
            return tableList.Find(table => table.Name == tableName);
        }
        #endregion

    }
}
