/*
 * Serves as the plugin's entry point for the iiko front host. The constructor builds a Serilog
 * logger that writes to Sentry and the host sink, initializes the view session, then starts the
 * payment module, which is handed a stack to fill with disposables. Dispose undoes this in
 * reverse: it stops the module, disposes the stacked subscriptions, shuts down the view session,
 * then flushes the logger. Exceptions in either phase are logged through the host log instead of
 * being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Awesome.Iiko.ViewSession;
using Plugin.Extension;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.Attributes.JetBrains;
using Sentry;
using Sentry.Serilog;
using Serilog;

namespace Plugin
{
    [UsedImplicitly]
    [PluginLicenseModuleId(21016318)]
    public sealed class EntryPoint : IFrontPlugin
    {
        private const string ProjectName = "iiko-fps";
        private const string SourcesDirectory = "plugin";
        private const string ReleaseVersion = "0.8.9";
        private const string ReleaseType = "dev";

        /// <summary>
        /// LIFO order means subscriptions registered by NewPay.Main.Run are released in the reverse
        /// of the order they were added.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        public EntryPoint()
        {
            subscriptions = new Stack<IDisposable>();
            // One try covers all steps, so a failure skips every step after it while the object is
            // still constructed.
            try
            {
                InitializeComponents();
                ViewSession.Initialize();
                NewPay.Main.Run(subscriptions);
                // Logged at Warning so the startup record passes the Warning event threshold and
                // reaches Sentry.
                Log.Warning("Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}", ProjectName, ReleaseVersion, ReleaseType);
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// The logger is configured before NewPay.PluginContext.Initialize, so anything that step
        /// writes through Serilog goes to the configured sinks.
        /// </summary>
        private void InitializeComponents()
        {
            InitializeLogger();
            NewPay.PluginContext.Initialize();
        }

        private static void InitializeLogger()
        {
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", ProjectName)
                // Папка с плагином (SourcesDirectory)
                .Enrich.WithProperty("SourceName", SourcesDirectory)
                .Enrich.WithProperty("ReleaseVersion", ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", ReleaseType)
                .WriteTo.Sentry(item =>
                {
                    item.Dsn = "https://PUBLIC_KEY@sentry.example/0";
                    item.SendDefaultPii = true;
                    item.StackTraceMode = StackTraceMode.Enhanced;
                    item.MaxBreadcrumbs = 200;
                    item.Environment = ReleaseType;
                    item.Release = ReleaseVersion;
                    // Хлебные крошки вместе с информационными сообщениями будут отправлены в Sentry только вместе с системной ошибкой.
                    item.MinimumBreadcrumbLevel = Serilog.Events.LogEventLevel.Information;
                    // Ставлю Warning, т. к. Error и Fatal у системного ПО iiko идут в Sentry напрямую, и лишние системные ошибки нам никакущей пользы не несут
                    item.MinimumEventLevel = Serilog.Events.LogEventLevel.Warning;
                    // This runs while the logger is built and queries the host; if that throws,
                    // the constructor's catch logs it and the remaining startup is skipped.
                    AddIikoTags(item);
                })
                .WriteTo.IikoSink(null)
                .CreateLogger();
        }

        private static void AddIikoTags(SentrySerilogOptions item)
        {
            // These tags are set once as defaults and are attached to every Sentry event this
            // logger sends.
            var terminal = PluginContext.Operations.GetHostTerminal();
            item.DefaultTags.Add("TerminalId", terminal.Id.ToString());
            item.DefaultTags.Add("TerminalName", terminal.Name);

            var restaurant = PluginContext.Operations.GetHostRestaurant();
            item.DefaultTags.Add("CompanyName", restaurant.CompanyName);
            item.DefaultTags.Add("DepartmentId", restaurant.DepartmentId.ToString());
        }

        public void Dispose()
        {
            try
            {
                // The payment module is stopped before its subscriptions are disposed; COM objects
                // already released by the host are ignored here.
                NewPay.Main.Stop();
            }
            catch (System.Runtime.InteropServices.InvalidComObjectException)
            {
                //Do nothing
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.Message, ex);
            }

            // Pop runs before Dispose, so a throwing subscription is still removed and the loop
            // always ends.
            while (subscriptions.Any())
            {
                try
                {
                    subscriptions.Pop().Dispose();
                }
                catch (System.Runtime.InteropServices.InvalidComObjectException)
                {
                    //Do nothing
                }
                catch (Exception ex)
                {
                    PluginContext.Log.Error(ex.Message, ex);
                }
            }

            try
            {
                ViewSession.Shutdown();
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.Message, ex);
            }
            // The logger is flushed last so queued Sentry events are sent; the final message goes
            // to the host log because Serilog is already closed.
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
