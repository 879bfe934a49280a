/*
 * Wraps one MySQL connection and runs stored procedures on it, returning results as dictionaries
 * from column name to the value's text. Each public call's bool result is the success of the final
 * close. It is false when the open, the run or the read fails.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Libs
{
    /// <summary>
    /// Each public call opens the shared connection, runs one stored procedure and closes it again,
    /// also when the database refuses the call, so calls are not meant to overlap on one instance.
    /// </summary>
    public class SQLReader
    {
        /// <summary>
        /// The constructor fills the placeholders in order with host, port, database, user and
        /// password.
        /// </summary>
        private string connString = @"Server={0};Port={1};Database={2};Uid={3};Pwd={4};Pooling=true;";
        private MySqlConnection conn;

        public SQLReader(string host, int port, string db, string user, string pass)
        {
            connString = string.Format(connString, host, port, db, user, pass);
            conn = new MySqlConnection(connString);
        }

        /// <summary>
        /// Returns false when the connection is already open, so a call made while another is
        /// running on this instance fails before it reaches the database.
        /// </summary>
        private bool Connect()
        {
            if (conn.State == System.Data.ConnectionState.Open)
                return false;

            try
            {
                conn.Open();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true only when an open connection closed without error; the public methods
        /// return this value.
        /// </summary>
        private bool Disconnect()
        {
            if (conn.State == System.Data.ConnectionState.Closed)
                return false;

            try
            {
                conn.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool TryGetRow(out Dictionary<string, string> row, string name, params object[] args)
        {
            // row stays null when the connection cannot be opened.
            row = null;
            if (!Connect())
                return false;

            try
            {
                using (MySqlCommand command = new MySqlCommand(name, conn))
                {
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    // The dictionary is created before the query runs, so a query with no rows
                    // leaves it empty and the call still returns true.
                    row = new Dictionary<string, string>();

                    AddParameters(command, args);

                    using (var reader = command.ExecuteReader())
                    {
                        // Only the first row is read, and further rows are ignored. A NULL column
                        // becomes an empty string through DBNull.ToString.
                        if (reader.Read())
                        {
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                string propName = reader.GetName(i);
                                string propValue = reader.GetValue(i).ToString();
                                row[propName] = propValue;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                Disconnect();
                return false;
            }
            return Disconnect();
        }

        public bool TryGetRows(out Dictionary<string, string>[] rowsOut, string name, params object[] args)
        {
            // rowsOut stays null on failure and is an empty array for a query with no rows.
            rowsOut = null;
            if (!Connect())
                return false;

            try
            {
                using (MySqlCommand command = new MySqlCommand(name, conn))
                {
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();

                    AddParameters(command, args);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Dictionary<string, string> row = new Dictionary<string, string>();
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                string propName = reader.GetName(i);
                                string propValue = reader.GetValue(i).ToString();
                                row[propName] = propValue;
                            }
                            rows.Add(row);
                        }
                    }
                    rowsOut = rows.ToArray();
                }
            }
            catch (Exception)
            {
                Disconnect();
                return false;
            }
            return Disconnect();
        }

        public bool TryExecuteProcedure(string name, params object[] args)
        {
            if (!Connect())
                return false;

            try
            {
                using (MySqlCommand command = new MySqlCommand(name, conn))
                {
                    command.CommandType = System.Data.CommandType.StoredProcedure;

                    AddParameters(command, args);

                    command.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                Disconnect();
                return false;
            }
            return Disconnect();
        }

        public bool TryExecuteFunction(out object result, SQLType type, string name, params object[] args)
        {
            result = null;
            if (!Connect())
                return false;

            try
            {
                using (MySqlCommand command = new MySqlCommand(name, conn))
                {
                    command.CommandType = System.Data.CommandType.StoredProcedure;

                    AddParameters(command, args);

                    // The name of the SQLType member is parsed as a MySqlDbType name, so each
                    // SQLType name must match one; a mismatch throws and the call returns false.
                    command.Parameters.Add("@result", (MySqlDbType)Enum.Parse(typeof(MySqlDbType), type.ToString()));
                    command.Parameters["@result"].Direction = System.Data.ParameterDirection.ReturnValue;

                    command.ExecuteScalar();

                    result = command.Parameters["@result"].Value;
                }
            }
            catch (Exception)
            {
                Disconnect();
                return false;
            }
            return Disconnect();
        }

        /// <summary>
        /// args alternate parameter name and value, for example "userID", 5, "slot", 2. An odd
        /// count adds no parameters at all, and the callers here do not check the false. Values are
        /// sent as their ToString text; a null value throws, and the calling method turns that into
        /// false.
        /// </summary>
        private bool AddParameters(MySqlCommand command, params object[] args)
        {
            if (args.Length % 2 != 0)
                return false;

            for (int i = 0; i < args.Length; i += 2)
            {
                string key = args[i].ToString();
                string value = args[i + 1].ToString();
                command.Parameters.AddWithValue(key, value);
            }
            return true;
        }
    }
}
