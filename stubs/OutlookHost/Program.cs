// Stand-in for Outlook as the program that loads the add-in: starts it through Host and reads
// typed commands from standard input, one a line; answers go to standard output, trace to
// standard error.
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace OutlookHost
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Trace.Listeners.Add(new ConsoleTraceListener(true));
            Host host = Host.Start();
            Console.WriteLine("ready");
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    if (line.Trim().Length > 0)
                        Console.WriteLine(host.Send(line));
                }
                Console.WriteLine(host.Send("quit"));
            }) { IsBackground = true };
            reader.Start();
            Application.Run();
            Trace.Listeners.Clear();
        }
    }
}
