// Stand-in servers for the game's login, sign-in, realm and battle servers (not the real servers): see README.md.
using System;

namespace Servers
{
    static class Program
    {
        static int Main(string[] args)
        {
            Console.WriteLine("usage: Servers (the stand-in servers are not written yet)");
            return 0;
        }
    }
}
