/*
 * Implements the database operator for SQL Server over a single SqlConnection. It runs SQL text to
 * fill DataSets, returns first-cell strings or affected-row counts, and writes DataSet changes
 * back through a command builder. A flag set by BeginTrans and cleared by CommitTrans or
 * RollbackTrans decides whether each command is enlisted in the shared transaction. Outside a
 * transaction, ExeSqlForInt opens and closes the connection itself, while adapter fills use
 * SqlDataAdapter's own open and close. Most query methods log failures to a [log] table through
 * AddToDBLog and then throw a generic exception with a fixed message.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

namespace ZENLEDOR.Web.Help
{
    class SqlDBOperator : DBOperator
    {
        #region Members
        /// <summary>
        /// True only between BeginTrans and CommitTrans or RollbackTrans; each command method
        /// checks it to decide whether to attach m_Trans.
        /// </summary>
        private bool m_bTrans;

        private SqlConnection m_Connection;
        private SqlTransaction m_Trans;
        #endregion
        public SqlDBOperator(string strConnection)
        {
            m_bTrans = false;
            // The connection is only created here; it is opened later by Open, BeginTrans,
            // ExeSqlForInt or an adapter Fill.
            m_Connection = new SqlConnection(strConnection);
        }
        #region IDBOperator

        public override DataSet AddTableToDataSet(Hashtable argHashTable)
        {
            string strSql = System.String.Empty;
            string strDataTable = System.String.Empty;

            DataSet dsReturn = new DataSet();


            // Each entry maps SQL text (the key) to a target table name (the value), and Hashtable
            // enumeration order is unspecified, so tables are filled in no fixed sequence. Entries
            // whose key or value trims to empty are skipped, and a null value throws at ToString.
            foreach (DictionaryEntry de in argHashTable)
            {
                if (de.Key.ToString().Trim() == "" || de.Value.ToString().Trim() == "")
                {
                    continue;
                }
                strSql = de.Key.ToString();

                strDataTable = de.Value.ToString();

                AddTableToDataSet(strSql, strDataTable, dsReturn);
            }

            return dsReturn;
        }

        /// <summary>
        /// Works like the overload above but fills the caller's DataSet, so the new tables sit
        /// alongside any it already holds.
        /// </summary>
        public override void AddTableToDataSet(Hashtable argHashTable, DataSet argDataSet)
        {
            string strSql = System.String.Empty;

            string strDataTable = System.String.Empty;

            foreach (DictionaryEntry de in argHashTable)
            {
                if (de.Key.ToString().Trim() == "" || de.Value.ToString().Trim() == "")
                {
                    continue;
                }
                strSql = de.Key.ToString();

                strDataTable = de.Value.ToString();

                AddTableToDataSet(strSql, strDataTable, argDataSet);
            }
        }

        public override void AddTableToDataSet(string argSql, string argDataTable, DataSet argDataSet)
        {
            // Fill opens a closed connection and closes it again, but leaves an already-open one
            // open, so inside a transaction the connection stays open. With no try/catch here, SQL
            // errors reach the caller unlogged.
            SqlDataAdapter sa = new SqlDataAdapter(argSql, m_Connection);

            if (m_bTrans) sa.SelectCommand.Transaction = m_Trans;

            sa.Fill(argDataSet, argDataTable);
        }

        public override void BeginTrans()
        {
            // BeginTransaction needs an open connection, so Open must come first.
            Open();

            m_Trans = m_Connection.BeginTransaction();

            m_bTrans = true;
        }

        public override void Close()
        {
            // Compares the state's name, so only ConnectionState.Open ("OPEN") leads to Close; any
            // other state is left as it is.
            if ((m_Connection.State.ToString().ToUpper()) == "OPEN")
                m_Connection.Close();
        }

        public override void CommitTrans()
        {
            // If BeginTrans never ran, m_Trans is null and this throws NullReferenceException.
            // After a commit the flag is cleared, so later calls run without the transaction.
            m_Trans.Commit();

            m_bTrans = false;

            Close();

        }

        public override void ExeSql(String argSql)
        {
            ExeSqlForInt(argSql);

        }

        public override bool ExeSqlForBool(String argSql)
        {
            int iTemp = ExeSqlForInt(argSql);

            // ExecuteNonQuery gives 0 when nothing matched and -1 for statements such as SELECT,
            // and both yield false. An UPDATE touching 3 rows yields 3 and true.
            if (iTemp < 1) return false;

            return true;
        }

        /// <summary>
        /// Fills under the default table name "Table" and serves ExeSqlForString.
        /// </summary>
        private DataSet ExeSqlForDataSet(string argSql)
        {
            try
            {
                DataSet dsTemp = new DataSet();

                SqlDataAdapter sa = new SqlDataAdapter(argSql, m_Connection);

                if (m_bTrans) sa.SelectCommand.Transaction = m_Trans;

                sa.Fill(dsTemp);

                return dsTemp;
            }
            catch (Exception ex)
            {
                AddToDBLog(argSql, ex.StackTrace.ToString(), "SQL错误", "");

                throw new Exception("操作数据库失败。");
            }
        }

        public override DataSet ExeSqlForDataSet(string argSql, string argDataTable)
        {
            try
            {
                DataSet dsTemp = new DataSet();

                SqlDataAdapter sa = new SqlDataAdapter(argSql, m_Connection);

                if (m_bTrans) sa.SelectCommand.Transaction = m_Trans;

                sa.Fill(dsTemp, argDataTable);

                return dsTemp;
            }
            catch (Exception ex)
            {
                AddToDBLog(argSql, ex.StackTrace.ToString(), "SQL错误", "");

                throw new Exception("操作数据库失败。");
            }

        }

        public override DataSet ExeSqlForDataSet_Ad(string argSql, string argDataTable, int startindex, int pagesize)
        {
            try
            {
                DataSet dsTemp = new DataSet();

                SqlDataAdapter sa = new SqlDataAdapter(argSql, m_Connection);

                if (m_bTrans) sa.SelectCommand.Transaction = m_Trans;

                // Fill skips startindex records and keeps at most pagesize; for example, 20 and 10
                // load rows 21 to 30 into argDataTable. The server still returns the whole result.
                sa.Fill(dsTemp, startindex, pagesize, argDataTable);

                return dsTemp;
            }
            catch (Exception ex)
            {
                AddToDBLog(argSql, ex.StackTrace.ToString(), "SQL错误", "");

                throw new Exception("操作数据库失败。");
            }

        }

        public override int ExeSqlForInt(string argSql)
        {
            try
            {
                SqlCommand myCmd = new SqlCommand(argSql, m_Connection);

                if (m_bTrans)
                {
                    myCmd.Transaction = m_Trans;

                    return myCmd.ExecuteNonQuery();
                }
                else
                {
                    // Outside a transaction, the connection is opened for this one command and
                    // closed right after it.
                    Open();

                    int iTemp = myCmd.ExecuteNonQuery();

                    Close();

                    return iTemp;
                }

            }
            catch (Exception ex)
            {
                // Logging runs before Close so the log insert can still use the open connection.
                AddToDBLog(argSql, ex.StackTrace.ToString(), "SQL错误", "");

                if (!m_bTrans) Close();

                throw new Exception("操作数据库失败。");
            }


        }

        public override String ExeSqlForString(string argSql)
        {
            DataSet dsTemp = ExeSqlForDataSet(argSql);

            // Returns the first column of the first row as text, or an empty string when the query
            // yields no rows.
            if (dsTemp.Tables[0].Rows.Count <= 0)
                return String.Empty;
            else
                return dsTemp.Tables[0].Rows[0][0].ToString();
        }

        public override void Open()
        {
            if ((m_Connection.State.ToString().ToUpper()) != "OPEN")
                m_Connection.Open();
        }

        public override void RollbackTrans()
        {
            m_Trans.Rollback();

            m_bTrans = false;

            Close();
        }

        public override void Update(Hashtable argHashTable, DataSet argDataSet)
        {
            string strSql = System.String.Empty;

            string strDataTable = System.String.Empty;

            foreach (DictionaryEntry de in argHashTable)
            {
                if (de.Key.ToString().Trim() == "" || de.Value.ToString().Trim() == "")
                {
                    continue;
                }
                strSql = de.Key.ToString();

                strDataTable = de.Value.ToString();

                Update(strSql, strDataTable, argDataSet);

            }

        }

        public override void Update(string argSql, string argDataTable, DataSet argDataSet)
        {
            try
            {
                SqlDataAdapter da = new SqlDataAdapter(argSql, m_Connection);

                if (m_bTrans) da.SelectCommand.Transaction = m_Trans;

                // The builder must exist before Update, because it supplies INSERT, UPDATE and
                // DELETE commands derived from argSql. For that, argSql should select a single
                // table that includes a key column; cb is otherwise unused.
                SqlCommandBuilder cb = new SqlCommandBuilder(da);

                da.Update(argDataSet, argDataTable);
            }
            catch (Exception ex)
            {
                AddToDBLog(argSql, ex.StackTrace.ToString(), "SQL错误", "");

                throw new Exception("操作数据库失败。");
            }

        }
        public override IDbConnection Connection
        {
            get
            {
                return this.m_Connection;
            }
        }
        #endregion

        #region  将数据库操作错误信息记录到数据库

        public override void AddToDBLog(string sSQL, string sErrorMsg, string sErrType, string sPage)
        {
            // Apostrophes become the ‘ character in three of the four values; ErrType is passed
            // unchanged. All four are then bound as parameters.
            sSQL = sSQL.Replace("'", "‘");
            sErrorMsg = sErrorMsg.Replace("'", "‘");
            sPage = sPage.Replace("'", "‘");

            string strSql = "insert into [log]([SQL], [ErrMsg],[ErrType], [Page]) Values(@SQL,@ErrMsg,@ErrType,@Page)";

            try
            {
                // Uses the current connection without opening it, so the insert succeeds only
                // while the connection is open. The empty catch discards any failure, so logging
                // never replaces the caller's own exception.
                SqlCommand myCmd = new SqlCommand(strSql, (System.Data.SqlClient.SqlConnection)this.Connection);

                myCmd.Parameters.AddWithValue("@SQL", (object)sSQL ?? DBNull.Value);
                myCmd.Parameters.AddWithValue("@ErrMsg", (object)sErrorMsg ?? DBNull.Value);
                myCmd.Parameters.AddWithValue("@ErrType", (object)sErrType ?? DBNull.Value);
                myCmd.Parameters.AddWithValue("@Page", (object)sPage ?? DBNull.Value);

                myCmd.ExecuteNonQuery();
            }
            catch
            {
            }
        }

        #endregion
    }
}
