// Stands in for iikoFront: loads the plugin, unloads it on Enter.
using System;
using Resto.Front.Api;

// Log and Operations are set before the plugin is built, since the tests show the EntryPoint
// constructor logging through PluginContext.
var host = new Host(args);
PluginContext.Log = host;
PluginContext.Operations = host;
// using var disposes the plugin when the program ends, after Console.ReadLine returns on Enter.
using var plugin = new Plugin.EntryPoint();
Console.ReadLine();

sealed class Host(string[] args) : ILog, IOperationService, ITerminal, IRestaurant
{
    public Guid Id => default;
    public string Name => args[0];
    public string CompanyName => args[1];
    public Guid DepartmentId => default;
    public void Info(string message) => Console.WriteLine($"INFO  {message}");
    public void Warn(string message) => Console.WriteLine($"WARN  {message}");
    public void Error(string message, Exception exception) => Console.WriteLine($"ERROR {message}");
    /// <summary>
    /// With no command-line arguments there is no terminal, and the tests show plugin start then
    /// logs an error.
    /// </summary>
    public ITerminal GetHostTerminal() => args.Length > 0 ? this : null;
    public IRestaurant GetHostRestaurant() => this;
}
