// Stand-in host for the remote servers that can't be had here: starts every ILoopbackService
// (or those named) on 127.0.0.1, each on its own port, until the input ends or Enter is pressed.
//   mono bin/LoopbackServers.exe [name[=port]]...
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace LoopbackServers
{
    public static class Program
    {
        public static IEnumerable<ILoopbackService> All() =>
            typeof(Program).Assembly.GetTypes()
                .Where(t => typeof(ILoopbackService).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (ILoopbackService)Activator.CreateInstance(t));

        public static int Main(string[] args)
        {
            var wanted = args.Select(a => a.Split('=')).ToDictionary(a => a[0], a => a.Length > 1 ? int.Parse(a[1]) : 0, StringComparer.OrdinalIgnoreCase);
            foreach (var service in All())
            {
                if (wanted.Count > 0 && !wanted.ContainsKey(service.Name))
                    continue;
                int port = wanted.TryGetValue(service.Name, out var p) && p > 0 ? p : service.DefaultPort;
                service.Start(port);
                Console.WriteLine(service.Name + " on 127.0.0.1:" + port);
            }
            if (Console.In.Read() < 0)
                Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
