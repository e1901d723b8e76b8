// Stands in for the OLE DB database access of Landeno.Data.OleDatabases, which does not run here:
// the same calls over a SQLite file (schema.sql beside this file).
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using Microsoft.Data.Sqlite;

namespace Landeno.Data.OleDatabases
{
    public class DBA
    {
        private readonly string _connectionString;

        public DBA(string databasePath)
        {
            _connectionString = new SqliteConnectionStringBuilder { DataSource = databasePath, Mode = SqliteOpenMode.ReadOnly }.ToString();
        }

        /// <summary>
        /// Runs the SQL with each parameter's [Name:] placeholder bound as a parameter. When
        /// throwOnError is false, a failed query gives an empty table.
        /// </summary>
        public DataTable ExecuteDBQuery(string sql, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters, bool throwOnError)
        {
            var table = new DataTable();
            try
            {
                using (var connection = new SqliteConnection(_connectionString))
                using (var command = connection.CreateCommand())
                {
                    for (var i = 0; i < parameters.Count; i++)
                    {
                        sql = sql.Replace(parameters[i].Name, "@p" + i);
                        command.Parameters.AddWithValue("@p" + i, parameters[i].Value);
                    }

                    command.CommandText = sql;
                    connection.Open();
                    using (var reader = command.ExecuteReader())
                    {
                        table.Load(reader);
                    }
                }
            }
            catch (SqliteException) when (!throwOnError)
            {
                table = new DataTable();
            }

            return table;
        }

        /// <summary>
        /// The mounting type's name in the language; empty when there is none.
        /// </summary>
        public string GetMountingTypeName(int mountingType, bool landenoDefined, int langId, bool throwOnError)
        {
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new OleDatabaseCommandParameter("[MountingType:]", OleDbType.Integer, mountingType),
                new OleDatabaseCommandParameter("[LandenoDefined:]", OleDbType.Boolean, landenoDefined),
                new OleDatabaseCommandParameter("[LangID:]", OleDbType.Integer, langId)
            };
            var table = ExecuteDBQuery("SELECT Name FROM LS_MountingType WHERE MountingType = [MountingType:] " +
                                       "AND LandenoDefined = [LandenoDefined:] AND LangID = [LangID:]", parameters, throwOnError);

            return table.Rows.Count > 0 ? (string)table.Rows[0][0] : string.Empty;
        }
    }

    public class OleDatabaseCommandParameterCollection<T> : List<T> where T : OleDatabaseCommandParameter
    {
    }

    public class OleDatabaseCommandParameter
    {
        /// <summary>
        /// SQLite takes the value's own type, so the OLE DB type is not kept.
        /// </summary>
        public OleDatabaseCommandParameter(string name, OleDbType type, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; }
    }
}
