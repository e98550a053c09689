using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

// Starts Wordsearch on the engine stand-in, runs about 30 frames a second and redraws the screen when it changes.
// The setting SCREEN_SIZE (such as 1080x1920, a phone's portrait size, the default) is the screen's resolution.
string[] size = (Environment.GetEnvironmentVariable("SCREEN_SIZE") ?? "1080x1920").Split('x');
// A SCREEN_SIZE without an x, or with a side that is not a whole number, throws here.
Game.Start(int.Parse(size[0]), int.Parse(size[1]));

var commands = new ConcurrentQueue<string>();
bool ended = false;
new Thread(() =>
{
    string line;

    while ((line = Console.ReadLine()) != null)
    {
        commands.Enqueue(line);
    }

    ended = true;
}) { IsBackground = true }.Start();

var clock = Stopwatch.StartNew();
double last = 0;
string shown = null;

while (true)
{
    double now = clock.Elapsed.TotalSeconds;
    Game.Frame((float)(now - last));
    last = now;
    string screen = Game.Draw();

    if (screen != shown)
    {
        Console.WriteLine(Environment.NewLine + screen);
        shown = screen;
    }

    // Ends only once input has closed and the queue is empty, so the last command's result goes
    // through one more frame and draw first.
    if (ended && commands.IsEmpty)
    {
        return;
    }

    while (commands.TryDequeue(out string command))
    {
        if (!Game.Command(command))
        {
            return;
        }
    }

    Thread.Sleep(33);
}
