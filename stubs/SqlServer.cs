// Stand-in for SQL Server's in-process API (context connection, pipe, SqlProcedure): runs the
// procedures' T-SQL on a shared in-memory SQLite database through Microsoft.Data.Sqlite.
using System;
using System.Data.SqlTypes;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace Microsoft.SqlServer.Server
{
    public class SqlProcedureAttribute : Attribute
    {
    }

    public static class SqlContext
    {
        public static SqlPipe Pipe { get; } = new SqlPipe();
    }

    // Writes column names, then one line a row, tab-separated, to standard output.
    public class SqlPipe
    {
        public void Send(System.Data.SqlClient.SqlDataReader reader)
        {
            object[] row = new object[reader.Reader.FieldCount];
            Console.WriteLine(string.Join("\t", Enumerable.Range(0, row.Length).Select(reader.Reader.GetName)));
            while (reader.Read())
            {
                reader.Reader.GetValues(row);
                Console.WriteLine(string.Join("\t", row));
            }
        }
    }
}

namespace System.Data.SqlClient
{
    // The context connection: the database lives while a connection to it is open.
    public class SqlConnection : IDisposable
    {
        internal SqliteConnection Sqlite = new SqliteConnection("Data Source=context;Mode=Memory;Cache=Shared;Pooling=False");
        internal int RowCount;

        public SqlConnection(string connectionString)
        {
        }

        public void Open()
        {
            Sqlite.Open();
        }

        public void Dispose()
        {
            Sqlite.Dispose();
        }
    }

    public class SqlCommand
    {
        private SqlConnection connection;
        private SqliteCommand command;

        public SqlCommand(string text, SqlConnection connection)
        {
            this.connection = connection;
            command = connection.Sqlite.CreateCommand();
            command.CommandText = text.Replace("@@ROWCOUNT", "@rowcount");
        }

        public SqliteParameterCollection Parameters => command.Parameters;

        // A SqlInt32 binds as its int, and SqlInt32.Null as NULL.
        public SqlDataReader ExecuteReader()
        {
            foreach (SqliteParameter parameter in command.Parameters)
            {
                if (parameter.Value is SqlInt32 number)
                {
                    parameter.Value = number.IsNull ? DBNull.Value : number.Value;
                }
            }
            command.Parameters.AddWithValue("@rowcount", connection.RowCount);
            return new SqlDataReader { Reader = command.ExecuteReader(), Connection = connection };
        }
    }

    // Counts the rows as they are read; closing it records the count for @@ROWCOUNT.
    public class SqlDataReader
    {
        internal SqliteDataReader Reader;
        internal SqlConnection Connection;
        private int rows;

        public bool Read()
        {
            if (!Reader.Read())
            {
                return false;
            }
            rows++;
            return true;
        }

        public SqlInt32 GetSqlInt32(int i)
        {
            return Reader.GetInt32(i);
        }

        public void Close()
        {
            Reader.Close();
            Connection.RowCount = rows;
        }
    }
}
