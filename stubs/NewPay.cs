// Stand-in for the NewPay payment module.
using System;
using System.Collections.Generic;

namespace NewPay;

public static class PluginContext
{
    public static Resto.Front.Api.ILog Log { get; private set; }

    public static void Initialize() => Log = Resto.Front.Api.PluginContext.Log;
}

public static class Main
{
    public static void Run(Stack<IDisposable> subscriptions)
    {
        PluginContext.Log.Info("NewPay started.");
        subscriptions.Push(new Subscription());
    }

    public static void Stop() => PluginContext.Log?.Info("NewPay stopped.");

    private sealed class Subscription : IDisposable
    {
        public void Dispose() => PluginContext.Log.Info("NewPay unsubscribed.");
    }
}
