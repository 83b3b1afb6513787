// Stand-in for the web server: a console that opens an applet and reads one user action a line.
using System;
using System.Linq;
using Welririx.UI.Web;

namespace Welririx.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: WelririxHost.exe DATABASE_FILE ACCESS_IDS(2201,2206,...) APPLET_TYPE_NAME");
                return 2;
            }
            AppletHost host = new AppletHost(args[0], args[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse));
            host.Open(args[2]);
            Console.Write(host.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                Console.Write(host.Do(line));
                if (line.Trim() == "quit")
                    break;
            }
            return 0;
        }
    }
}
