/*
 * The example's start: places the modules of program.txt (or of the file named as the first
 * argument), starts them, then turns each typed line <instance> <SIGNAL> <value> into an input
 * change and prints each output change as <instance> <SIGNAL> = <value>.
 */
using System;
using System.IO;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var program = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "program.txt");
            var host = new Host(File.ReadAllLines(program), Console.WriteLine);
            host.Start();
            Console.WriteLine("Started: type <instance> <SIGNAL> <value>, e.g. gateway ENABLE 1");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length > 0 && !host.Input(line))
                {
                    Console.WriteLine("No such input: {0}", line);
                }
            }
        }
    }
}
