// The host's part of the engine's player: makes the first scene's object and runs frames (see README.md).
// Scenes are engine assets and are not built here: a level the program asks for is reported, not loaded.
using System;
using KingdomsClient;
using UnityEngine;
using UnityEngine.Internal;

namespace Host
{
    static class Program
    {
        const int MaxFrames = 300;

        static int Main(string[] args)
        {
            // The first scene: its persistent object with the Client component (woken as it is added).
            GameObject clientObject = new GameObject("Client");
            clientObject.AddComponent<Client>();

            int levelsReported = 0;
            int resourcesReported = 0;
            int frame = 0;
            while (frame < MaxFrames && levelsReported == 0 && !Player.QuitRequested)
            {
                Player.Step();
                frame++;

                for (; resourcesReported < Player.ResourceRequests.Count; resourcesReported++)
                {
                    Console.WriteLine("frame " + frame + ": resource " + Player.ResourceRequests[resourcesReported]);
                }

                for (; levelsReported < Player.LevelRequests.Count; levelsReported++)
                {
                    Console.WriteLine("frame " + frame + ": level " + Player.LevelRequests[levelsReported]);
                }
            }

            Player.Quit();
            Console.WriteLine("Host: stopped after " + frame + " frame(s), " + levelsReported + " level(s) asked for");
            return 0;
        }
    }
}
