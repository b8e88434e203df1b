// Runs the start: loads "Start", runs frames at 30 per second, takes one command per line from standard input.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine.StandIn;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
            // A background reader thread fills the queue, so the frame loop never blocks on input.
            // Because it is a background thread, it does not keep the process alive.
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    lines.Enqueue(line);
                }
                // At the end of input a quit command is queued, so the loop below still ends.
                lines.Enqueue("quit");
            }) { IsBackground = true }.Start();
            Start.Setup();
            Console.WriteLine(Start.Usage);
            while (!Host.QuitRequested)
            {
                string line;
                if (lines.TryDequeue(out line))
                {
                    Console.Write(Start.Command(line));
                }
                else
                {
                    // When no command is waiting, one frame of about 1/30 s runs, so commands only
                    // ever run between frames.
                    Start.Frames(0);
                }
            }
            return 0;
        }
    }
}
