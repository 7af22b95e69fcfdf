// Stand-in for SQL Server (see TdsServer.cs). Usage: mono SqlServer.exe PORT DATABASE-FILE
using System;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: SqlServer.exe PORT DATABASE-FILE");
                Environment.Exit(2);
            }
            TdsServer server = new TdsServer(args[1]);
            server.Start(int.Parse(args[0]));
            Console.WriteLine("SQL Server stand-in on 127.0.0.1," + server.Port + ", database " + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
