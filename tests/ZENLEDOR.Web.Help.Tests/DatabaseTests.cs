/*
 * Runs DBOperator and UIDataShow end to end against a TdsServer started in the test process on a
 * temporary SQLite file. StandInDatabase is an xUnit class fixture, built once for all
 * DatabaseTests: it loads the log table from log.sql in the output folder, seeds seven person rows
 * and deletes the file when disposed. Each test gets a new operator but shares the database, so
 * rows a test adds use their own ids (100, 200, 300) to stay clear of the other tests and of the
 * seeded rows.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using SkySword.Web.UI;
using SqlServerStandIn;
using Xunit;

namespace ZENLEDOR.Web.Help.Tests
{
    /// <summary>The SQL Server stand-in on a free loopback port, with a fresh database holding [log] and [person].</summary>
    public class StandInDatabase : IDisposable
    {
        public readonly string ConnectionString;
        readonly string m_File;

        public StandInDatabase()
        {
            // A GUID in the file name gives each fixture its own database, so separate runs do not
            // share one file.
            m_File = Path.Combine(Path.GetTempPath(), "zenledor-" + Guid.NewGuid().ToString("N") + ".db");
            TdsServer server = new TdsServer(m_File);
            // Port 0 lets the system choose a free port; the connection string is built only after
            // Start, because Port reads the endpoint of the bound listener.
            server.Start(0);
            ConnectionString = "Data Source=127.0.0.1," + server.Port + ";User ID=sa;Password=x;Encrypt=false";
            DBOperator op = DBOperator.GetDBOperator(ConnectionString);
            op.ExeSql(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log.sql")));
            op.ExeSql("create table [person] ([id] int primary key, [name] nvarchar(50), [active] bit, [score] float)");
            // Row i is (i, 'pi', i % 2, i.5): for example id 3 becomes ('p3', active 1, score
            // 3.5), so odd ids are active, which the check on id 3 in
            // FillFromQueryHashtableAndPage relies on.
            for (int i = 1; i <= 7; i++)
                op.ExeSql("insert into [person] values (" + i + ", 'p" + i + "', " + (i % 2) + ", " + i + ".5)");
        }

        public void Dispose()
        {
            File.Delete(m_File);
        }
    }

    public class DatabaseTests : IClassFixture<StandInDatabase>
    {
        readonly string m_Conn;
        readonly DBOperator m_Op;

        public DatabaseTests(StandInDatabase argDb)
        {
            m_Conn = argDb.ConnectionString;
            m_Op = DBOperator.GetDBOperator(m_Conn);
        }

        [Fact]
        public void FillFromQueryHashtableAndPage()
        {
            DataTable t = m_Op.ExeSqlForDataSet("select * from [person] where [id] = 1", "person").Tables["person"];
            // The int, nvarchar, bit and float columns come back as int, string, bool and double,
            // so the row equals exactly these values.
            Assert.Equal(new object[] { 1, "p1", true, 1.5 }, t.Rows[0].ItemArray);

            Hashtable ht = new Hashtable();
            ht["select [id], [name] from [person] where [id] <= 2"] = "a";
            ht["select [id], [active] from [person] where [id] = 3"] = "b";
            DataSet ds = m_Op.AddTableToDataSet(ht);
            Assert.Equal(2, ds.Tables["a"].Rows.Count);
            Assert.Equal(true, ds.Tables["b"].Rows[0]["active"]);

            ds.Tables["a"].Rows[1]["name"] = "two";
            ds.Tables["b"].Rows[0]["active"] = false;
            // Update reuses the same Hashtable, so each named table is saved with the query that
            // filled it; refilling into a fresh DataSet shows the changes reached the database and
            // not just ds.
            m_Op.Update(ht, ds);
            DataSet again = new DataSet();
            m_Op.AddTableToDataSet(ht, again);
            Assert.Equal("two", again.Tables["a"].Rows[1]["name"]);
            Assert.Equal(false, again.Tables["b"].Rows[0]["active"]);

            DataTable page = m_Op.ExeSqlForDataSet_Ad("select [id] from [person] order by [id]", "p", 2, 3).Tables["p"];
            Assert.Equal(new object[] { 3, 4, 5 }, new[] { page.Rows[0][0], page.Rows[1][0], page.Rows[2][0] });
        }

        [Fact]
        public void StatementsCountsAndValues()
        {
            m_Op.ExeSql("insert into [person] values (100, 'x', 0, 0)");
            Assert.Equal(1, m_Op.ExeSqlForInt("update [person] set [score] = 2.25 where [id] = 100"));
            Assert.True(m_Op.ExeSqlForBool("delete from [person] where [id] = 100"));
            // The first delete removes one row and gives true; the repeat finds no row and gives
            // false.
            Assert.False(m_Op.ExeSqlForBool("delete from [person] where [id] = 100"));
            Assert.Equal("p4", m_Op.ExeSqlForString("select [name] from [person] where [id] = 4"));
            // A query that returns no row gives an empty string, not null.
            Assert.Equal("", m_Op.ExeSqlForString("select [name] from [person] where [id] = 404"));
        }

        [Fact]
        public void TransactionCommitsOrRollsBack()
        {
            m_Op.BeginTrans();
            m_Op.ExeSql("insert into [person] values (200, 'kept', 1, 0)");
            Assert.Equal("kept", m_Op.ExeSqlForDataSet("select [name] from [person] where [id] = 200", "t").Tables[0].Rows[0][0]);
            m_Op.CommitTrans();
            m_Op.BeginTrans();
            m_Op.ExeSql("insert into [person] values (201, 'dropped', 1, 0)");
            m_Op.RollbackTrans();

            Assert.Equal("kept", m_Op.ExeSqlForString("select [name] from [person] where [id] = 200"));
            Assert.Equal("", m_Op.ExeSqlForString("select [name] from [person] where [id] = 201"));
            Assert.Equal(ConnectionState.Closed, m_Op.Connection.State);
        }

        [Fact]
        public void UpdateInsertsChangesAndDeletes()
        {
            m_Op.ExeSql("insert into [person] values (300, 'a', 0, 1); insert into [person] values (301, 'b', 0, 1)");
            string sql = "select * from [person] where [id] >= 300";
            DataSet ds = m_Op.ExeSqlForDataSet(sql, "person");
            DataTable t = ds.Tables["person"];
            // 5000 characters pass the 4000 at which the server sends a text column as
            // nvarchar(max), so this row goes through the long-text path both when written and
            // when read back.
            t.Rows[0]["name"] = new string('长', 5000);
            t.Rows[1].Delete();
            // A new row with a null score checks that DBNull survives the insert and the read
            // back.
            t.Rows.Add(302, "c", true, DBNull.Value);
            m_Op.Update(sql, "person", ds);

            t = m_Op.ExeSqlForDataSet(sql + " order by [id]", "person").Tables["person"];
            Assert.Equal(2, t.Rows.Count);
            Assert.Equal(5000, ((string)t.Rows[0]["name"]).Length);
            Assert.Equal(new object[] { 302, "c", true, DBNull.Value }, t.Rows[1].ItemArray);
        }

        [Fact]
        public void FailedStatementIsLoggedAndReported()
        {
            Exception ex = Assert.Throws<Exception>(() => m_Op.ExeSqlForInt("update [nothere] set [x] = 'it''s'"));
            Assert.Equal("操作数据库失败。", ex.Message);
            // The [log] row stores the failed SQL with each single quote turned into ‘, so the
            // lookup must spell it that way to match.
            Assert.Equal("SQL错误", m_Op.ExeSqlForString("select [ErrType] from [log] where [SQL] = 'update [nothere] set [x] = ‘it‘‘s‘'"));
        }

        [Fact]
        public void GridShowsPagesAndStepsBackPastTheEnd()
        {
            PowerDataGrid grid = new PowerDataGrid { AllowPaging = true, PageSize = 3 };
            // 7 rows at PageSize 3 make 3 pages, numbered 0 to 2, and page 0 shows ids 1 to 3.
            UIDataShow.BindDataGridWithZeroPage(m_Conn, "select [id], [name] from [person] where [id] <= 7 order by [id]", grid);
            Assert.Equal(0, grid.CurrentPageIndex);
            Assert.Equal(3, grid.PageCount);
            Assert.Equal(3, grid.Items.Count);
            Assert.Equal("1", grid.Items[0].Cells[0].Text);

            // Index 3 is past the last page, 2; binding the current page must step back to page 2,
            // which holds only id 7.
            grid.CurrentPageIndex = 3;
            UIDataShow.BindDataGridWithCurrentPage(m_Conn, "select [id], [name] from [person] where [id] <= 7 order by [id]", grid);
            Assert.Equal(2, grid.CurrentPageIndex);
            Assert.Equal(1, grid.Items.Count);
            Assert.Equal("7", grid.Items[0].Cells[0].Text);
        }
    }
}
