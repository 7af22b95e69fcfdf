/*
 * Gives callers one interface to either kind of database: the static factory picks a concrete
 * operator from the connection string, and every later call goes through the abstract members that
 * subclass implements. Queries fill DataSets, statements return values or counts, transactions are
 * opened and closed explicitly, and changed DataSets are saved back. The Hashtable overloads pair
 * each query with the table name it fills, so one Hashtable can drive both a fill and the later
 * Update.
 */
using System;
using System.Collections;
using System.Data;

namespace ZENLEDOR.Web.Help
{
    /// <summary>
    /// 数据库操作的基类，SqlDBOperator 与 OleDBOperator 由此派生
    /// </summary>
    public abstract class DBOperator
    {
        #region 取得数据库操作对象
        /// <summary>
        /// 按照连接字符串取得数据库操作对象：含有 "provider=" 的为 OLE DB，否则为 SQL Server
        /// </summary>
        /// <param name="strConnection">数据库连接参数</param>
        public static DBOperator GetDBOperator(string strConnection)
        {
            // Only the exact answer "SQL" selects SqlDBOperator; any other answer, including an
            // unrecognised one, falls through to OleDBOperator.
            if (UIDataShow.GetConntionType(strConnection) == "SQL")
                return new SqlDBOperator(strConnection);
            else
                return new OleDBOperator(strConnection);
        }
        #endregion

        #region 表的填充
        public abstract DataSet AddTableToDataSet(Hashtable argHashTable);

        public abstract void AddTableToDataSet(Hashtable argHashTable, DataSet argDataSet);

        public abstract void AddTableToDataSet(string argSql, string argDataTable, DataSet argDataSet);

        public abstract DataSet ExeSqlForDataSet(string argSql, string argDataTable);

        /// <summary>
        /// In the tests, startindex counts rows to skip from zero and pagesize caps the rows kept:
        /// over ids 1 to 7 in order, startindex 2 and pagesize 3 give ids 3, 4 and 5.
        /// </summary>
        public abstract DataSet ExeSqlForDataSet_Ad(string argSql, string argDataTable, int startindex, int pagesize);
        #endregion

        #region 连接与事务
        public abstract void Open();

        public abstract void Close();

        public abstract void BeginTrans();

        public abstract void CommitTrans();

        public abstract void RollbackTrans();

        public abstract IDbConnection Connection
        {
            get;
        }
        #endregion

        #region 执行语句
        public abstract void ExeSql(string argSql);

        public abstract bool ExeSqlForBool(string argSql);

        public abstract int ExeSqlForInt(string argSql);

        public abstract string ExeSqlForString(string argSql);
        #endregion

        #region 保存数据集
        public abstract void Update(Hashtable argHashTable, DataSet argDataSet);

        public abstract void Update(string argSql, string argDataTable, DataSet argDataSet);

        public abstract void AddToDBLog(string sSQL, string sErrorMsg, string sErrType, string sPage);
        #endregion
    }
}
