/*
 * Runs SQL against one OleDbConnection through data adapters and commands, filling DataSets,
 * executing statements and writing DataSet changes back. The fields m_bTrans and m_Trans are the
 * state that every method shares: BeginTrans opens the connection and starts a transaction, and
 * every method that runs SQL checks the flag and enlists its command in m_Trans. CommitTrans or
 * RollbackTrans then clears the flag and closes the connection. Outside a transaction,
 * ExeSqlForInt opens and closes the connection itself, and the adapter-based methods rely on Fill
 * and Update doing the same. The Hashtable overloads loop over their entries and pass each one to
 * the single-table overload.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;

namespace ZENLEDOR.Web.Help
{
	/// <summary>
	/// DBOperator 的摘要说明。
	/// </summary>
	class OleDBOperator : DBOperator
	{
		/// <summary>
		/// True only between BeginTrans and CommitTrans or RollbackTrans. Every method that runs
		/// SQL reads it to decide whether to attach m_Trans to its command.
		/// </summary>
		private bool					m_bTrans;
		private OleDbConnection			m_Connection;
		/// <summary>
		/// Null until BeginTrans runs. CommitTrans and RollbackTrans use it without a check, so
		/// BeginTrans must have been called first.
		/// </summary>
		private OleDbTransaction		m_Trans;
	
		/// <summary>
		///         构造函数， 需传入数据库连接参数
		/// </summary>
		/// <param name = "strConnection"> 
		///数据库连接参数
		/// </param >
        public OleDBOperator(string strConnection)
		{
			m_bTrans		= false;
			// The connection is only created here. It is opened later by Open, BeginTrans,
			// ExeSqlForInt or the adapters.
			m_Connection	= new OleDbConnection(strConnection);
		}


		#region  表的填充

		
		/// <summary>
		///         用Hashtable内容进行批量填充DataSet,便于多次使用对数据库连接从而提高效率
		/// </summary>
		/// <param name = "argHashTable"> 参数表</param >
		/// <returns> 用Hashtable内容进行批量填充DataSet,便于多次使用对数据库连接从而提高效率</returns >
		public override DataSet AddTableToDataSet(Hashtable argHashTable)
		{

			string								strSql			= string.Empty;
			string								strDataTable	= string.Empty;
			DataSet								dsData			= new DataSet();

			foreach(DictionaryEntry de in argHashTable)
			{				
				// Entries whose key (the table name) or value (the SQL) is blank after trimming
				// are skipped, so they add no table.
				if(de.Key.ToString().Trim()==""||de.Value.ToString().Trim()=="")
				{
					continue;
				}					            
				strDataTable		= de.Key.ToString();
				strSql				= de.Value.ToString();
	
				// All tables go into the same DataSet. Hashtable enumeration order is unspecified,
				// so the tables may be filled in any order.
				AddTableToDataSet(strSql,strDataTable,dsData);

			}

			return dsData;
		}


		/// <summary>
		///         用Hashtable内容进行批量填充DataSet,便于多次使用对数据库连接从而提高效率
		/// </summary>
		/// <param name = "argHashTable"> 参数表</param >
		/// <param name = "argDataSet"> 动态数据集</param >
		public override void AddTableToDataSet(Hashtable argHashTable,DataSet argDataSet)
		{
			string								strSql			= string.Empty;
			string								strDataTable	= string.Empty;
			
			
			foreach(DictionaryEntry de in argHashTable)
			{				
				if(de.Key.ToString().Trim()==""||de.Value.ToString().Trim()=="")
				{
					continue;
				}					            
				strDataTable		= de.Key.ToString();
				strSql				= de.Value.ToString();
	
				AddTableToDataSet(strSql,strDataTable,argDataSet);

			}
		}


		/// <summary>
		///  根据传入的Sql语句来进行填充DataSet;
		/// </summary>
		/// <param name="argSql">Sql语句</param>
		/// <param name="argDataSet">DataSet</param>
		/// <param name="argDataTable">动态表名</param>
		/// <returns></returns>
		public override void AddTableToDataSet(string argSql,string argDataTable,DataSet argDataSet)
		{
			OleDbDataAdapter					sda			= new OleDbDataAdapter(argSql,m_Connection);

            // OLE DB rejects a command on a connection that has a pending local transaction unless
            // the command's Transaction is set. Without this step, Fill would throw while a
            // transaction is open.
            if (m_bTrans)
            {
                sda.SelectCommand.Transaction = m_Trans;
            }

			// Fill opens a closed connection and closes it again afterwards. Rows are added to an
			// existing table with this name, or a new table is created.
			sda.Fill(argDataSet,argDataTable);
		}

		public override DataSet ExeSqlForDataSet_Ad(string argSql,string argDataTable,int startindex,int pagesize)
		{
		
			DataSet	dsReturn = new DataSet();

			OleDbDataAdapter	sda= new OleDbDataAdapter(argSql,m_Connection);

            if (m_bTrans)
            {
                sda.SelectCommand.Transaction = m_Trans;
            }

			 // Skips startindex records (zero-based) and keeps at most pagesize. For example,
			 // startindex 20 and pagesize 10 return records 21 to 30, and the skipped rows are
			 // still read from the provider. A pagesize of 0 returns every row after the start.
			 sda.Fill(dsReturn,startindex,pagesize,argDataTable);	

			return dsReturn;
		}


		/// <summary>
		///  开始事务操作
		/// <example> 示范：
		///   <code>
		///   dpOperate.BeginTrans();
		///   dpOperate.ExeSqlForInt(strSql);
		///   出错时 dpOperate.RollbackTrans();
		///   否则   dpOperate.CommitTrans();
		///   </code>
		/// </example>
		/// </summary>
		public override void BeginTrans()
		{
			// BeginTransaction needs an open connection. The connection stays open until
			// CommitTrans or RollbackTrans closes it.
			Open();
			m_Trans		= m_Connection.BeginTransaction();
			m_bTrans	= true;
		}

		/// <summary>
		/// 关闭数据库事务操作或有Open()操作所关联
		/// 
		/// </summary>
		/// <returns></returns>
		public override void Close()
		{
			// Closes only when the state text is exactly Open. A closed connection is left alone,
			// so calling this twice is harmless.
			if(m_Connection.State.ToString().ToUpper()=="OPEN")
			    m_Connection.Close();
		}

		/// <summary>
		///  再进行事务操作过后执行提交操作。
		/// </summary>
		/// <param></param>
		/// <returns></returns>
		public override void CommitTrans()
		{
			m_Trans.Commit();
			m_bTrans = false;
			// Closing here ends the connection opened by BeginTrans.
			Close();
		}

		/// <summary>
		///  ExecuteReader·
		/// </summary>
		/// <param name="argSql"></param>
		/// <returns></returns>
		public OleDbDataReader ExecuteReader(string argSql)
		{
			OleDbDataAdapter				sda		= new OleDbDataAdapter(argSql,m_Connection);
            if (m_bTrans)
            {
                sda.SelectCommand.Transaction = m_Trans;
            }

			// The adapter only supplies the command. Nothing here opens the connection, so Open or
			// BeginTrans must have run first, and the connection must stay open while the reader
			// is in use.
			return sda.SelectCommand.ExecuteReader();
		}

		public override void ExeSql(string argSql)
		{
			// The affected-row count is discarded.
			ExeSqlForInt(argSql);
		}

		/// <summary>
		///  根据传入的SQL语句，判断操作是否成功
		///  受影响行数不小于1时返回true。
		/// </summary>
		/// <param name="argSql"> sql字符串</param>
		/// <returns>true/false</returns>
		public override bool ExeSqlForBool(string argSql)
		{
			// A count of 0, or the -1 that OLE DB returns for statements that change no rows,
			// yields false.
			if(this.ExeSqlForInt(argSql)<1) {
				return false;			
			}	
			return true;		
		}

		/// <summary>
		///  根据传入的Sql语句来返回填充好的DataSet;
		/// </summary>
		/// <param name="argSql"></param>
		/// <returns></returns>
		private DataSet ExeSqlForDataSet(string argSql)
		{
			DataSet			dsReturn			= new DataSet();
			OleDbDataAdapter	sda					= new OleDbDataAdapter(argSql,m_Connection);

            
            if (m_bTrans)
            {
                sda.SelectCommand.Transaction = m_Trans;
            }

			// Without a table name, Fill names the result tables Table, Table1 and so on.
			// ExeSqlForString reads the first of these.
			sda.Fill(dsReturn);

			return dsReturn;
		}

		public override DataSet ExeSqlForDataSet(string argSql,string argDataTable)
		{
			DataSet	dsReturn = new DataSet();

			OleDbDataAdapter	sda= new OleDbDataAdapter(argSql,m_Connection);

            if (m_bTrans)
            {
                sda.SelectCommand.Transaction = m_Trans;
            }

			sda.Fill(dsReturn,argDataTable);		
			
			return dsReturn;
		}
		/// <summary>
		///  对数据进行插入更新和删除(只返回整型数)
		/// </summary>
		/// <param name="argSql"> sql字符串</param>
		/// <returns>受影响的行数</returns>
		public override int ExeSqlForInt(string argSql)
		{
			OleDbCommand			cmd				= new OleDbCommand(argSql,m_Connection);

			// Inside a transaction the connection is already open from BeginTrans and must stay
			// open, so it is neither opened nor closed here.
			if(m_bTrans)
			{
				cmd.Transaction = m_Trans;
				return cmd.ExecuteNonQuery();
			}
			else
			{
				this.Open();
				try
				{
					return cmd.ExecuteNonQuery();
				}
				finally
				{
					// Runs even when ExecuteNonQuery throws. It also closes a connection that the
					// caller opened with Open.
					Close();
				}
			}

		}

		/// <summary>
		/// 执行一个Sql语句并返回第一行第一列的值
		/// </summary>
		/// <param name="argSql"></param>
		/// <returns></returns>
		public override string ExeSqlForString(string argSql)
		{
			DataSet				dsData			= ExeSqlForDataSet(argSql);
			
			// Tables[0] assumes the SQL returned a result set. With no rows the result is an empty
			// string, and a DBNull first cell also gives an empty string through ToString.
			if(dsData.Tables[0].Rows.Count<=0)
			{
				return string.Empty;
			}
			else
			{
				return dsData.Tables[0].Rows[0][0].ToString();
			}			
		}

		
		/// <summary>
		///  应在进行数据库操作之先调用打开数据库连接
		/// </summary>
		/// <returns></returns>
		public override void Open()
		{
			// Opens only when the state is not already Open, so repeated calls do not throw.
			if(m_Connection.State.ToString().ToUpper()!="OPEN")
			    m_Connection.Open();
		}

		/// <summary>
		///  数据库事务处理返回处理
		///  1、该方法在BeginTrans中有提到。
		/// </summary>
		/// <param></param>
		/// <returns></returns>
		public override void RollbackTrans()
		{
			m_Trans.Rollback();
			m_bTrans	= false;
            Close();
		}


		
		/// <summary>
		///  批量修改DataSet值
		/// </summary>
		/// <param name='argHashTable'>Hashtable包括sql语句、表名</param>
		/// <param name='argDataSet'>DataSet数据集</param>
		/// <returns></returns>
		public override void Update(Hashtable argHashTable,DataSet argDataSet)
		{
			string								strSql			= string.Empty;
			string								strDataTable	= string.Empty;
			
			
			foreach(DictionaryEntry de in argHashTable)
			{				
				if(de.Key.ToString().Trim()==""||de.Value.ToString().Trim()=="")
				{
					continue;
				}					            
				strDataTable		= de.Key.ToString();
				strSql				= de.Value.ToString();
				
				Update(strSql,strDataTable,argDataSet);
			}
			return;			
		}

		/// <summary>
		///  修改一个DataSet的值
		/// </summary>
		/// <param name="argSql"></param>
		/// <param name="argDataTable"> 表名称，此处和其它带有DataSet参数的Api函数一样，正确的传值尤关重要。</param>
		/// <param name="argDataSet"></param>
		/// <returns></returns>
		public override void Update(string argSql,string argDataTable,DataSet argDataSet)
		{
			// The select SQL must return the table's key column, because OleDbCommandBuilder
			// derives the INSERT, UPDATE and DELETE commands from it.
			OleDbDataAdapter				sda			= new OleDbDataAdapter(argSql,m_Connection);
			
            if (m_bTrans)
            {
                sda.SelectCommand.Transaction = m_Trans;
            }

			// Creating the builder attaches it to sda. That is why it is never referenced again.
			OleDbCommandBuilder				scb			= new OleDbCommandBuilder(sda);
 
			// Sends each row of the named table according to its RowState. The table name must
			// match the one used to fill the DataSet, or no rows are found.
			sda.Update(argDataSet,argDataTable);
		}

		public override void AddToDBLog(string sSQL,string sErrorMsg,string sErrType, string sPage)
		{
        }

		#endregion		

		
		#region 属性

		/// <summary>
		/// 数据库返回数据库连接
		/// </summary>
		public override IDbConnection Connection
		{
			// Exposes the same connection that Open and Close act on, so a caller's changes to it
			// affect those methods.
			get{
				return m_Connection;
			}
		}
		#endregion
    }
}
