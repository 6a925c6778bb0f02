/*
 * stubs/Home's start: the stand-in for the cloud service and the devices. Options: --port (HTTP
 * port on 127.0.0.1, default 8480), --data (the home's data file, default home.json beside the
 * program), --expires and --interval (the sign-in's lifetime and poll interval in seconds,
 * default 600 and 5). A line `motion <id> on` or `motion <id> off` on standard input makes that
 * sensor report motion.
 */
using System;
using System.IO;
using System.Threading;

namespace Home
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string Option(string name, string fallback)
            {
                var at = Array.IndexOf(args, name);
                return at >= 0 && at + 1 < args.Length ? args[at + 1] : fallback;
            }

            var home = new HomeServer(
                Option("--data", Path.Combine(AppContext.BaseDirectory, "home.json")),
                int.Parse(Option("--port", "8480")),
                int.Parse(Option("--expires", "600")),
                int.Parse(Option("--interval", "5")));
            home.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 3 && words[0] == "motion" && home.Devices.ContainsKey(words[1]))
                {
                    home.SetMotion(words[1], words[2] == "on");
                }
                else if (words.Length > 0)
                {
                    Console.WriteLine("Home: type  motion <id> on  or  motion <id> off");
                }
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
