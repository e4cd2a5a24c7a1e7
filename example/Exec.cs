#:project ../src/CLRSample.csproj
// Does SQL Server's part: loads the SQL files into the context database, then runs both procedures.
using System.Data.SqlClient;
using System.Data.SqlTypes;
using CLRSample;

SqlInt32 publish_id = int.Parse(args[0]);
using (SqlConnection connection = new SqlConnection("context connection=true"))
{
    connection.Open();
    foreach (string file in args[1..])
    {
        new SqlCommand(File.ReadAllText(file), connection).ExecuteReader().Close();
    }
    StoredProcedures.SelectCLR(publish_id, out SqlInt32 num);
    Console.WriteLine("num: " + num);
    Console.WriteLine("return value: " + StoredProcedures.SelectCLR2(publish_id));
}
