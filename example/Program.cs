// The host, a stand-in for Unity's player: it loads Splash, then runs the frames and carries out one typed command a line between them.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

static class Program
{
    static void Main()
    {
        Host.Start("Splash");
        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        while (!Application.isQuitting)
        {
            string line;
            if (lines.TryTake(out line)) Host.Do(line);
            else if (lines.IsCompleted) Application.Quit();
            else Host.Wait(0);
        }
        Environment.Exit(0);
    }
}
