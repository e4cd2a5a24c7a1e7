/*
 * Tests the two procedures against the shared in-memory database. Each test gets a new instance,
 * which opens the context connection, loads schema.sql, seeds two Publish rows and three Book
 * rows, and then redirects standard output so that rows sent through the pipe can be read back.
 * Dispose closes the connection, which ends the in-memory database.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using CLRSample;
using Xunit;

// One class: the tests share the console and the in-memory database.
public class StoredProceduresTests : IDisposable
{
    private SqlConnection context = new SqlConnection("context connection=true");
    private StringWriter output = new StringWriter();

    public StoredProceduresTests()
    {
        context.Open();
        Execute(File.ReadAllText("schema.sql"));
        // Numbered parameters give Book rows (1, A, 1), (2, B, 1) and (3, C, 2).
        Execute("INSERT INTO Publish VALUES (@p0, @p1), (@p2, @p1);"
            + " INSERT INTO Book VALUES (@p0, @p3, @p0), (@p2, @p4, @p0), (@p5, @p6, @p2)",
            1, "P", 2, "A", "B", 3, "C");
        Console.SetOut(output);
    }

    public void Dispose()
    {
        context.Dispose();
    }

    private void Execute(string sql, params object[] values)
    {
        SqlCommand command = new SqlCommand(sql, context);
        for (int i = 0; i < values.Length; i++)
        {
            command.Parameters.AddWithValue("@p" + i, values[i]);
        }
        command.ExecuteReader().Close();
    }

    private string[] SentTitles()
    {
        string[] lines = output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
        // Skips the header line and takes each row's second tab-separated field, so "1\tA\t1"
        // yields "A".
        return lines.Skip(1).Select(line => line.Split('\t')[1]).ToArray();
    }

    /// <summary>
    /// The expected titles are id 1 → A and B, id 0 → all three, and null → none, so num must be 0.
    /// </summary>
    [Theory]
    [InlineData(1, "A", "B")]
    [InlineData(0, "A", "B", "C")]
    [InlineData(null)]
    public void SelectCLRSendsRowsAndSetsCount(int? id, params string[] titles)
    {
        SqlInt32 publish_id = id == null ? SqlInt32.Null : id.Value;
        StoredProcedures.SelectCLR(publish_id, out SqlInt32 num);
        Assert.Equal(titles, SentTitles());
        Assert.Equal(titles.Length, num.Value);
    }

    [Fact]
    public void SelectCLR2SendsRowsAndReturnsCount()
    {
        SqlInt32 count = StoredProcedures.SelectCLR2(2);
        Assert.Equal(new[] { "C" }, SentTitles());
        Assert.Equal(1, count.Value);
    }
}
