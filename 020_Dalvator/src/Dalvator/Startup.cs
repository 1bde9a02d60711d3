/*
 * Fills the dependency-injection container for the whole app, with two paths chosen by
 * AppDesignMode.Enabled. Design mode swaps in a bare mediator, a design-time host, directly
 * constructed settings and view models built by design factories. The runtime path scans the
 * assembly for MediatR handlers and loads settings from storage. Almost everything is a singleton,
 * so windows, services and view models share one instance each; only a few windows and their view
 * models are transient. Interface registrations forward to the concrete singleton, and background
 * services are added last as hosted services, several of which reuse singletons registered above.
 */
using Dalvator.BackgroundServices;
using Dalvator.CommandBehaviors;
using Dalvator.SkrApi;
using MediatR;
using MediatR.Pipeline;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Dalvator.Services.Progress;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace Dalvator
{
    public class Startup
    {
        /// <remarks>
        /// Don't create new transient (or not singleton) services because it may be used in any app. Do this only for SettingsWindowVM like classes
        /// </remarks>
        public void ConfigureServices(IServiceCollection services)
        {
            // Here the mediator is registered directly, without the assembly scan or the pipeline
            // behaviors that RegisterMediatRRuntime adds.
            if (AppDesignMode.Enabled)
            {
                services.AddSingleton<IMediator, Mediator>();
                // IPublisher resolves to the same Mediator singleton, not to a second instance.
                services.AddSingleton<IPublisher>(sp => sp.GetRequiredService<IMediator>());
            }
            else // We can't just do it using if, because of DynamicDependency. Yes, we could use AppContext.SetSwitch("MediatR.DynamicDependency", false); to disable DynamicDependency but how will it influence on app performance?
            {
                RegisterMediatRRuntime(services);
            }
            

            if (AppDesignMode.Enabled) // Can be used in the service or VM to have mocked data for designtime
            {
                services.AddSingleton<IHost>((sp) => new DesignTimeHost(sp));
            }
            
            services.AddSingleton<Microsoft.Extensions.Logging.LoggerFactory>();
            services.AddSingleton<SystemInfoLogger>();
            services.AddSingleton<LogArchiver>();
            services.AddSingleton<WpfBindingErrorLogger>();
            services.AddSingleton<AppInfoProvider>();
            services.AddSingleton<App>();
            services.AddSingleton<AppShutdownService>();
            // The factory runs on first resolution, and Dispatcher.CurrentDispatcher belongs to
            // the calling thread. The first resolve must therefore happen on the UI thread, or
            // every consumer gets another thread's dispatcher.
            services.AddSingleton<Dispatcher>((_) => Dispatcher.CurrentDispatcher);
            if (AppDesignMode.Enabled)
            {
                services.AddSingleton<CommandLineArguments>();
            }

            services.AddSingleton<CommandLineActionExecutor>();

            services.AddSingleton<VideoModule>();
            services.AddSingleton<ScreenshotCapturer>();
            services.AddSingleton<AudioDevices.AudioDeviceEnumerator>((sp) => new AudioDevices.AudioDeviceEnumerator(true, sp.GetRequiredService<ILoggerFactory>()));
            services.AddSingleton<AudioDeviceResolver>();
            // Each call of the injected Func builds a fresh AudioCaptureSession, taking
            // constructor arguments from the root provider. The container does not track these
            // instances, so whoever calls the Func owns their disposal.
            services.AddSingleton<Func<AudioCaptureSession>>(sp => () => ActivatorUtilities.CreateInstance<AudioCaptureSession>(sp));
            services.AddSingleton<CameraCapture.MediaFoundationInitializer>();
            services.AddSingleton<CameraCapture.CameraDeviceMonitor>();
            
            services.AddSingleton<LicenseInfoService>();
            services.AddSingleton<UserQuotaService>();
            services.AddSingleton<AppUpdateChecker>();
            services.AddSingleton<AudioPlayer>();
            services.AddSingleton<LocalizationManager>();
            services.AddSingleton<LanguagesProvider>();
            services.AddSingleton<UserCountryProvider>();
            services.AddSingleton<ScreenshotFileFormatsProvider>();
            services.AddSingleton<JpegQualityLevelsProvider>();
            services.AddSingleton<VideoQualityLevelsProvider>();
            services.AddSingleton<LicenseManager>();
            // Forwarding the interface to the concrete registration keeps a single LicenseManager;
            // registering the interface with its own implementation type would create a second,
            // independent instance. IOperationStateProvider and IForegroundWindowInfoProvider
            // follow the same pattern.
            services.AddSingleton<ILicenseStatusProvider>(sp => sp.GetRequiredService<LicenseManager>());
            services.AddSingleton<OperationStateService>();
            services.AddSingleton<IOperationStateProvider>(sp => sp.GetRequiredService<OperationStateService>());
            services.AddSingleton<TrayIconService>();
            services.AddSingleton<NotificationService>();
            services.AddSingleton<ClipboardService>();
            services.AddSingleton<KeyboardHook.KeyboardHotkeyMonitor>();
            services.AddSingleton<MouseHook.MouseHotkeyMonitor>();
            services.AddSingleton<AutostartHandler>();
            services.AddSingleton<UserApiClient>();
            services.AddSingleton<LicenseKeyApiClient>();
            services.AddSingleton<QuotaApiClient>();
            services.AddSingleton<FileUidApiClient>();
            services.AddSingleton<ForegroundWindowTracker>();
            services.AddSingleton<IForegroundWindowInfoProvider>(sp => sp.GetRequiredService<ForegroundWindowTracker>());
            services.AddSingleton<TemplateFileNameResolver>();
            services.AddSingleton<ScrollingCaptureAvailabilityService>();
            services.AddSingleton<ScreenshotSaveFileDialog>();
            services.AddSingleton<FileUidService>();
            services.AddSingleton<CloudFileUploadService>();
            services.AddSingleton<SettingsStorage>();
            if (AppDesignMode.Enabled)
            {
                services.AddSingleton<Settings>();
            }
            else
            {
                // Settings are read from SettingsStorage once, on first resolution, and that same
                // object is shared afterwards; design mode lets the container construct it
                // directly instead.
                services.AddSingleton<Settings>((sp) => sp.GetRequiredService<SettingsStorage>().Load());
            }
            
            services.AddSingleton<SettingsNormalizer>();
            services.AddSingleton<SettingsManager>();
            services.AddSingleton<CameraMicrophoneLinker>();
            services.AddSingleton<TrialStateStorage>();
            services.AddSingleton<TrialStateManager>();

            services.AddSingleton<NotifyIcon>();
            services.AddSingleton<NotifyIconVM>();
            services.AddSingleton<SettingsWindow>();
            services.AddSingleton<SettingsWindowVM>();//so they can be reused
            services.AddSingleton<SelectAudioDevicesVM>();
            services.AddSingleton<SelectCameraDevicesVM>();

            services.AddSingleton<VideoRecordingWindowManager>();
            services.AddSingleton<VideoRecordingMutedMicrophoneWarningManager>();
            services.AddSingleton<ScreenshotEditingWindowManager>();
            services.AddSingleton<ScrollingCaptureWindowManager>();

            // Transient registrations hand out a new window or view model on each resolve, so none
            // of them keeps state from a previous use.
            services.AddTransient<AppUpdateCheckWindowVM>();

            services.AddTransient<ProgressWindow>();
            services.AddSingleton<IProgressWindowService, ProgressWindowService>();
            
            services.AddTransient<LicenseKeyWindow>();
            services.AddTransient<LicenseKeyWindowVM>();
            
            if (AppDesignMode.Enabled)
            {
                // Design mode builds these view models through their design factories instead of
                // constructor injection.
                services.AddSingleton<LicenseInfoVM>((sp) => new LicenseInfoVMDesignFactory().Create(sp));
                services.AddSingleton<CloudStorageVM>((sp) => new CloudStorageVMDesignFactory().Create(sp));
            }
            else
            {
                services.AddSingleton<LicenseInfoVM>();
                services.AddSingleton<CloudStorageVM>();  
            }
            
            services.AddTransient<FileNameTemplateWindow>();
            services.AddTransient<FileNameTemplateWindowVM>();

            //BackgroundServices
            services.AddHostedService<LicenseInfoService>((sp) => sp.GetRequiredService<LicenseInfoService>());
            // Like the LicenseInfoService line above, this hosted registration resolves the
            // existing singleton, so the running background service is the same object that other
            // classes inject. Plain AddHostedService, as on the following lines, would build a
            // separate instance.
            services.AddHostedService<UserQuotaService>((sp) => sp.GetRequiredService<UserQuotaService>());
            // The generic host starts hosted services in registration order, so they start in the
            // order listed here.
            services.AddHostedService<AppInstanceCommandChannel>();
            services.AddHostedService<VideoModuleStartupService>();
            services.AddHostedService<ProSettingsEnforcer>();
            services.AddHostedService<UserSubscriptionChecker>();
            services.AddHostedService<LicenseKeyChecker>();
            services.AddHostedService<KeyboardHotkeyService>();
            services.AddHostedService<MouseHotkeyService>();
            services.AddHostedService<AppUpdateChecker>((sp) => sp.GetRequiredService<AppUpdateChecker>());
            if (AppInfoProvider.IsSolvivio)
            {
                services.AddHostedService<DiagnosticDataSender>();
            }
            services.AddHostedService<ForegroundWindowTracker>((sp) => sp.GetRequiredService<ForegroundWindowTracker>());
            services.AddHostedService<VisualObjectsShadowEffectController>();
            HttpClientConfig.AddHttpClients(services);
        }

        /// <summary>
        /// NoInlining keeps the MediatR registration in its own method body, so that code and the
        /// types it references are compiled only when the runtime branch actually calls it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RegisterMediatRRuntime(IServiceCollection services)
        {
            services.AddMediatR(cfg =>
            {
                // Only the assembly that contains Startup is scanned, so handlers in any other
                // assembly are not registered.
                cfg.RegisterServicesFromAssemblyContaining<Startup>();
            });

            // MediatR wraps handlers with behaviors in registration order, so validation is the
            // outer behavior and runs before logging on each request.
            services.AddTransient(typeof(IPipelineBehavior<,>), typeof(CommandValidationBehavior<,>));
            services.AddTransient(typeof(IPipelineBehavior<,>), typeof(CommandLoggingBehavior<,>));
        }
    }
}
