// The host's part of the engine's player: makes the first scene's object and runs frames (see README.md).
using System;

namespace Host
{
    static class Program
    {
        static int Main(string[] args)
        {
            Console.WriteLine("Host: the first scene's Client is not in the build yet");
            return 0;
        }
    }
}
