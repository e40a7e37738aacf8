// Stand-in for the Silverlight browser plug-in that hosts TestBatchInput: starts the app, then reads one user
// action per line from standard input and prints the grid after each; end of input unloads the page and exits.
using System;
using SilverlightStandIn;

namespace PluginHostConsole
{
    public static class Program
    {
        public static void Main()
        {
            PluginHost host = PluginHost.Start(new TestBatchInput.App());
            Console.Write(host.Render());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                Console.Write(host.Do(line));
            }
            host.Close();
            Console.WriteLine("Exit");
        }
    }
}
