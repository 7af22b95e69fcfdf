// Stand-in for SQL Server (see TdsServer.cs).
// Usage: mono SqlServer.exe PORT DATABASE-FILE [SQL-FILE ...]; the SQL files are run into the database first.
using System;
using System.IO;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: SqlServer.exe PORT DATABASE-FILE [SQL-FILE ...]");
                Environment.Exit(2);
            }
            for (int i = 2; i < args.Length; i++)
                using (SqliteConnection db = new SqliteConnection("Data Source=" + args[1]))
                {
                    db.Open();
                    new SqliteCommand(File.ReadAllText(args[i]), db).ExecuteNonQuery();
                }
            TdsServer server = new TdsServer(args[1]);
            server.Start(int.Parse(args[0]));
            Console.WriteLine("SQL Server stand-in on 127.0.0.1," + server.Port + ", database " + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
