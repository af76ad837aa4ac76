// Stand-in for the StaticTools library, which no registry serves. The hinge, the keyboard light,
// the G-sensor and the touchpad are devices: IsFlipOver and SupportWifiPowerChange read Device.txt
// beside the executable on each call, and the setters log the state they were asked to set.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace StaticTools
{
    public static class Tools
    {
        static readonly object _logLock = new object();

        /// <summary>
        /// Appends one timestamped line to FlipController.log beside the executable; the WMI, session
        /// and UI threads all log, so writes are serialized.
        /// </summary>
        public static void ShowLog(string message, string sessionId)
        {
            lock (_logLock)
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FlipController.log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " session " + sessionId + " : " + message + Environment.NewLine);
            }
        }

        /// <summary>
        /// True when Device.txt holds the line flip=1 (lid flipped over, tablet mode).
        /// </summary>
        public static bool IsFlipOver()
        {
            return ReadDevice("flip");
        }

        /// <summary>
        /// True when Device.txt holds the line wifipower=1.
        /// </summary>
        public static bool SupportWifiPowerChange()
        {
            return ReadDevice("wifipower");
        }

        public static void SetLightKeyboardWithEvent(bool enable)
        {
            ShowLog("Tools SetLightKeyboardWithEvent :" + enable, Process.GetCurrentProcess().SessionId.ToString());
        }

        public static void SetGSensor(bool enable)
        {
            ShowLog("Tools SetGSensor :" + enable, Process.GetCurrentProcess().SessionId.ToString());
        }

        public static void SetTouchPad(bool enable)
        {
            ShowLog("Tools SetTouchPad :" + enable, Process.GetCurrentProcess().SessionId.ToString());
        }

        static bool ReadDevice(string name)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Device.txt");
            return File.Exists(path) && File.ReadAllLines(path).Any(line => line.Trim() == name + "=1");
        }
    }

    public static class ApplicationLoader
    {
        [DllImport("kernel32.dll")]
        public static extern uint WTSGetActiveConsoleSessionId();

        public static void RunProcessByNormal(string fileName, string arguments, bool wait)
        {
            ProcessStartInfo info = new ProcessStartInfo(fileName, arguments);
            info.WindowStyle = ProcessWindowStyle.Normal;
            Process process = Process.Start(info);
            if (wait)
            {
                process.WaitForExit();
            }
        }
    }
}
