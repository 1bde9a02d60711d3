/*
 * Entry point for a single-instance WPF app. A per-user named mutex decides which process becomes
 * the instance; any later process forwards its command line to that instance and ends. The
 * instance configures NLog, hooks exception handlers and builds the generic host with Startup's
 * registrations. It then fills static API client fields from AppInfoProvider, creates several
 * UI-side singletons, and starts the host on the dispatcher once app.Run begins. On exit it
 * disposes the host and logs an exit line.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Windows.Threading;
using Dalvator.BackgroundServices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NLog;
using Logging;
using Dalvator.Common;
using Dalvator.Properties;
using Dalvator.SkrApi;
using NLog.Extensions.Logging;

namespace Dalvator
{
    class Program
    {
        private const string StartStopLogSeparator = "====================";

        /// <summary>
        /// Held in a static field so the mutex object stays referenced while the app runs.
        /// </summary>
        private static Mutex? mutex;

        public static IServiceProvider Services { get; private set; } = null!;

        [STAThread]
        public static void Main()
        {
            var cmdLine = new CommandLineArguments();

            // The current user's SID is formatted into the name, so each Windows user gets a
            // separate instance.
            var appMutexName = string.Format(ProductResources.AppMutexName, WindowsIdentity.GetCurrent().User);

            mutex = new Mutex(true, appMutexName, out bool isNew);
            if (!isNew)
            {
                // When no action is given, the running instance is asked to show its settings
                // window.
                if (cmdLine.Action == CommandLineAction.None)
                {
                    cmdLine = new CommandLineArguments(CommandLineAction.ShowSettingsWindow);
                }

                // another instance is already running
                AppInstanceCommandChannel.SendToRunningInstance(cmdLine);
                return;
            }

            var version = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;

            // These values are set before the configuration loads, so NLog layouts can use them.
            GlobalDiagnosticsContext.Set("AppFolderName", ProductResources.AppFolderName);
            GlobalDiagnosticsContext.Set("AppVersion", version);
            Logger logger = LogManager.Setup().SetupExtensions(extensions => extensions.RegisterLayoutRenderers()).LoadConfigurationFromFile().GetCurrentClassLogger();

            // A Shutdown request gets here only when no other instance held the mutex, so there is
            // nothing to stop.
            if (cmdLine.Action == CommandLineAction.Shutdown)
            {
                // exit, because we couldn't connect to the other instance anyways
                logger.Info("Shutdown requested, but no running instance found, exiting");
                return;
            }

            logger.Info("");
            logger.Info($"{StartStopLogSeparator} {ProductResources.AppInvariantName} {version} started {StartStopLogSeparator}");

            Dispatcher.CurrentDispatcher.UnhandledException += (s, e) => {
                logger.Error(e.Exception, "Unhandled exception on UI thread.");
                // Marking the exception handled keeps the dispatcher running after logging; the
                // AppDomain handler below can only log.
                e.Handled = true;
            };
            AppDomain.CurrentDomain.UnhandledException += (s, e) => logger.Fatal(e.ExceptionObject as Exception, "Unhandled exception on non-UI thread.");

            // https://social.msdn.microsoft.com/Forums/vstudio/en-US/c9dbc2dd-038b-4042-8224-f7208c37794b/threadpool-problem-freezing-ui-after-some-no-of-seconds?forum=wpf
            ThreadPool.SetMinThreads(20, 20);

            IHost? host = null;
            try
            {
                Resources.Culture = System.Globalization.CultureInfo.GetCultureInfo(LanguagesProvider.Default);

                host = Microsoft.Extensions.Hosting.Host.CreateDefaultBuilder()
                    .ConfigureLogging(builder =>
                    {
                        builder.ClearProviders();
                        builder.SetMinimumLevel(Microsoft.Extensions.Logging.LogLevel.Trace);
                        builder.AddNLog();
                    })
                    .ConfigureServices(services =>
                    {
                        // A background service that throws is ignored instead of stopping the
                        // host.
                        services.Configure<HostOptions>(o => { o.BackgroundServiceExceptionBehavior = BackgroundServiceExceptionBehavior.Ignore; });
                    })
                    .ConfigureServices(new Startup().ConfigureServices)
                    .ConfigureServices(services =>
                    {
                        // do this here at the end so it overwrites any services registered by the library
                        services.AddSingleton(cmdLine);
                    })
                    .Build();

                Services = host.Services;

                // ReSharper disable once PossibleNullReferenceException
                UIThread.Initialize(host.Services.GetRequiredService<Dispatcher>());

                Services.GetRequiredService<LocalizationManager>().SetInitialLanguage();

                // These are set before App and the hosted services are created, so code in them
                // that uses SkrApiHttpClient sees the values.
                SkrApiHttpClient.AppID = host.Services.GetRequiredService<AppInfoProvider>().AppId;
                SkrApiHttpClient.AppVersion = host.Services.GetRequiredService<AppInfoProvider>().Version.ToString();
                SkrApiHttpClient.AppName = ProductResources.AppInvariantName;

                // Resolved only for the side effects of construction and then discarded;
                // CameraMicrophoneLinker below is handled the same way.
                Services.GetRequiredService<WpfBindingErrorLogger>();

                var app = host.Services.GetRequiredService<App>();
                app.InitializeComponent();

                Services.GetRequiredService<SystemInfoLogger>().LogSystemInfo();

                Services.GetRequiredService<CameraMicrophoneLinker>();

                // Queued work runs only after app.Run starts pumping the dispatcher, so the host
                // starts once the UI loop is up; Main does not await it.
                app.Dispatcher.InvokeAsync(async () =>
                {
                    // ToList forces every hosted service to be constructed on the dispatcher
                    // thread before StartAsync runs them.
                    Services.GetServices<IHostedService>().ToList();
                    await host.StartAsync();
                });

                // Blocks until the application shuts down.
                app.Run();
            }
            catch (Exception e)
            {
                logger.Fatal(e, "Unhandled exception.");
            }
            finally
            {
                try
                {
                    // Disposal errors are swallowed so they cannot prevent the exit line from
                    // being logged.
                    host?.Dispose();
                }
                catch
                {
                    // ignored
                }

                logger.Info($"{StartStopLogSeparator} {ProductResources.AppInvariantName} {version} exited {StartStopLogSeparator}");
            }
        }
    }
}
