// Stand-in for iikoFront's plugin API (Resto.Front.Api).
using System;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable { }
    public interface ILog { void Info(string message); void Warn(string message); void Error(string message, Exception exception); }
    public interface IOperationService { ITerminal GetHostTerminal(); IRestaurant GetHostRestaurant(); }
    public interface ITerminal { Guid Id { get; } string Name { get; } }
    public interface IRestaurant { string CompanyName { get; } Guid DepartmentId { get; } }

    public static class PluginContext
    {
        public static ILog Log { get; set; }
        public static IOperationService Operations { get; set; }
    }
}

namespace Resto.Front.Api.Attributes
{
    public sealed class PluginLicenseModuleIdAttribute : Attribute { public PluginLicenseModuleIdAttribute(int moduleId) { } }
}

namespace Resto.Front.Api.Attributes.JetBrains
{
    public sealed class UsedImplicitlyAttribute : Attribute { }
}
