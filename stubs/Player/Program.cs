// Stand-in for the Unity player: it makes the Bootstrap object, as the first scene would, and runs
// frames until the application quits. Ctrl+C asks the application to quit, as closing the window
// does.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace CardCreator.Player
{
    public static class Program
    {
        private static volatile bool quitAsked;

        public static void Main(string[] args)
        {
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                quitAsked = true;
            };

            new GameObject("Bootstrap").AddComponent<Bootstrap>();

            Stopwatch clock = Stopwatch.StartNew();
            double last = 0;
            while (!EngineLoop.HasQuit)
            {
                // The quit request is handed over to the frame loop's thread.
                if (quitAsked)
                {
                    quitAsked = false;
                    Application.Quit();
                    if (EngineLoop.HasQuit)
                    {
                        break;
                    }
                }
                double now = clock.Elapsed.TotalSeconds;
                EngineLoop.RunFrame((float)(now - last));
                last = now;
                Thread.Sleep(16);
            }
        }
    }
}
