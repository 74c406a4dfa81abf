// Stand-in for Awesome.Iiko's ViewSession.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Awesome.Iiko.ViewSession;

public static class ViewSession
{
    private static BlockingCollection<Action> queue;
    private static Thread thread;

    public static void Initialize()
    {
        queue = new BlockingCollection<Action>();
        thread = new Thread(() => { foreach (var action in queue.GetConsumingEnumerable()) action(); }) { IsBackground = true };
        thread.Start();
    }

    public static void Shutdown()
    {
        queue?.CompleteAdding();
        thread?.Join();
    }
}
