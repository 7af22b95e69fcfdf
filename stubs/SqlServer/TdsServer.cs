// Stand-in for SQL Server. It listens on 127.0.0.1 and speaks the part of TDS 7.4 that Mono's
// System.Data.SqlClient uses: PRELOGIN and LOGIN7, SQL batches, RPC sp_executesql, transaction
// manager requests, SET FMTONLY and SET NO_BROWSETABLE (with TABNAME and COLINFO), errors and the
// pool's connection reset. Every statement goes to SQLite (Mono.Data.Sqlite) in one database file,
// on one SQLite connection per client connection; the results are what SQLite computes.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public class TdsServer
    {
        readonly string m_DbFile;
        TcpListener m_Listener;

        public TdsServer(string argDbFile)
        {
            m_DbFile = argDbFile;
        }

        public int Port
        {
            get { return ((IPEndPoint)m_Listener.LocalEndpoint).Port; }
        }

        /// <summary>Listens on 127.0.0.1 (port 0: a free one) and serves each client on a thread of its own.</summary>
        public void Start(int argPort)
        {
            m_Listener = new TcpListener(IPAddress.Loopback, argPort);
            m_Listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = m_Listener.AcceptTcpClient();
                    new Thread(() => new Session(client, m_DbFile).Run()) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }
    }

    /// <summary>One client connection with its SQLite connection.</summary>
    class Session
    {
        const byte SqlBatch = 0x01, Rpc = 0x03, Attention = 0x06, TransactionManager = 0x0E, Login7 = 0x10, PreLogin = 0x12;
        const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        const ushort DoneMore = 0x01, DoneCount = 0x10, DoneAttention = 0x20;
        internal const ushort DoneError = 0x02;
        const int MaxPacket = 4096;
        internal static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        const string Option = @"\s*SET\s+(FMTONLY|NO_BROWSETABLE)\s+(ON|OFF)\s*;?";
        static readonly Regex OptionsBefore = new Regex("^(" + Option + ")*", RegexOptions.IgnoreCase);
        static readonly Regex OptionsAfter = new Regex("(" + Option + @")*\s*$", RegexOptions.IgnoreCase);
        static readonly Regex SetOption = new Regex(Option, RegexOptions.IgnoreCase);

        readonly TcpClient m_Client;
        readonly Stream m_Stream;
        readonly SqliteConnection m_Db;
        bool m_FmtOnly, m_Browse, m_InTrans;
        long m_TransId;

        public Session(TcpClient argClient, string argDbFile)
        {
            m_Client = argClient;
            m_Stream = argClient.GetStream();
            m_Db = new SqliteConnection("Data Source=" + argDbFile);
        }

        public void Run()
        {
            try
            {
                m_Db.Open();
                byte type, status;
                byte[] msg;
                while ((msg = ReadMessage(out type, out status)) != null)
                {
                    if ((status & 0x18) != 0)
                        Reset((status & 0x08) != 0);
                    Send(Answer(type, msg));
                }
            }
            catch (Exception)
            {
                // the client went away, or sent what this stand-in can't read: drop the connection
            }
            finally
            {
                m_Db.Dispose();
                m_Client.Close();
            }
        }

        /// <summary>The pool's connection reset: SET options back to off, and an open transaction rolled back unless told to keep it.</summary>
        void Reset(bool argRollback)
        {
            // Only the two tracked SET options and the open transaction are reset in this stub,
            // while SQL Server's connection reset also clears the rest of the session state, such
            // as temporary tables and other SET options.
            m_FmtOnly = m_Browse = false;
            if (argRollback && m_InTrans)
            {
                Exec("ROLLBACK");
                m_InTrans = false;
            }
        }

        Tokens Answer(byte argType, byte[] argMsg)
        {
            Tokens t = new Tokens();
            switch (argType)
            {
                case PreLogin:
                    // VERSION, ENCRYPTION = not supported, INSTOPT, MARS off
                    t.Bytes(0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF);
                    t.Bytes(15, 0, 0x07, 0xD0, 0, 0, 0x02, 0x00, 0x00);
                    return t;
                // Any login is accepted here without checking the user or password, unlike SQL
                // Server, which rejects a bad login with an error.
                case Login7:
                    t.EnvChange(7, Collation, new byte[0]);
                    t.Sized(0xAD, () =>
                    {
                        t.Bytes(0x01, 0x74, 0x00, 0x00, 0x04);
                        t.BVarChar("SQL Server stand-in");
                        t.Bytes(15, 0, 0x07, 0xD0);
                    });
                    t.Done(Done, 0, 0);
                    return t;
                case SqlBatch:
                    // SqlClient wraps a KeyInfo or SchemaOnly query in SET options before and after it
                    string sql = Encoding.Unicode.GetString(argMsg, HeadersLength(argMsg), argMsg.Length - HeadersLength(argMsg));
                    Match before = OptionsBefore.Match(sql);
                    Match after = OptionsAfter.Match(sql, before.Length);
                    SetOptions(before.Value);
                    sql = sql.Substring(before.Length, after.Index - before.Length);
                    if (sql.Trim().Length > 0)
                        t = Execute(sql, new List<SqliteParameter>(), Done);
                    else
                        t.Done(Done, 0, 0);
                    SetOptions(after.Value);
                    return t;
                case Rpc:
                    t = ExecuteRpc(Body(argMsg));
                    t.Done(DoneProc, 0, 0);
                    return t;
                case TransactionManager:
                    return Transaction(Body(argMsg).ReadUInt16());
                case Attention:
                    t.Done(Done, DoneAttention, 0);
                    return t;
                default:
                    return Tokens.Failure(Done, "packet type 0x" + argType.ToString("X2") + " is not supported");
            }
        }

        void SetOptions(string argOptions)
        {
            foreach (Match m in SetOption.Matches(argOptions))
            {
                bool on = m.Groups[2].Value.ToUpperInvariant() == "ON";
                if (m.Groups[1].Value.ToUpperInvariant() == "FMTONLY") m_FmtOnly = on; else m_Browse = on;
            }
        }

        /// <summary>Transaction manager request: 5 begin, 7 commit, 8 rollback.</summary>
        Tokens Transaction(ushort argRequest)
        {
            Tokens t = new Tokens();
            try
            {
                // Only the begin, commit and rollback requests are handled in this stub; other
                // transaction manager requests that SQL Server accepts, such as saving a
                // savepoint, come back as an error.
                if (argRequest == 5)
                {
                    Exec("BEGIN");
                    m_InTrans = true;
                    t.EnvChange(8, BitConverter.GetBytes(++m_TransId), new byte[0]);
                }
                else if (argRequest == 7 || argRequest == 8)
                {
                    Exec(argRequest == 7 ? "COMMIT" : "ROLLBACK");
                    m_InTrans = false;
                    t.EnvChange((byte)(argRequest == 7 ? 9 : 10), new byte[0], BitConverter.GetBytes(m_TransId));
                }
                else
                    throw new NotSupportedException("transaction request " + argRequest + " is not supported");
                t.Done(Done, 0, 0);
            }
            catch (Exception ex)
            {
                t = Tokens.Failure(Done, ex.Message);
            }
            return t;
        }

        /// <summary>RPC sp_executesql: the statement, its declarations, then the named parameters.</summary>
        Tokens ExecuteRpc(BinaryReader argBody)
        {
            ushort nameLength = argBody.ReadUInt16();
            bool executeSql = nameLength == 0xFFFF ? argBody.ReadUInt16() == 10 : ReadChars(argBody, nameLength).ToLowerInvariant() == "sp_executesql";
            argBody.ReadUInt16();
            string sql = null;
            List<SqliteParameter> parameters = new List<SqliteParameter>();
            try
            {
                // Any other procedure named in the RPC fails here, whereas SQL Server would run
                // it.
                if (!executeSql)
                    throw new NotSupportedException("only sp_executesql is supported");
                for (int i = 0; argBody.BaseStream.Position < argBody.BaseStream.Length; i++)
                {
                    string name = ReadChars(argBody, argBody.ReadByte());
                    argBody.ReadByte();
                    object value = ReadValue(argBody);
                    // The second parameter, the declarations string, is read and dropped, so each
                    // parameter reaches SQLite typed by its value alone rather than by its
                    // declared SQL type as in SQL Server.
                    if (i == 0)
                        sql = (string)value;
                    else if (i > 1)
                        parameters.Add(new SqliteParameter(name, value));
                }
            }
            catch (Exception ex)
            {
                return Tokens.Failure(DoneInProc, ex.Message);
            }
            return Execute(sql, parameters, DoneInProc);
        }

        /// <summary>Runs a batch in SQLite and answers each result set, then the count of changed rows.</summary>
        Tokens Execute(string argSql, List<SqliteParameter> argParameters, byte argDone)
        {
            Tokens t = new Tokens();
            try
            {
                using (SqliteCommand cmd = new SqliteCommand(argSql, m_Db))
                {
                    cmd.Parameters.AddRange(argParameters.ToArray());
                    CommandBehavior behavior = (m_FmtOnly ? CommandBehavior.SchemaOnly : 0) | (m_Browse ? CommandBehavior.KeyInfo : 0);
                    using (SqliteDataReader reader = cmd.ExecuteReader(behavior))
                    {
                        if (reader.FieldCount > 0)
                            do
                                WriteResult(t, reader, argDone);
                            while (reader.NextResult());
                        reader.Close();
                        t.Done(argDone, reader.RecordsAffected >= 0 ? DoneCount : (ushort)0, Math.Max(reader.RecordsAffected, 0));
                    }
                }
            }
            catch (Exception ex)
            {
                t = Tokens.Failure(argDone, ex.Message);
            }
            return t;
        }

        /// <summary>COLMETADATA, in browse mode TABNAME and COLINFO, then the rows and a DONE.</summary>
        void WriteResult(Tokens t, SqliteDataReader argReader, byte argDone)
        {
            int n = argReader.VisibleFieldCount;
            List<object[]> rows = new List<object[]>();
            while (argReader.Read())
            {
                object[] row = new object[n];
                for (int i = 0; i < n; i++)
                    row[i] = argReader.GetValue(i);
                rows.Add(row);
            }
            // Every column goes out as int, bigint, bit, float or nvarchar, picked from SQLite's
            // declared type name or from the first value. SQL Server sends each column's own type,
            // so a datetime or decimal column arrives here as text.
            char[] kinds = new char[n];
            for (int i = 0; i < n; i++)
            {
                kinds[i] = Kind(argReader.GetDataTypeName(i), rows.Count > 0 ? rows[0][i] : null);
                if (kinds[i] == 's' && rows.Exists(r => r[i] is string && ((string)r[i]).Length > 4000))
                    kinds[i] = 'm';
            }

            t.Byte(0x81);
            t.UShort((ushort)n);
            for (int i = 0; i < n; i++)
            {
                t.Int(0);
                t.UShort(0x0009);   // nullable, updatable unknown (as SqlClient reads it: not read-only)
                t.TypeInfo(kinds[i]);
                t.BVarChar(argReader.GetName(i));
            }
            if (m_Browse)
                WriteBrowseInfo(t, argReader.GetSchemaTable(), n);
            foreach (object[] row in rows)
            {
                t.Byte(0xD1);
                for (int i = 0; i < n; i++)
                    t.Value(kinds[i], row[i]);
            }
            t.Done(argDone, DoneMore, 0);
        }

        /// <summary>TABNAME (one-part names) and COLINFO (table, key, expression, base column name) from SQLite's KeyInfo schema.</summary>
        static void WriteBrowseInfo(Tokens t, DataTable argSchema, int argColumns)
        {
            List<string> tables = new List<string>();
            foreach (DataRow row in argSchema.Rows)
            {
                string table = row["BaseTableName"] as string;
                if (!string.IsNullOrEmpty(table) && !tables.Contains(table))
                    tables.Add(table);
            }
            t.Sized(0xA4, () =>
            {
                foreach (string table in tables)
                {
                    t.Byte(1);
                    t.UShort((ushort)table.Length);
                    t.Chars(table);
                }
            });
            t.Sized(0xA5, () =>
            {
                for (int i = 0; i < argColumns; i++)
                {
                    DataRow row = argSchema.Rows[i];
                    string baseColumn = row["BaseColumnName"] as string;
                    int table = tables.IndexOf(row["BaseTableName"] as string) + 1;
                    byte status = (byte)((table == 0 ? 0x04 : 0) | (Equals(row["IsKey"], true) ? 0x08 : 0));
                    bool differentName = !string.IsNullOrEmpty(baseColumn) && baseColumn != (string)row["ColumnName"];
                    t.Bytes((byte)(i + 1), (byte)table, (byte)(status | (differentName ? 0x20 : 0)));
                    if (differentName)
                        t.BVarChar(baseColumn);
                }
            });
        }

        /// <summary>
        /// i int, l bigint, b bit, f float, s nvarchar(4000); by the declared type, or where there is none by the
        /// first value.
        /// </summary>
        static char Kind(string argDeclared, object argFirst)
        {
            string d = (argDeclared ?? "").ToUpperInvariant();
            if (d.Length == 0)
                return argFirst is long ? 'l' : argFirst is double ? 'f' : 's';
            if (d.Contains("BIGINT")) return 'l';
            if (d.Contains("INT")) return 'i';
            if (d.Contains("BIT") || d.Contains("BOOL")) return 'b';
            if (d.Contains("FLOA") || d.Contains("REAL") || d.Contains("DOUB")) return 'f';
            return 's';
        }

        /// <summary>A parameter's TYPE_INFO and value: INTN, BITN, FLTN or NVARCHAR (PLP when long).</summary>
        static object ReadValue(BinaryReader r)
        {
            byte type = r.ReadByte();
            if (type == 0x26 || type == 0x68 || type == 0x6D)
            {
                r.ReadByte();
                byte[] b = r.ReadBytes(r.ReadByte());
                if (b.Length == 0) return DBNull.Value;
                if (type == 0x68) return b[0] != 0;
                if (type == 0x6D) return b.Length == 4 ? BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                return b.Length == 1 ? b[0] : b.Length == 2 ? BitConverter.ToInt16(b, 0) : b.Length == 4 ? BitConverter.ToInt32(b, 0) : BitConverter.ToInt64(b, 0);
            }
            if (type != 0xE7)
                throw new NotSupportedException("parameter type 0x" + type.ToString("X2") + " is not supported");
            ushort max = r.ReadUInt16();
            r.ReadBytes(5);
            if (max != 0xFFFF)
            {
                ushort length = r.ReadUInt16();
                return length == 0xFFFF ? (object)DBNull.Value : Encoding.Unicode.GetString(r.ReadBytes(length));
            }
            if (r.ReadUInt64() == ulong.MaxValue)
                return DBNull.Value;
            MemoryStream data = new MemoryStream();
            for (int chunk = r.ReadInt32(); chunk != 0; chunk = r.ReadInt32())
                data.Write(r.ReadBytes(chunk), 0, chunk);
            return Encoding.Unicode.GetString(data.ToArray());
        }

        void Exec(string argSql)
        {
            using (SqliteCommand cmd = new SqliteCommand(argSql, m_Db))
                cmd.ExecuteNonQuery();
        }

        static string ReadChars(BinaryReader r, int argCount)
        {
            return Encoding.Unicode.GetString(r.ReadBytes(argCount * 2));
        }

        /// <summary>Length of ALL_HEADERS at the start of a batch, RPC or transaction request.</summary>
        static int HeadersLength(byte[] argMsg)
        {
            return BitConverter.ToInt32(argMsg, 0);
        }

        static BinaryReader Body(byte[] argMsg)
        {
            return new BinaryReader(new MemoryStream(argMsg, HeadersLength(argMsg), argMsg.Length - HeadersLength(argMsg)));
        }

        /// <summary>One client message, its packets joined; null when the client has gone.</summary>
        byte[] ReadMessage(out byte argType, out byte argStatus)
        {
            MemoryStream msg = new MemoryStream();
            byte[] header = new byte[8];
            argType = argStatus = 0;
            bool first = true;
            while (true)
            {
                if (!ReadFully(header))
                    return null;
                if (first)
                {
                    argType = header[0];
                    argStatus = header[1];
                    first = false;
                }
                byte[] payload = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadFully(payload))
                    return null;
                msg.Write(payload, 0, payload.Length);
                if ((header[1] & 0x01) != 0)
                    return msg.ToArray();
            }
        }

        bool ReadFully(byte[] argBuffer)
        {
            for (int read = 0, n; read < argBuffer.Length; read += n)
                if ((n = m_Stream.Read(argBuffer, read, argBuffer.Length - read)) == 0)
                    return false;
            return true;
        }

        /// <summary>Sends the tokens as tabular result packets of at most MaxPacket bytes.</summary>
        void Send(Tokens argTokens)
        {
            byte[] data = argTokens.ToArray();
            byte packetId = 1;
            int offset = 0;
            do
            {
                int size = Math.Min(MaxPacket - 8, data.Length - offset);
                bool last = offset + size == data.Length;
                byte[] packet = new byte[size + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                packet[6] = packetId++;
                Buffer.BlockCopy(data, offset, packet, 8, size);
                m_Stream.Write(packet, 0, packet.Length);
                offset += size;
            } while (offset < data.Length);
        }
    }

    /// <summary>A reply's token stream, little-endian.</summary>
    class Tokens
    {
        readonly MemoryStream m_Data = new MemoryStream();
        readonly BinaryWriter m_Writer;

        public Tokens()
        {
            m_Writer = new BinaryWriter(m_Data);
        }

        public byte[] ToArray()
        {
            m_Writer.Flush();
            return m_Data.ToArray();
        }

        public void Byte(byte argValue) { m_Writer.Write(argValue); }
        public void Bytes(params byte[] argValues) { m_Writer.Write(argValues); }
        public void UShort(ushort argValue) { m_Writer.Write(argValue); }
        public void Int(int argValue) { m_Writer.Write(argValue); }
        public void Chars(string argValue) { m_Writer.Write(Encoding.Unicode.GetBytes(argValue)); }

        public void BVarChar(string argValue)
        {
            Byte((byte)argValue.Length);
            Chars(argValue);
        }

        /// <summary>A token whose USHORT length covers what argBody writes.</summary>
        public void Sized(byte argToken, Action argBody)
        {
            Byte(argToken);
            m_Writer.Flush();
            long at = m_Data.Position;
            UShort(0);
            argBody();
            m_Writer.Flush();
            long end = m_Data.Position;
            m_Data.Position = at;
            UShort((ushort)(end - at - 2));
            m_Writer.Flush();
            m_Data.Position = end;
        }

        public void Done(byte argToken, ushort argStatus, long argCount)
        {
            Byte(argToken);
            UShort(argStatus);
            UShort(0);
            m_Writer.Write(argCount);
        }

        public void EnvChange(byte argType, byte[] argNew, byte[] argOld)
        {
            Sized(0xE3, () =>
            {
                Byte(argType);
                Byte((byte)argNew.Length);
                Bytes(argNew);
                Byte((byte)argOld.Length);
                Bytes(argOld);
            });
        }

        /// <summary>A reply of one ERROR and a DONE that marks the error.</summary>
        public static Tokens Failure(byte argDone, string argMessage)
        {
            Tokens t = new Tokens();
            t.Error(argMessage);
            t.Done(argDone, Session.DoneError, 0);
            return t;
        }

        public void Error(string argMessage)
        {
            Sized(0xAA, () =>
            {
                // Every error carries the same number, severity and state whatever SQLite
                // reported, unlike SQL Server, whose errors each have their own number, so a
                // caller cannot tell errors apart by number here.
                Int(50000);
                Bytes(1, 16);
                UShort((ushort)argMessage.Length);
                Chars(argMessage);
                BVarChar("stand-in");
                BVarChar("");
                Int(1);
            });
        }

        public void TypeInfo(char argKind)
        {
            switch (argKind)
            {
                case 'i': Bytes(0x26, 4); break;
                case 'l': Bytes(0x26, 8); break;
                case 'b': Bytes(0x68, 1); break;
                case 'f': Bytes(0x6D, 8); break;
                default:
                    Byte(0xE7);
                    UShort(argKind == 'm' ? (ushort)0xFFFF : (ushort)8000);
                    Bytes(Session.Collation);
                    break;
            }
        }

        public void Value(char argKind, object argValue)
        {
            bool isNull = argValue == null || argValue is DBNull;
            switch (argKind)
            {
                case 'i':
                    if (isNull) Byte(0); else { Byte(4); Int(Convert.ToInt32(argValue, CultureInfo.InvariantCulture)); }
                    break;
                case 'l':
                    if (isNull) Byte(0); else { Byte(8); m_Writer.Write(Convert.ToInt64(argValue, CultureInfo.InvariantCulture)); }
                    break;
                case 'b':
                    if (isNull) Byte(0); else Bytes(1, (byte)(Convert.ToBoolean(argValue, CultureInfo.InvariantCulture) ? 1 : 0));
                    break;
                case 'f':
                    if (isNull) Byte(0); else { Byte(8); m_Writer.Write(Convert.ToDouble(argValue, CultureInfo.InvariantCulture)); }
                    break;
                case 's':
                    if (isNull) { UShort(0xFFFF); break; }
                    byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(argValue, CultureInfo.InvariantCulture));
                    UShort((ushort)text.Length);
                    Bytes(text);
                    break;
                default:
                    if (isNull) { m_Writer.Write(ulong.MaxValue); break; }
                    byte[] plp = Encoding.Unicode.GetBytes(Convert.ToString(argValue, CultureInfo.InvariantCulture));
                    m_Writer.Write((ulong)plp.Length);
                    if (plp.Length > 0)
                    {
                        Int(plp.Length);
                        Bytes(plp);
                    }
                    Int(0);
                    break;
            }
        }
    }
}
