/*
 * SQL Server CLR stored procedures that run inside the calling session, send the Book–Publish join
 * rows straight back to the caller, and then report how many rows that select produced. Both
 * procedures run the same query; SelectCLR returns the count through an output parameter, while
 * SelectCLR2 returns it as the procedure's return value.
 */
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Server;

namespace CLRSample
{
    public class StoredProcedures
    {
        [Microsoft.SqlServer.Server.SqlProcedure]
        public static void SelectCLR(SqlInt32 publish_id, out SqlInt32 num)
        {

            // The context connection reuses the caller's own session instead of opening a new
            // login, and the using block disposes it when the method leaves.
            using (SqlConnection connection = new SqlConnection("context connection=true"))
            {
            
                SqlCommand command;

                // Zero means all publishers, while for example 3 keeps only books with publish_id
                // 3. A null argument compares as SqlBoolean.Null, which is not true, so it also
                // takes the filtered branch.
                if (publish_id == 0)
                {
                    command = new SqlCommand("SELECT * FROM Book AS b INNER JOIN Publish AS p ON b.publish_id=p.publish_id", connection);
                }
                else
                {

                    command = new SqlCommand("SELECT * FROM Book AS b INNER JOIN Publish AS p ON b.publish_id=p.publish_id WHERE b.publish_id=@publish_id", connection);
                    command.Parameters.AddWithValue("@publish_id", publish_id);
                }
               
            
                connection.Open();

                SqlDataReader reader = command.ExecuteReader();
                // Rows are streamed directly to the client as a result set, not buffered in the
                // procedure.
                SqlContext.Pipe.Send(reader);
                // The reader must be closed first because the context connection allows only one
                // open reader at a time.
                reader.Close();
                // @@ROWCOUNT here reports the rows returned by the preceding select.
                SqlCommand command2 = new SqlCommand("SELECT @@ROWCOUNT", connection);
                
                
                SqlDataReader reader2 = command2.ExecuteReader();

                if (reader2.Read())
                {
                    num = reader2.GetSqlInt32(0);
                }
                else
                {
                    num = 0;
                }
                




            }
        
    }
        /// <summary>
        /// Repeats SelectCLR's logic but returns the row count as the procedure's return value.
        /// </summary>
        [Microsoft.SqlServer.Server.SqlProcedure]
        public static SqlInt32 SelectCLR2(SqlInt32 publish_id)
        {

            using (SqlConnection connection = new SqlConnection("context connection=true"))
            {

                SqlCommand command;

                if (publish_id == 0)
                {
                    command = new SqlCommand("SELECT * FROM Book AS b INNER JOIN Publish AS p ON b.publish_id=p.publish_id", connection);
                }
                else
                {

                    command = new SqlCommand("SELECT * FROM Book AS b INNER JOIN Publish AS p ON b.publish_id=p.publish_id WHERE b.publish_id=@publish_id", connection);
                    command.Parameters.AddWithValue("@publish_id", publish_id);
                }


                connection.Open();

                SqlDataReader reader = command.ExecuteReader();
                SqlContext.Pipe.Send(reader);
                reader.Close();
                SqlCommand command2 = new SqlCommand("SELECT @@ROWCOUNT", connection);


                SqlDataReader reader2 = command2.ExecuteReader();

                if (reader2.Read())
                {
                    return reader2.GetSqlInt32(0);
                }
                else
                {
                    return new SqlInt32(0);
                }





            }

        }

    }
}
