// Stand-in for the remote DORRILIN server (see DorrilinServer.cs): a .NET Remoting host on loopback.
//   mono bin/DorrilinRemoting.exe <database folder> [tcp port] [http port] [--older]
// serves tcp://127.0.0.1:<tcp port>/dorrilin.rem and http://127.0.0.1:<http port>/dialogup/dorrilin.rem
// (ports 18410 and 18411 by default) until Enter or end of input.
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;

namespace DorrilinRemoting
{
    public static class Program
    {
        public const int DefaultTcpPort = 18410;
        public const int DefaultHttpPort = 18411;

        /// <summary>Serves a DORRILIN server over the databases in the folder on the given loopback ports (0: none).</summary>
        public static DorrilinServer Start(string dbDirectory, int tcpPort, int httpPort, bool olderVersion)
        {
            var server = new DorrilinServer(dbDirectory, olderVersion);
            if (tcpPort > 0)
                ChannelServices.RegisterChannel(new TcpChannel(properties("tcp" + tcpPort, tcpPort), null, null), false);
            if (httpPort > 0)
                ChannelServices.RegisterChannel(new HttpChannel(properties("http" + httpPort, httpPort), null, null), false);
            RemotingServices.Marshal(server, "dorrilin.rem");
            RemotingServices.Marshal(server, "dialogup/dorrilin.rem");
            return server;
        }

        private static IDictionary properties(string name, int port)
        {
            IDictionary p = new Hashtable();
            p["name"] = name;
            p["port"] = port;
            p["bindTo"] = "127.0.0.1";
            return p;
        }

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: DorrilinRemoting <database folder> [tcp port] [http port] [--older]");
                return 2;
            }
            int tcpPort = args.Length > 1 && args[1] != "--older" ? int.Parse(args[1]) : DefaultTcpPort;
            int httpPort = args.Length > 2 && args[2] != "--older" ? int.Parse(args[2]) : DefaultHttpPort;
            bool older = Array.IndexOf(args, "--older") >= 0;
            Start(args[0], tcpPort, httpPort, older);
            Console.WriteLine("DORRILIN server on tcp://127.0.0.1:{0}/dorrilin.rem and http://127.0.0.1:{1}/dialogup/dorrilin.rem", tcpPort, httpPort);
            if (Console.In.ReadLine() == null)
                Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
