/*
 * Runs commands against the database. Every call opens a fresh connection, builds one command,
 * binds the parameters and runs a delegate that produces the result, then disposes the command and
 * connection before returning. The six public Execute methods differ only in how parameters are
 * passed and in which delegate runs: a non-query count, a scalar, or a DataSet fill.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using MySqlConnector;

namespace gift2humanity
{
    // Runs the stored procedures on MariaDB through MySqlConnector. Typed calls bind SqlParameters by name;
    // untyped calls bind their values by position to the procedure's own parameters.
    public static class SqlHelper
    {
        /// <summary>
        /// Pairs names[i] with values[i]. values must be at least as long as names or an
        /// IndexOutOfRangeException is thrown, and extra values are ignored. The SqlParameters only
        /// carry a name and a value; Run copies both into MySqlConnector parameters.
        /// </summary>
        public static List<SqlParameter> Set_SQL_Parameters(string[] names, object[] values)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            for (int i = 0; i < names.Length; i++)
                parameters.Add(new SqlParameter(names[i], values[i]));
            return parameters;
        }

        public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return Run(connectionString, commandType, commandText, commandParameters, null, cmd => cmd.ExecuteNonQuery());
        }

        public static int ExecuteNonQuery(string connectionString, string spName, params object[] parameterValues)
        {
            return Run(connectionString, CommandType.StoredProcedure, spName, null, parameterValues, cmd => cmd.ExecuteNonQuery());
        }

        public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return Run(connectionString, commandType, commandText, commandParameters, null, cmd => cmd.ExecuteScalar());
        }

        public static object ExecuteScalar(string connectionString, string spName, params object[] parameterValues)
        {
            return Run(connectionString, CommandType.StoredProcedure, spName, null, parameterValues, cmd => cmd.ExecuteScalar());
        }

        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return Run(connectionString, commandType, commandText, commandParameters, null, Fill);
        }

        public static DataSet ExecuteDataset(string connectionString, string spName, params object[] parameterValues)
        {
            return Run(connectionString, CommandType.StoredProcedure, spName, null, parameterValues, Fill);
        }

        /// <summary>
        /// The adapter adds one DataTable per result set, so a procedure's first SELECT lands in
        /// Tables[0], its second in Tables[1], and so on.
        /// </summary>
        static DataSet Fill(MySqlCommand cmd)
        {
            DataSet ds = new DataSet();
            new MySqlDataAdapter(cmd).Fill(ds);
            return ds;
        }

        /// <summary>
        /// The connection is opened before DeriveParameters because that call asks the server for
        /// the procedure's parameter list. The derived parameters come in declared order, so value
        /// i fills parameter i, and null becomes DBNull. More values than parameters throws; with
        /// fewer values, the remaining derived parameters are left as derived.
        /// </summary>
        static T Run<T>(string connectionString, CommandType commandType, string commandText, SqlParameter[] namedParameters, object[] parameterValues, Func<MySqlCommand, T> execute)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            using (MySqlCommand cmd = new MySqlCommand(commandText, connection))
            {
                connection.Open();
                cmd.CommandType = commandType;
                if (namedParameters != null)
                {
                    foreach (SqlParameter p in namedParameters)
                        cmd.Parameters.AddWithValue(p.ParameterName, p.Value);
                }
                if (parameterValues != null)
                {
                    MySqlCommandBuilder.DeriveParameters(cmd);
                    for (int i = 0; i < parameterValues.Length; i++)
                        cmd.Parameters[i].Value = parameterValues[i] ?? DBNull.Value;
                }
                // execute runs inside the using blocks while the connection is still open. Results
                // must be fully read here, as Fill and the scalar calls do.
                return execute(cmd);
            }
        }
    }
}
