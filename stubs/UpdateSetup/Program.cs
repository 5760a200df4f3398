// Stand-in for the maker's update installer: writes the arguments it was started with to
// args.txt beside itself and exits.
using System;
using System.IO;
using System.Reflection;

namespace UpdateSetup
{
    static class Program
    {
        static void Main(string[] args)
        {
            string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            File.WriteAllText(Path.Combine(dir, "args.txt"), string.Join(" ", args));
        }
    }
}
