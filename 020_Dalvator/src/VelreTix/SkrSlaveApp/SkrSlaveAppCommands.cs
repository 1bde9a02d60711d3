/*
 * Command objects for the child apps. Each one wraps an IIPCProxy and sends a named command with a
 * list of string arguments. Cancel, stop and set-pro only send, while start-record waits for a
 * reply and turns it into a result. Commands that return a value implement IIPCCommand.Execute
 * explicitly and forward to a public typed Execute.
 */
using VelreTix.Forms;
using VelreTix.Properties;
using VelreTix.UseCases;
using VelreTix.UseCases.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using WpfScreenHelper;

namespace VelreTix.SkrSlaveApp
{
    public class CancelVideoSlaveAppCommand : IIPCCommand
    {
        private IIPCProxy controller;

        public TimeSpan MaxExecutionTime => throw new NotImplementedException();

        public CancelVideoSlaveAppCommand(IIPCProxy controller)
        {
            this.controller = controller;
        }

        public async Task Execute()
        {
            // Sends "cancel" with no arguments and does not wait for any reply.
            await controller.SendCommand("cancel", new List<string>());
        }
    }

    public class SetProSlaveAppCommand : IIPCCommand
    {
        private IIPCProxy controller;
        private bool isPro;

        public TimeSpan MaxExecutionTime => throw new NotImplementedException();

        public SetProSlaveAppCommand(IIPCProxy controller, bool isPro)
        {
            this.controller = controller;
            this.isPro = isPro;
        }

        public async Task Execute()
        {
            // The flag travels as text: "1" for pro and "0" otherwise.
            var proFlag = isPro ? 1 : 0;
            await controller.SendCommand("skrcmd_set_pro", new List<string> { $"{proFlag}" });
        }
    }

    public class StartRecordVideoSlaveAppCommand : IIPCCommand
    {

        private IIPCProxy videoModule;

        private readonly string monitorId;
        /// <summary>
        /// l, t, w and h are the recording rectangle's left, top, width and height, sent together
        /// as one comma-joined field.
        /// </summary>
        private readonly int l;
        private readonly int t;
        private readonly int w;
        private readonly int h;
        private readonly string maxResolution;
        private readonly int fps;
        private readonly string path;
        private readonly string mic;
        private readonly string audio;
        /// <summary>
        /// Sent as text among the "start" arguments; MakeVideoUseCase supplies it in minutes.
        /// </summary>
        private readonly int maxTime;
        private readonly bool showMouse;
        private readonly string fileName;

        public TimeSpan MaxExecutionTime => TimeSpan.FromHours(10);

        async Task IIPCCommand.Execute()
        {
            await Execute();
        }

        public StartRecordVideoSlaveAppCommand(
            IIPCProxy controller,
            string monitorId,
            int l,
            int t,
            int w,
            int h,
            string maxResolution,
            int fps,
            string path,
            string mic,
            string audio,
            int maxTime,
            bool showMouse)
        {
            this.videoModule = controller;
            this.monitorId = monitorId;
            this.l = l;
            this.t = t;
            this.w = w;
            this.h = h;
            this.maxResolution = maxResolution;
            this.fps = fps;
            this.path = path;
            this.mic = mic;
            this.audio = audio;
            this.maxTime = maxTime;
            this.showMouse = showMouse;
        }

        public async Task<bool> Execute()
        {
            // Arguments go in this fixed order: monitor, "l,t,w,h" such as "0,0,1280,720", max
            // resolution, fps, save path, mic, audio, max time, then "1" or "0" for the cursor.
            await videoModule.SendCommand("start", new List<string>
            {
                monitorId,
                string.Join(",", new List<int>{ l, t, w, h}),
                maxResolution,
                $"{fps}",
                path,
                mic,
                audio,
                $"{maxTime}",
                showMouse ? "1" : "0",
            });

            // This wait has its own 120-minute limit rather than MaxExecutionTime, and the caller
            // stays in this call until a reply arrives.
            var res = await videoModule.ReceiveCommandResult("start", TimeSpan.FromMinutes(120));

            if (res == null || res.Count() < 1)
            {
                throw new Exception("StartRecordVideoSlaveAppCommand: Invalid response from slave app for tag 'start'");
            }


            // The first field decides the outcome, case-insensitively. "canceled" gives false,
            // "error" throws with the code from the second field, "ready" gives true, and any
            // other value throws with all fields joined by ';'.
            var type = res[0].ToLower();
            if (type == "canceled")
            {
                AppLogger.Logger.Info($"Video recording has been canceled");
                return false;
            }
            else if (type == "error")
            {
                throw new Exception("StartRecordVideoSlaveAppCommand: Video recording has been failed: code " + res[1]);
            }
            if (type == "ready")
            {
                return true;
            }
            throw new Exception("StartRecordVideoSlaveAppCommand: Invalid execution path: " + string.Join(";", res));
        }
    }

    public class StopVideoSlaveAppCommand : IIPCCommand
    {
        private IIPCProxy controller;

        public TimeSpan MaxExecutionTime => throw new NotImplementedException();

        public StopVideoSlaveAppCommand(IIPCProxy controller)
        {
            this.controller = controller;
        }

        public async Task Execute()
        {
            // Sends "stop" with no arguments and returns as soon as the send completes.
            await controller.SendCommand("stop", new List<string>());
        }
    }

    public class TestAudioCaptureCapabilitiesSlaveAppCommand : IIPCCommand
    {
        bool mic;
        bool audio;
        IIPCProxy controller;

        async Task IIPCCommand.Execute()
        {
            await Execute();
        }

        public TestAudioCaptureCapabilitiesSlaveAppCommand(IIPCProxy controller, bool mic, bool audio)
        {
            this.mic = mic;
            this.audio = audio;
            this.controller = controller;
        }

        public TimeSpan MaxExecutionTime => TimeSpan.FromSeconds(10);

        public async Task<bool> Execute()
        {
            return true;
        }
    }
}
