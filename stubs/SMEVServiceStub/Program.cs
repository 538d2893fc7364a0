// Starts the SMEV file service stand-in (see SMEVFileServiceStub.cs) until Enter is pressed.
using System;

namespace IS.DaldeNia.Stubs
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: SMEVServiceStub.exe <port> <folder> [version] [certificate date] [session id]");
                return 2;
            }
            var address = "http://127.0.0.1:" + args[0] + "/SMEVService.svc";
            var host = SMEVFileServiceStub.Start(address, args[1], args.Length > 2 ? args[2] : "1.0",
                args.Length > 3 ? args[3] : null, args.Length > 4 ? Guid.Parse(args[4]) : (Guid?)null);
            Console.WriteLine("SMEV file service stand-in at " + address + "; Enter stops it.");
            Console.ReadLine();
            host.Close();
            return 0;
        }
    }
}
