/*
 * Keeps the keyboard light, G-sensor, touchpad and Wi-Fi power in line with whether the device is
 * flipped over, from a hidden tool window. The constructor subscribes to session switches and WMI
 * power events. SourceInitialized does a first sync, hooks the window's messages and subscribes to
 * sensor arrival. Every trigger reads IsFlipOver once and applies the same set of calls: resume,
 * console connect, a sensor becoming Ready, and a flip message with wParam 250. The flip message
 * also shows a toast. SetWifiPower shares one lazily created service client across threads under
 * _wifiPowerLock.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Windows7.Sensors;
using System.Management;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;

namespace FlipController
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Folder of the entry assembly, computed once; ShowToast builds the notifier's path from
        /// it.
        /// </summary>
        static string _currentDirectory = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);

        /// <summary>
        /// Watches Win32_PowerManagementEvent; it is started in the constructor and delivers events
        /// to watcher_EventArrived.
        /// </summary>
        ManagementEventWatcher _watcher;

        /// <summary>
        /// Null until SetWifiPower first succeeds in creating it, then reused by every later call;
        /// if all ten tries fail it stays null and the next call tries again.
        /// </summary>
        WifiPowerServer.WifiPowerServerClient wifiPowerServer;

        /// <summary>
        /// Resume runs on a WMI thread while the other syncs run on the UI thread, so SetWifiPower
        /// takes this lock to create one client and make one call at a time.
        /// </summary>
        readonly object _wifiPowerLock = new object();

        #region GWL
        /// <summary>
        /// Passing WS_EX_TOOLWINDOW as the whole value to SetWindowLong replaces the window's
        /// extended style with only that flag, which keeps the window off the taskbar.
        /// </summary>
        const int GWL_EXSTYLE = -20;
        const int WS_EX_TOOLWINDOW = 0x0080;

        /// <summary>
        /// Messages below WM_USER are the system's own, so none of them is a flip notification.
        /// </summary>
        const int WM_USER = 0x0400;

        /// <summary>
        /// Value of wParam that WndProc treats as a flip notification in a message from WM_USER
        /// up; any other value is ignored.
        /// </summary>
        const int _LORRATEC_Sensor_Change = 250;
        const int _screenLock = 57;
        #endregion

        #region dllimport
        [DllImport("user32.dll", EntryPoint = "#2507")]
        static extern bool SetAutoRotation(bool bEnable);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hwnd, int nIndex, int dwNewLong);
        #endregion

        /// <summary>
        /// Setup failures are logged and swallowed, so the window still comes up, just without the
        /// session and power triggers.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            try
            {
                Microsoft.Win32.SystemEvents.SessionSwitch += new Microsoft.Win32.SessionSwitchEventHandler(SystemEvents_SessionSwitch);

                // The query names only the event class, so every power event arrives and
                // watcher_EventArrived filters on EventType.
                WqlEventQuery wquery = new WqlEventQuery("Win32_PowerManagementEvent");

                _watcher = new ManagementEventWatcher(wquery);
                _watcher.EventArrived += new EventArrivedEventHandler(watcher_EventArrived);
                _watcher.Start();
            }
            catch (Exception ex)
            {
                StaticTools.Tools.ShowLog("MainWindow get error :" + ex.Message, Process.GetCurrentProcess().SessionId.ToString());
            }

            // Registered outside the try, so the first sync and the message hook still happen when
            // the WMI setup throws.
            SourceInitialized += new EventHandler(MainWindow_SourceInitialized);
        }

        #region rewritefunction

        private void watcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            try
            {
                // A missing or null EventType converts to 0 here, so such an event takes no
                // action.
                int eventType = Convert.ToInt32(e.NewEvent.Properties["EventType"].Value);

                //resume
                if (eventType == 7)
                {
                    StaticTools.Tools.ShowLog("SystemEvents_PowerModeChanged get resume 7", Process.GetCurrentProcess().SessionId.ToString());

                    // The copy in session 0 acts only when no FlipController runs in the active
                    // console session, and a copy in another session acts only when it is that
                    // console session. Together this picks one copy to apply the settings, with
                    // session 0 as the fallback.
                    if ( Process.GetCurrentProcess().SessionId == 0)
                    {
                        if (!HaveActiveSessionProcessHandle())
                        {
                            StaticTools.Tools.ShowLog("SystemEvents_PowerModeChanged session 0 have no active FlipController", Process.GetCurrentProcess().SessionId.ToString());

                            bool isFlipOver = StaticTools.Tools.IsFlipOver();

                            StaticTools.Tools.ShowLog("SystemEvents_PowerModeChanged Resume isFlipOver:" + isFlipOver, Process.GetCurrentProcess().SessionId.ToString());

                            // Each device is enabled when not flipped, while Wi-Fi gets the flip
                            // state itself: a flipped device (true) turns off the light, G-sensor
                            // and touchpad and asks for low Wi-Fi power.
                            StaticTools.Tools.SetLightKeyboardWithEvent(!isFlipOver);
                            StaticTools.Tools.SetGSensor(!isFlipOver);

                            //if no active session , set for session 0
                            StaticTools.Tools.SetTouchPad(!isFlipOver);

                            SetWifiPower(isFlipOver);
                        }
                    }
                    else if ((int)StaticTools.ApplicationLoader.WTSGetActiveConsoleSessionId() == Process.GetCurrentProcess().SessionId)
                    {
                        StaticTools.Tools.ShowLog("SystemEvents_PowerModeChanged Resume :" + eventType.ToString() + "  and get current sessionid", Process.GetCurrentProcess().SessionId.ToString());

                        bool isFlipOver = StaticTools.Tools.IsFlipOver();

                        StaticTools.Tools.ShowLog("SystemEvents_PowerModeChanged Resume isFlipOver:" + isFlipOver, Process.GetCurrentProcess().SessionId.ToString());

                        StaticTools.Tools.SetLightKeyboardWithEvent(!isFlipOver);
                        StaticTools.Tools.SetGSensor(!isFlipOver);

                        StaticTools.Tools.SetTouchPad(!isFlipOver);

                        SetWifiPower(isFlipOver);
                    }
                }

            }
            catch (Exception ex)
            {
                StaticTools.Tools.ShowLog("watcher_EventArrived get error :" + ex.Message, Process.GetCurrentProcess().SessionId.ToString());
            }

        }

        /// <summary>
        /// Returns true when any process named FlipController runs in the active console session.
        /// Any exception, for example while enumerating or reading SessionId, yields false, which
        /// lets the session 0 copy act.
        /// </summary>
        private bool HaveActiveSessionProcessHandle()
        {
            bool ok = false;

            try
            {
                int activeId = (int)StaticTools.ApplicationLoader.WTSGetActiveConsoleSessionId();
                Process[] ps = Process.GetProcessesByName("FlipController");
                foreach (Process p in ps)
                {
                    if (p.SessionId == activeId)
                    {
                        ok = true;
                        break;
                    }
                }
            }
            catch
            {

            }

            return ok;
        }

        /// <summary>
        /// Only ConsoleConnect triggers a sync; the other listed reasons are just logged and any
        /// other reason is ignored.
        /// </summary>
        private void SystemEvents_SessionSwitch(object sender, Microsoft.Win32.SessionSwitchEventArgs e)
        {
            try
            {
                if (e.Reason == Microsoft.Win32.SessionSwitchReason.SessionLogon)
                {
                    StaticTools.Tools.ShowLog("SystemEvents_SessionSwitch SessionLogon", Process.GetCurrentProcess().SessionId.ToString());
                }
                else if (e.Reason == Microsoft.Win32.SessionSwitchReason.SessionLogoff)
                {
                    StaticTools.Tools.ShowLog("SystemEvents_SessionSwitch SessionLogoff", Process.GetCurrentProcess().SessionId.ToString());
                }
                else if (e.Reason == Microsoft.Win32.SessionSwitchReason.SessionLock)
                {
                    StaticTools.Tools.ShowLog("SystemEvents_SessionSwitch SessionLock", Process.GetCurrentProcess().SessionId.ToString());
                }
                else if (e.Reason == Microsoft.Win32.SessionSwitchReason.ConsoleDisconnect)
                {
                    StaticTools.Tools.ShowLog("SystemEvents_SessionSwitch ConsoleDisconnect", Process.GetCurrentProcess().SessionId.ToString());
                }
                else if (e.Reason == Microsoft.Win32.SessionSwitchReason.SessionUnlock)
                {
                    StaticTools.Tools.ShowLog("SystemEvents_SessionSwitch SessionUnlock", Process.GetCurrentProcess().SessionId.ToString());
                }
                else if (e.Reason == Microsoft.Win32.SessionSwitchReason.ConsoleConnect)
                {
                    StaticTools.Tools.ShowLog("SystemEvents_SessionSwitch ConsoleConnect", Process.GetCurrentProcess().SessionId.ToString());
                    bool isFlipOver = StaticTools.Tools.IsFlipOver();

                    StaticTools.Tools.ShowLog("SystemEvents_SessionSwitch ConsoleConnect isFlipOver:" + isFlipOver, Process.GetCurrentProcess().SessionId.ToString());

                    StaticTools.Tools.SetLightKeyboardWithEvent(!isFlipOver);
                    StaticTools.Tools.SetGSensor(!isFlipOver);

                    StaticTools.Tools.SetTouchPad(!isFlipOver);

                    SetWifiPower(isFlipOver);
                }
            }
            catch (Exception ex)
            {
                StaticTools.Tools.ShowLog("SystemEvents_SessionSwitch get error :" + ex.Message, Process.GetCurrentProcess().SessionId.ToString());
            }

        }

        // register and get sensor message
        private void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            try
            {
                StaticTools.Tools.ShowLog("MainWindow_SourceInitialized start", Process.GetCurrentProcess().SessionId.ToString());

                // Initial sync at startup, so the devices match the current flip state before any
                // event arrives.
                bool isFlipOver = StaticTools.Tools.IsFlipOver();

                StaticTools.Tools.ShowLog("MainWindow_SourceInitialized isFlipOver:" + isFlipOver, Process.GetCurrentProcess().SessionId.ToString());

                StaticTools.Tools.SetLightKeyboardWithEvent(!isFlipOver);
                StaticTools.Tools.SetGSensor(!isFlipOver);

                StaticTools.Tools.SetTouchPad(!isFlipOver);

                SetWifiPower(isFlipOver);

                // The HWND exists by the time SourceInitialized fires, so the handle is valid
                // here.
                IntPtr handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                SetWindowLong(handle, GWL_EXSTYLE, WS_EX_TOOLWINDOW);
                // The hook sees every message to this window; WndProc skips the system's own
                // messages and filters the rest by wParam.
                System.Windows.Interop.HwndSource.FromHwnd(handle).AddHook(new System.Windows.Interop.HwndSourceHook(WndProc));

                // Subscribed after the hook, so a sensor that becomes Ready later triggers a fresh
                // sync.
                SensorManager.SensorEnter += SensorEnterHandler;
                StaticTools.Tools.ShowLog("MainWindow_SourceInitialized end", Process.GetCurrentProcess().SessionId.ToString());
            }
            catch (Exception ex)
            {
                StaticTools.Tools.ShowLog("MainWindow_SourceInitialized get error :" + ex.Message, Process.GetCurrentProcess().SessionId.ToString());
            }

            // Runs even after a setup error; hiding does not remove the hook, so the window keeps
            // receiving messages sent to it.
            this.Hide();
        }

        /// <summary>
        /// setLow is the flip state. The unbraced if guards the whole lock block, so when Wi-Fi
        /// power change is unsupported nothing is logged or called. Exceptions from Initial or
        /// SetPower leave the lock and reach the caller.
        /// </summary>
        public void SetWifiPower(bool setLow)
        {
            if (StaticTools.Tools.SupportWifiPowerChange())
            lock (_wifiPowerLock)
            {
                StaticTools.Tools.ShowLog("SetWifiPower start", Process.GetCurrentProcess().SessionId.ToString());

                StaticTools.Tools.ShowLog("SetWifiPower setLow : " + setLow, Process.GetCurrentProcess().SessionId.ToString());

                if (wifiPowerServer == null)
                {
                    int tryCount = 0;
                    // Up to 10 attempts, sleeping 500 ms after each exception, so a caller can
                    // block about 5 seconds while holding the lock. A call from the UI thread
                    // freezes the window for that long.
                    while (wifiPowerServer == null && tryCount < 10)
                    {
                        try
                        {
                            StaticTools.Tools.ShowLog("SetWifiPower new WifiPowerServerClient count:" + tryCount, Process.GetCurrentProcess().SessionId.ToString());
                            wifiPowerServer = new WifiPowerServer.WifiPowerServerClient();
                            if (wifiPowerServer == null)
                            {
                                Thread.Sleep(500);
                                tryCount++;
                            }
                        }
                        catch
                        {
                            Thread.Sleep(500);
                            tryCount++;
                        }
                    }
                }

                // Initial must return true before SetPower is sent, and it is called on every
                // SetWifiPower, not only after creation; SetPower's result is ignored.
                if (wifiPowerServer == null)
                {
                    StaticTools.Tools.ShowLog("wifiPowerServer == null", Process.GetCurrentProcess().SessionId.ToString());
                }
                else if (!wifiPowerServer.Initial())
                {
                    StaticTools.Tools.ShowLog("wifiPowerServer.Initial() is false", Process.GetCurrentProcess().SessionId.ToString());
                }
                else
                {
                    wifiPowerServer.SetPower(setLow);
                }

                StaticTools.Tools.ShowLog("SetWifiPower end", Process.GetCurrentProcess().SessionId.ToString());
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs the body on the UI thread and blocks the sensor thread until it
        /// finishes. Only the Ready state causes a sync; other states are only logged.
        /// </summary>
        private void SensorEnterHandler(Sensor sensor, SensorState state)
        {
            this.Dispatcher.Invoke(() =>
            {
                StaticTools.Tools.ShowLog("SensorEnterHandler start", Process.GetCurrentProcess().SessionId.ToString());

                StaticTools.Tools.ShowLog("SensorEnterHandler sensor  :" + sensor.FriendlyName + "  state: " + state, Process.GetCurrentProcess().SessionId.ToString());

                if (state == SensorState.Ready)
                {
                    bool isFlipOver = StaticTools.Tools.IsFlipOver();

                    StaticTools.Tools.ShowLog("MainWindow_SourceInitialized isFlipOver:" + isFlipOver, Process.GetCurrentProcess().SessionId.ToString());

                    StaticTools.Tools.SetLightKeyboardWithEvent(!isFlipOver);
                    StaticTools.Tools.SetGSensor(!isFlipOver);

                    StaticTools.Tools.SetTouchPad(!isFlipOver);

                    SetWifiPower(isFlipOver);
                }

                StaticTools.Tools.ShowLog("SensorEnterHandler end", Process.GetCurrentProcess().SessionId.ToString());
            });
        }

        /// <summary>
        /// Always returns IntPtr.Zero and never sets handled, so every message also goes on to
        /// WPF's normal processing. For example, msg 0x0400 with wParam 250 triggers a sync, while
        /// msg 0x0010 with wParam 250 falls to default. On a 64-bit process a wParam beyond the int
        /// range makes ToInt32 throw OverflowException, which the catch logs.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {
                switch (wParam.ToInt32())
                {
                    case _LORRATEC_Sensor_Change when msg >= WM_USER:
                        StaticTools.Tools.ShowLog("_LORRATEC_Sensor_Change start", Process.GetCurrentProcess().SessionId.ToString());

                        bool isFlipOver = StaticTools.Tools.IsFlipOver();

                        StaticTools.Tools.ShowLog("_LORRATEC_Sensor_Change isFlipOver:" + isFlipOver, Process.GetCurrentProcess().SessionId.ToString());

                        StaticTools.Tools.SetLightKeyboardWithEvent(!isFlipOver);
                        StaticTools.Tools.SetGSensor(!isFlipOver);

                        StaticTools.Tools.SetTouchPad(!isFlipOver);

                        SetWifiPower(isFlipOver);

                        // Only this trigger shows a toast; a flipped device passes false, which
                        // selects the tablet notice.
                        ShowToast(!isFlipOver);

                        StaticTools.Tools.ShowLog("_LORRATEC_Sensor_Change end", Process.GetCurrentProcess().SessionId.ToString());
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                StaticTools.Tools.ShowLog("WndProc get error : " + ex.Message, Process.GetCurrentProcess().SessionId.ToString());
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Does nothing in session 0. Otherwise it starts TransformNotifierLORRATEC.exe from the
        /// program folder with "notebook" when setlaptop is true and "tablet" otherwise, and logs
        /// any failure.
        /// </summary>
        private void ShowToast(bool setlaptop)
        {
            StaticTools.Tools.ShowLog("ShowToast setlaptop:" + setlaptop, Process.GetCurrentProcess().SessionId.ToString());

            if (Process.GetCurrentProcess().SessionId != 0)
            {
                try
                {
                    TransformLib.LibToastLauncher.SessionFinder.GetLocalInteractiveSession();

                    if (setlaptop)
                        StaticTools.ApplicationLoader.RunProcessByNormal(_currentDirectory + @"\TransformNotifierLORRATEC.exe", "notebook", false);
                    else
                        StaticTools.ApplicationLoader.RunProcessByNormal(_currentDirectory + @"\TransformNotifierLORRATEC.exe", "tablet", false);

                }
                catch (Exception ex)
                {
                    StaticTools.Tools.ShowLog("ShowToast get error:" + ex.Message, Process.GetCurrentProcess().SessionId.ToString());
                }
            }
        }

        #endregion
    }
}
