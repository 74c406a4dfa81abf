/*
 * xUnit tests in which the test class itself plays the host: its constructor installs it as
 * PluginContext.Log and Operations, so each host log call is added to lines as "Level message" for
 * the asserts. They check that creating EntryPoint logs NewPay's start and a Warn start line and
 * reaches Sentry, that disposing logs shutdown in order, that a missing terminal yields an Error
 * line without blocking disposal, and how IikoSink maps levels.
 */
using System;
using System.Collections.Generic;
using Plugin;
using Plugin.Extension;
using Resto.Front.Api;
using Sentry;
using Serilog;
using Xunit;

public sealed class EntryPointTests : ILog, IOperationService, ITerminal, IRestaurant
{
    private readonly List<string> lines = [];
    private bool hasTerminal = true;

    /// <summary>
    /// xUnit builds a new instance for each test, so lines starts empty and hasTerminal true every
    /// time.
    /// </summary>
    public EntryPointTests() => (PluginContext.Log, PluginContext.Operations) = (this, this);

    public Guid Id => default;
    public string Name => "Bar 1";
    public string CompanyName => "Awesome Cafe";
    public Guid DepartmentId => default;
    void ILog.Info(string message) => lines.Add("Info " + message);
    void ILog.Warn(string message) => lines.Add("Warn " + message);
    void ILog.Error(string message, Exception error) => lines.Add($"Error {message} ({error.Message})");
    public ITerminal GetHostTerminal() => hasTerminal ? this : null;
    public IRestaurant GetHostRestaurant() => this;

    [Fact]
    public void StartsAndStops()
    {
        var plugin = new EntryPoint();
        Assert.Equal(["Info NewPay started.", "Warn Start project:\"iiko-fps\", version:\"0.8.9\", env:\"dev\""], lines);
        // A non-empty LastEventId shows at least one event was sent to Sentry during start.
        Assert.NotEqual(SentryId.Empty, SentrySdk.LastEventId);
        plugin.Dispose();
        // Only the last three lines are compared: NewPay.Stop, then the subscription's Dispose,
        // then the plugin's own message.
        Assert.Equal(["Info NewPay stopped.", "Info NewPay unsubscribed.", "Info Plugin stopped."], lines[^3..]);
    }

    [Fact]
    public void FailureAtStartIsLoggedAndPluginStillStops()
    {
        // GetHostTerminal now returns null, and only the first line's "Error " prefix is checked.
        hasTerminal = false;
        var plugin = new EntryPoint();
        Assert.StartsWith("Error ", lines[0]);
        plugin.Dispose();
        Assert.Equal("Info Plugin stopped.", lines[^1]);
    }

    [Fact]
    public void IikoSinkWritesEachLevelToHostLog()
    {
        var logger = new LoggerConfiguration().WriteTo.IikoSink(null).CreateLogger();
        logger.Error(new InvalidOperationException("Broken"), "Failed {Code}", 1);
        logger.Warning("Slow {Code}", 2);
        logger.Information("Done {Code}", 3);
        // The Error line carries the exception's message in parentheses, as the ILog.Error
        // implementation above formats it.
        Assert.Equal(["Error Failed 1 (Broken)", "Warn Slow 2", "Info Done 3"], lines);
    }
}
