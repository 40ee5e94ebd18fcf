/*
 * Singleton that turns mouse drags, touch moves, zoom steps and game-controller XML messages into
 * pan, tilt and zoom values for the active replay output, and sends each result as an XML command
 * on the PTZ server. Every input path ends in PanTiltZoom. That method writes the shared
 * per-output PtzValue, sends the command, can queue an auto-keyframe sample for a 100 ms
 * dispatcher timer to apply to the preview, and forwards changed values to the macro shortcut.
 * Mouse drags run as a small state machine keyed on the control mode: the first Update call after
 * the mode leaves NONE only anchors the cursor and the starting value, later calls step from that
 * anchor, and a global left-button-up hook ends the drag. Static members reach the single instance
 * through Instance, which builds it on first use.
 */
using Components.UI.Config;
using FrameWork.Display.CLR;
using Framework.UI.Video;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using static System.Extensions;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Runtime.ExceptionServices;
using Components.UI.Shortcuts;
using Components.UI.DDR;
using Modules2.Replay.WPF.Controls;

namespace Modules2.Replay.WPF
{
    public sealed class PtzController : IXmlMessageReceiver
    {
        #region Singleton
        /// <summary>
        /// Set at the end of the constructor; SetRTC ignores calls until then.
        /// </summary>
        static bool _loaded = false;
        /// <summary>
        /// Ratio set in the constructor that converts WPF element sizes to screen units when
        /// hit-testing the preview; stays 1 until the instance exists.
        /// </summary>
        static float dpiScalar = 1;

        /// <summary>
        /// Started each time the control mode is set to TOUCH; when it elapses, the constructor's
        /// handler drops the mode back to NONE.
        /// </summary>
        public static TouchWatchdog _Watchdog = new TouchWatchdog(250);
        /// <summary>
        /// Set by Init only after the lazy value exists; until then Instance routes through Init.
        /// </summary>
        volatile static bool Initialized = false;
        static readonly Lazy<PtzController> lazy = new Lazy<PtzController>(() => new PtzController());

        /// <summary>
        /// Unsmoothed step sizes from the previous Update call, blended at 25% into the next step;
        /// reset to zero when a drag starts.
        /// </summary>
        static double _prevDx = 0;
        static double _prevDy = 0;

        /// <summary>
        /// Last pan, tilt and zoom forwarded to the macro shortcut, so unchanged values are not
        /// sent again.
        /// </summary>
        static PtzValue m_lastPtzValues = new PtzValue();
        public static int CurrentOutputIndex => Instance.m_MainModel.ActiveOutput;
        /// <summary>
        /// Preview of the active output; OutputModels must hold an entry at that index.
        /// </summary>
        OutputVideoPreview m_CurrentPreview => Instance.m_MainModel.OutputModels[CurrentOutputIndex].CurrentOutput;

        /// <summary>
        /// Per-step gains before zoom scaling: mouse steps use MOUSE_GAIN and touch steps
        /// TOUCH_GAIN, while MOUSE_SMOOTHING weights the new step against 0.25 of the previous one.
        /// </summary>
        const double MOUSE_GAIN = 0.006;
        const double TOUCH_GAIN = 0.045;
        const double MOUSE_SMOOTHING = 0.75;

        /// <summary>
        /// Scales each controller stick reading into a per-message PTZ delta, so a full deflection
        /// of 1 moves 0.075.
        /// </summary>
        const double CONTROLLER_GAIN = 0.075;

        readonly MouseController m_MouseCntrl = new MouseController();

        /// <summary>
        /// Screen point the drag is measured from; the cursor is put back here after every step.
        /// </summary>
        Vector2 m_InitVector;

        /// <summary>
        /// When true, PanTiltZoom queues keyframe samples; the constructor sets it true.
        /// </summary>
        bool m_AutoKey;

        /// <summary>
        /// Per-output timecode and real-timecode caches, keyed by output index 0 and 1.
        /// </summary>
        readonly Dictionary<int, double> m_Tc = new Dictionary<int, double> { { 0, 0 }, { 1, 0 } };
        readonly Dictionary<int, string> m_Rtcs = new Dictionary<int, string> { { 0, "0" }, { 1, "0" } };

        /// <summary>
        /// Live PtzValue objects per output, which callers of GetCurrentValue mutate directly; only
        /// indexes 0 and 1 exist, so any other index throws KeyNotFoundException.
        /// </summary>
        readonly Dictionary<int, PtzValue> m_CurrentValue = new Dictionary<int, PtzValue>{ { 0, new PtzValue { RealTimecode = "0" } }, { 1, new PtzValue { RealTimecode = "0" } } };
        /// <summary>
        /// Snapshots waiting to become keyframes; PanTiltZoom fills it and the timer drains one per
        /// tick.
        /// </summary>
        readonly ConcurrentQueue<PtzValue> m_AutoKfQueue = new ConcurrentQueue<PtzValue>();

        /// <summary>
        /// Copy of the output's value at drag start; its Zoom is held for the whole drag.
        /// </summary>
        private PtzValue m_InitPtzValue;

        /// <summary>
        /// Time of the last queued keyframe sample, which limits the queue to one entry per 100 ms.
        /// </summary>
        DateTime m_PtzSampleTime = DateTime.UtcNow;

        PtzControlMode m_ControlMode;

        /// <summary>
        /// Setting TOUCH also restarts the watchdog, so touch mode lapses to NONE unless it is set
        /// again.
        /// </summary>
        public static PtzControlMode _ControlMode
        {
            get => Instance.m_ControlMode;
            set
            {
                Instance.m_ControlMode = value;
                if (value == PtzControlMode.TOUCH) _Watchdog.Start();
            }
        }

        readonly MainModel m_MainModel;

        /// <summary>
        /// Mode seen on the previous Update call; a change from NONE to another mode is what starts
        /// a drag.
        /// </summary>
        PtzControlMode m_PreviousControlMode;

        readonly XmlCommunicationServer m_PtzServer;

        readonly XmlCommunicationServer m_CntlrServer;

        readonly DispatcherTimer m_DispatcherTimer;

        /// <summary>
        /// True while the sticks are centred; lets ReceiveXml send one final update when they
        /// return to zero.
        /// </summary>
        bool m_ControllerStopped = true;

        /// <summary>
        /// Becomes true on the first controller_state message, when every entry in
        /// m_ControllerState is seeded with 0 so the first press counts as a new edge.
        /// </summary>
        bool m_ControllerInit;

        /// <summary>
        /// Previous reading of each controller input; buttons fire only on a change to 1.
        /// </summary>
        Hashtable m_ControllerState = new Hashtable();

        /// <summary>
        /// Controller deltas; the setters clamp to [-1, 1], so 1.5 is stored as 1.
        /// </summary>
        double m_XDelta;
        double m_YDelta;
        double m_ZDelta;

        double XDelta
        {
            get => m_XDelta;
            set
            {
                if (value < -1)
                {
                    m_XDelta = -1;
                    return;
                }
                else if (value > 1)
                {
                    m_XDelta = 1;
                    return;
                }
                m_XDelta = value;
            }
        }

        double YDelta
        {
            get => m_YDelta;
            set
            {
                if (value < -1)
                {
                    m_YDelta = -1;
                    return;
                }
                else if (value > 1)
                {
                    m_YDelta = 1;
                    return;
                }
                m_YDelta = value;
            }
        }

        double ZDelta
        {
            get => m_ZDelta;
            set
            {
                if (value < -1)
                {
                    m_ZDelta = -1;
                    return;
                }
                else if (value > 1)
                {
                    m_ZDelta = 1;
                    return;
                }
                m_ZDelta = value;
            }
        }

        /// <summary>
        /// Needs a main window to exist, because it reads that window's handle for the DPI ratio.
        /// It also needs Application.Current to be the App with a Model for later output lookups.
        /// </summary>
        private PtzController()
        {
            m_PtzServer = new XmlCommunicationServer(this, typeof(PtzController).FullName, true);
            // Controller replies arrive under this name; the refresh command asks the controller
            // side to report its state.
            m_CntlrServer = new XmlCommunicationServer(this, "UI|ptz_cntrl:response", false);
            m_CntlrServer.Send("ptz_cntrl:command", false, "<refresh/>");

            var app = Application.Current as App;
            if (app != null && app.Model != null)
            {
                m_MainModel = app.Model;
            }

            m_DispatcherTimer = new DispatcherTimer(DispatcherPriority.Background, Application.Current.Dispatcher);
            m_DispatcherTimer.Interval = TimeSpan.FromMilliseconds(100);
            // Applies at most one queued sample per tick to the current preview as a keyframe; the
            // timer stops on the first tick that finds the queue empty, and PanTiltZoom restarts
            // it.
            m_DispatcherTimer.Tick += (a, b) =>
            {
                if (m_AutoKfQueue.IsEmpty)
                {
                    m_DispatcherTimer.Stop();
                }

                if (m_AutoKfQueue.TryDequeue(out PtzValue ptz))
                {
                    m_CurrentPreview?.SetKeyframe(ptz);
                }
            };

            m_MouseCntrl.LeftButtonUp += mouseCntrl_LeftButtonUp;
            _Watchdog.Elapsed += (a, b) => _ControlMode = PtzControlMode.NONE;

            m_AutoKey = true;
            _loaded = true;

            IntPtr hdc = System.Drawing.Graphics.FromHwnd(new WindowInteropHelper(Application.Current.MainWindow).Handle).GetHdc();
            // The device value at index 88 divided by 96 gives the scale that IsNotOverPreview
            // applies to element sizes.
            dpiScalar = GetDeviceCaps(hdc, 88) / 96f;

        }

        /// <summary>
        /// Creates the singleton through the lazy value inside InvokeIfNecessary and only then
        /// marks Initialized, so later Instance reads skip this call.
        /// </summary>
        public static PtzController Init()
        {
            return Framework.UI.NetUtilities.InvokeIfNecessary(() =>
            {
                var res = lazy.Value;
                Initialized = true;
                return res;
            });
        }

        static PtzController Instance
        {
            get
            {
                if (!Initialized)
                {
                    return Init() ?? lazy.Value;
                }
                return lazy.Value;
            }
        }
        #endregion

        /// <summary>
        /// Mirror of the Win32 point layout for GetCursorPos; converts implicitly to a WPF Point.
        /// </summary>
        private struct POINT
        {
            public int X;
            public int Y;

            public static implicit operator Point(POINT point)
            {
                return new Point(point.X, point.Y);
            }
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool ReleaseCapture();

        [DllImport("user32.dll")]
        static extern IntPtr SetCapture(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool GetCursorPos(out POINT lpPoint);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool SetCursorPos(int x, int y);

        [DllImport("gdi32.dll")]
        internal static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        /// <summary>
        /// True from the start of a drag until EndPtz.
        /// </summary>
        public static bool IsInPtz => Instance.m_IsInPtz;

        bool m_IsInPtz;

        /// <summary>
        /// Called on each input move. Touch callers pass the anchor and the current point, while
        /// mouse callers rely on the cursor position. Does nothing unless a drag is active or the
        /// cursor is over the preview, and in NONE mode it only records the mode.
        /// </summary>
        public static void Update(bool touch = false, Point init = new Point(), Point newPtn = new Point())
        {
            if (!IsInPtz && IsNotOverPreview())
            {
                return;
            }

            Instance.m_MouseCntrl.Hook();

            // Before the drag begins the cursor shows the move shape; during the drag it is
            // hidden.
            if (!IsInPtz && Mouse.OverrideCursor != Cursors.None)
            {
                Mouse.OverrideCursor = Cursors.SizeAll;
            }

            if (IsInPtz && Mouse.OverrideCursor != Cursors.None)
            {
                Mouse.OverrideCursor = Cursors.None;
            }

            var XY = GetCursorPosition();

            Vector2 XYVector = new Vector2((float)XY.X, (float)XY.Y);

            // Touch coordinates replace the cursor reading and re-anchor on every call, so each
            // step is measured from the caller's start point.
            if (touch)
            {
                XYVector = new Vector2((float)newPtn.X, (float)newPtn.Y);
                Instance.m_InitVector = new Vector2((float)init.X, (float)init.Y);
            }
            if (_ControlMode == PtzControlMode.NONE)
            {
                Instance.m_PreviousControlMode = _ControlMode;
                return;
            }
            else if (Instance.m_PreviousControlMode == PtzControlMode.NONE && _ControlMode != PtzControlMode.NONE)
            {
                _prevDx = 0;
                _prevDy = 0;
                Instance.m_IsInPtz = true;

                Instance.m_InitPtzValue = GetCurrentValue(CurrentOutputIndex).Copy();

                XY = GetCursorPosition();
                Instance.m_InitVector = new Vector2((float)XY.X, (float)XY.Y);

                if (touch)
                {
                    Instance.m_InitVector = new Vector2((float)init.X, (float)init.Y);
                }

                Mouse.OverrideCursor = Cursors.None;

                Instance.m_PreviousControlMode = _ControlMode;

                return;
            }

            // Only whether the pointer moved matters: Math.Sign of an absolute value is 0 or 1, so
            // each call moves by a fixed step whatever the distance.
            float dx = Math.Abs(Instance.m_InitVector.X - XYVector.X);
            float dy = Math.Abs(Instance.m_InitVector.Y - XYVector.Y);
            var ptzValues = GetCurrentValue(CurrentOutputIndex);
            double gain = MOUSE_GAIN;


            if (_ControlMode == PtzControlMode.TOUCH)
            {
                gain = TOUCH_GAIN;
            }

            // Worked step: at zoom 0 the scalar is 2, so a mouse step is 2 × 0.006 = 0.012. The
            // first smoothed step is 0.012 × 0.75 = 0.009, and later ones are 0.009 + 0.012 × 0.25
            // = 0.012.
            double deltaXPixels = GetZoomScalar(ptzValues.Zoom) * Math.Sign(dx) * gain;
            double deltaYPixels = GetZoomScalar(ptzValues.Zoom) * Math.Sign(dy) * gain;

            double tempDx = deltaXPixels*MOUSE_SMOOTHING + _prevDx*.25;
            double tempDy = deltaYPixels*MOUSE_SMOOTHING + _prevDy*.25;

            // Direction is inverted: moving right or down lowers pan or tilt, and moving left or
            // up raises it.
            if (XYVector.X > Instance.m_InitVector.X)
            {
                tempDx = SetSign(tempDx, -1);
            }

            if (XYVector.X < Instance.m_InitVector.X)
            {
                tempDx = SetSign(tempDx, 1);
            }

            if (XYVector.Y > Instance.m_InitVector.Y)
            {
                tempDy = SetSign(tempDy, -1);
            }

            if (XYVector.Y < Instance.m_InitVector.Y)
            {
                tempDy = SetSign(tempDy, 1);
            }

            // The step is added to the output's current pan and tilt, then clamped to [-1, 1].
            tempDx += ptzValues.Pan;
            tempDy += ptzValues.Tilt;

            if (tempDx > 1)
            {
                tempDx = 1;
            }
            else if (tempDx < -1)
            {
                tempDx = -1;
            }

            if (tempDy > 1)
            {
                tempDy = 1;
            }
            else if (tempDy < -1)
            {
                tempDy = -1;
            }

            // History keeps the raw steps, not the smoothed ones.
            _prevDx = deltaXPixels;
            _prevDy = deltaYPixels;

            // Zoom stays at the value captured when the drag started.
            PanTiltZoom(tempDx, tempDy, Instance.m_InitPtzValue.Zoom);
            Instance.m_PreviousControlMode = _ControlMode;

            // Returning the cursor to the anchor makes each following call a fresh offset from the
            // same point.
            SetCursorPos((int)Instance.m_InitVector.X, (int)Instance.m_InitVector.Y);
        }

        /// <summary>
        /// Linear from 2 at zoom 0 to 1.5 at zoom 1, so steps shrink as zoom rises.
        /// </summary>
        static double GetZoomScalar(double zoom) => -.5 * zoom + 1 + 1;

        /// <summary>
        /// Hit-tests the screen cursor against the preview, minus a strip the height of its HUD
        /// grid, with sizes scaled by dpiScalar. Returns false when there is no preview or any step
        /// throws, which callers treat as being over the preview.
        /// </summary>
        public static bool IsNotOverPreview()
        {
            try
            {
                if (Instance.m_CurrentPreview == null) { return false; }
                double offset = Instance.m_CurrentPreview.HudGrid.ActualHeight * dpiScalar;
                Point topLeftPreview = Instance.m_CurrentPreview.TransformToAncestor(Application.Current.MainWindow)
                                                       .Transform(new Point(0, 0));
                topLeftPreview = Application.Current.MainWindow.PointToScreen(topLeftPreview);

                GetCursorPos(out POINT mousePos);

                Point mouseLocation = new Point(mousePos.X, mousePos.Y);

                Rect previewRect = new Rect(topLeftPreview.X, topLeftPreview.Y, Instance.m_CurrentPreview.ActualWidth * dpiScalar, Instance.m_CurrentPreview.ActualHeight * dpiScalar - offset);

                var outside = !previewRect.Contains(mouseLocation);

                Point topLeftGrid = Instance.m_CurrentPreview.HudGrid.TransformToAncestor(Application.Current.MainWindow)
                                                             .Transform(new Point(0, 0));
                topLeftGrid = Application.Current.MainWindow.PointToScreen(topLeftGrid);
                Rect gridRect = new Rect(topLeftGrid.X, topLeftGrid.Y, Instance.m_CurrentPreview.HudGrid.ActualWidth * dpiScalar, Instance.m_CurrentPreview.HudGrid.ActualHeight * dpiScalar);

                // When the cursor is outside both the preview area and the HUD grid, the hover
                // cursor is restored; ResetCursor does nothing during a drag.
                if (outside && !gridRect.Contains(mouseLocation))
                {
                    ResetCursor();
                }

                return outside;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the mouse hook, restores the arrow and refocuses the main window. It also sets
        /// the mode to NONE, so the next Update must re-arm a drag.
        /// </summary>
        public static void EndPtz()
        {
            if (!Instance.m_IsInPtz)
            {
                return;
            }
            
            Instance.m_MouseCntrl.Unhook();
            Mouse.OverrideCursor = Cursors.Arrow;
            _ControlMode = PtzControlMode.NONE;
            Application.Current.MainWindow.Focus();
            Instance.m_IsInPtz = false;
        }

        public static void ResetCursor()
        {
            if (Instance.m_IsInPtz) return;
            Instance.m_MouseCntrl.Unhook();
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        /// <summary>
        /// Raised by the mouse hook installed in Update, so releasing the left button anywhere ends
        /// the drag.
        /// </summary>
        static void mouseCntrl_LeftButtonUp(MSLLHOOKSTRUCT mouseStruct)
        {
            EndPtz();
        }

        /// <summary>
        /// Always allows auto-keyframing, unlike UpdatePtz called with its override set.
        /// </summary>
        public static void UpdatePtzOffsets(double pandx, double tiltdx, double zoomdx)
        {
            UpdatePtz(pandx, tiltdx, zoomdx, false);
        }

        /// <summary>
        /// Adds the deltas to the active output's value and clamps pan and tilt to [-1, 1] and zoom
        /// to [0, 1]; zoom 0.98 + 0.05 gives 1. The clamped values then go through PanTiltZoom.
        /// </summary>
        public static void UpdatePtz(double pandx, double tiltdx, double zoomdx, bool overrideAutoSet = false)
        {
            PtzValue ptzValue = GetCurrentValue(CurrentOutputIndex);
            ptzValue.Pan += pandx;
            ptzValue.Tilt += tiltdx;
            ptzValue.Zoom += zoomdx;

            if (ptzValue.Pan > 1)
            {
                ptzValue.Pan = 1;
            }
            else if (ptzValue.Pan < -1)
            {
                ptzValue.Pan = -1;
            }
            if (ptzValue.Tilt > 1)
            {
                ptzValue.Tilt = 1;
            }
            else if (ptzValue.Tilt < -1)
            {
                ptzValue.Tilt = -1;
            }
            if (ptzValue.Zoom > 1)
            {
                ptzValue.Zoom = 1;
            }
            else if (ptzValue.Zoom < 0)
            {
                ptzValue.Zoom = 0;
            }
            PanTiltZoom(ptzValue.Pan, ptzValue.Tilt, ptzValue.Zoom, overrideAutoSet);
        }

        /// <summary>
        /// Overwrites the stored values for the given output without sending a command, keyframing
        /// or notifying macros. Skipped when there is no preview or while the active output's HUD
        /// reports play.
        /// </summary>
        public static void SetPtzNoAction(double p, double t, double z, int output)
        {
            var preview = Instance.m_MainModel?.Output(Instance.m_MainModel.ActiveOutput).CurrentOutput;
            if (preview == null)
            {
                return;
            }
            if (preview.Models != null)
            {
                if (preview.Models.Hud != null)
                {
                    if (preview.Models.Hud.PlaybackState == HeadsUpDisplayModel.PBStateEnum.ePlay)
                    {
                        return;
                    }
                }
            }
            PtzValue ptzValues = GetCurrentValue(output);
            ptzValues.Pan = p;
            ptzValues.Tilt = t;
            ptzValues.Zoom = z;
        }

        /// <summary>
        /// Gives value the sign of sign; zero stays zero because 0 times anything is 0.
        /// </summary>
        private static double SetSign(double value, int sign)
        {
            if (Math.Sign(value) != Math.Sign(sign))
            {
                return value * Math.Sign(sign);
            }
            return value;
        }

        /// <summary>
        /// Steps zoom by scalar × sign, clamped to [0, 1], and is ignored while the cursor is off
        /// the preview. When zooming out, pan and tilt are scaled by the new zoom, pulling the view
        /// toward centre: pan 0.5 at zoom 0.5 stepping to 0.45 becomes pan 0.225.
        /// </summary>
        public static void Zoom(int sign, double scalar = .05)
        {
            if (IsNotOverPreview())
            {
                return;
            }
            var values = GetCurrentValue(CurrentOutputIndex);
            double currentZoom = values.Zoom;
            double newZoom = currentZoom + scalar * sign;
            if (newZoom > 1)
            {
                newZoom = 1;
            }
            else if (newZoom < 0)
            {
                newZoom = 0;
            }
            if (newZoom < currentZoom)
            {
                PanTiltZoom(values.Pan * newZoom, values.Tilt * newZoom, newZoom);
            }
            else
            {
                PanTiltZoom(values.Pan, values.Tilt, newZoom);
            }
        }

        /// <summary>
        /// Returns the shared object itself, so a caller's edits are the stored state.
        /// </summary>
        public static PtzValue GetCurrentValue(int previewIndex)
        {
            return Instance.m_CurrentValue[previewIndex];
        }

        /// <summary>
        /// Zeroes the stored values and sends a zero command directly. This skips the live check,
        /// keyframe queueing and macro notification that PanTiltZoom performs.
        /// </summary>
        public static void CenterPtz()
        {
            var values = GetCurrentValue(CurrentOutputIndex);
            values.Pan = 0; values.Tilt = 0; values.Zoom = 0;
            Instance.m_PtzServer?.Send("playback:command", false, string.Format("<ntk_ptz_pan_tilt_zoom output_idx=\"{0}\" pan=\"{1}\" tilt=\"{2}\" zoom=\"{3}\"/>", CurrentOutputIndex, 0, 0, 0));
        }

        /// <summary>
        /// Ignored until the constructor has run; the index must be 0 or 1, since GetCurrentValue
        /// has no other entries.
        /// </summary>
        public static void SetRTC(string rtc, int outputIndex)
        {
            if (!_loaded) return;
            Instance.m_Rtcs[outputIndex] = rtc;
            PtzValue ptzValues = GetCurrentValue(outputIndex);
            ptzValues.RealTimecode = Instance.m_Rtcs[outputIndex];
        }

        public static string GetRTC(int outputIndex)
        {
            return Instance.m_Rtcs[outputIndex];
        }

        public static string GetRTC()
        {
            return Instance.m_Rtcs[CurrentOutputIndex];
        }

        /// <summary>
        /// Caches the timecode and copies it into the output's PtzValue, so keyframe snapshots
        /// carry it.
        /// </summary>
        public static void SetTC(double tc, int outputIndex)
        {
            Instance.m_Tc[outputIndex] = tc;
            var ptzValues = GetCurrentValue(outputIndex);
            ptzValues.Timecode = Instance.m_Tc[outputIndex];
        }

        public static double GetTC(int outputIndex)
        {
            return Instance.m_Tc[outputIndex];
        }

        public static double GetTC()
        {
            return Instance.m_Tc[CurrentOutputIndex];
        }

        /// <summary>
        /// Common sink for every PTZ change; does nothing when the active output is live. It writes
        /// into the active output's stored value, and zoom 0 forces pan and tilt back to 0.
        /// </summary>
        public static void PanTiltZoom(double p, double t, double z, bool overrideAKf = false, bool sendtoMacro = true)
        {
            if (Instance.m_MainModel?.Output(Instance.m_MainModel.ActiveOutput).ActiveMode == OutputModel.Mode.eLive)
            {
                return;
            }
            var values = GetCurrentValue(CurrentOutputIndex);
            values.Pan = p;
            values.Tilt = t;
            values.Zoom = z;
            if (z == 0)
            {
                values.Pan = 0;
                values.Tilt = 0;
            }
            // Invariant culture keeps the decimal separator a dot whatever the system locale.
            Instance.m_PtzServer?.Send("playback:command", false, $"<ntk_ptz_pan_tilt_zoom output_idx=\"{CurrentOutputIndex}\" " +
                                       "pan=\"" + values.Pan.ToString(CultureInfo.InvariantCulture) + "\" " +
                                       "tilt=\"" + values.Tilt.ToString(CultureInfo.InvariantCulture) + "\" " +
                                       "zoom=\"" + values.Zoom.ToString(CultureInfo.InvariantCulture) + "\"/>");

            // Samples are taken at most every 100 ms; queueing a copy keeps later edits to the
            // shared value out of the keyframe.
            if (!overrideAKf && Instance.m_AutoKey)
            {
                if ((DateTime.UtcNow - Instance.m_PtzSampleTime).TotalMilliseconds >= 100)
                {
                    Instance.m_AutoKfQueue.Enqueue(values.Copy());
                    Instance.m_PtzSampleTime = DateTime.UtcNow;
                    if (!Instance.m_DispatcherTimer.IsEnabled) Instance.m_DispatcherTimer.Start();
                }
            }

            // Only changed values reach the macro, as rounded percentages: pan 0.256 rounds to
            // 0.26 and is sent as about 26.
            if (sendtoMacro)
            {
                if (m_lastPtzValues != null)
                {
                    if (m_lastPtzValues.Zoom != values.Zoom || m_lastPtzValues.Tilt != values.Tilt || m_lastPtzValues.Pan != values.Pan)
                    {
                        ShortcutEventArgs args = new ShortcutEventArgs();
                        args.ShortcutName = "keyframe_ptz";
                        args.SetValue("pan", Math.Round(values.Pan,2) * 100);
                        args.SetValue("tilt", Math.Round(values.Tilt,2) * 100);
                        args.SetValue("zoom", Math.Round(values.Zoom,2) * 100);
                        Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);

                        m_lastPtzValues.Pan = values.Pan;
                        m_lastPtzValues.Tilt = values.Tilt;
                        m_lastPtzValues.Zoom = values.Zoom;
                    }
                }
            }
        }

        /// <summary>
        /// Sends the end-of-move notice for the active output.
        /// </summary>
        public static void PTZComplete()
        {
            Instance.m_PtzServer?.Send("playback:command", false, $"<ntk_ptz_complete output_idx=\"{CurrentOutputIndex}\"/>");
        }

        /// <summary>
        /// Handles messages from the controller server. A device_name attribute only posts a
        /// connection notice, while controller_state messages drive shortcuts and PTZ. Any missing
        /// attribute in a controller_state message makes its cast throw.
        /// </summary>
        public void ReceiveXml(XElement xml)
        {
            if(xml.HasAttribute("device_name"))
            {
                string name = xml.Attribute("device_name").Value;
                NotificationSystem.Instance.AddMessage(name + " connected.", PriorityLevel.VERYLOW);
            }
            else if (xml.Name.LocalName.Equals("controller_state"))
            {
                int refresh = (int)xml.Attribute("btn_y");
                int videowall = (int)xml.Attribute("btn_x");
                int panic = (int)xml.Attribute("btn_b");
                int transition = (int)xml.Attribute("btn_a");
                int e_stop = (int)xml.Attribute("btn_rs");
                int drive = (int)xml.Attribute("btn_ls");
                double shuttle = (double)xml.Attribute("shuttle");
                double pan = (double)xml.Attribute("pan");
                double tilt = (double)xml.Attribute("tilt");
                double zoom = (double)xml.Attribute("zoom");

                if (!m_ControllerInit)
                {
                    m_ControllerInit = true;
                    m_ControllerState["y"] = 0;
                    m_ControllerState["x"] = 0;
                    m_ControllerState["b"] = 0;
                    m_ControllerState["a"] = 0;
                    m_ControllerState["rs"] = 0;
                    m_ControllerState["ls"] = 0;
                    m_ControllerState["shuttle"] = 0;
                    m_ControllerState["pan"] = 0;
                    m_ControllerState["tilt"] = 0;
                    m_ControllerState["zoom"] = 0;
                }

                // A shuttle reading takes priority: when it yields a non-zero jog, the jog
                // shortcut fires and the method returns before buttons or sticks are handled or
                // state is saved. Shuttle 0.5 gives jog 24; 0.01 gives 0.48, truncated to 0, so
                // processing continues.
                if (shuttle != 0)
                {
                    ShortcutEventArgs jogArgs = new ShortcutEventArgs();
                    jogArgs.Value = (int)(shuttle*48);
                    if ((int)jogArgs.Value != 0)
                    {
                        Shortcuts.GetShortcuts().TriggerShortcut("jog", jogArgs);
                        return;
                    }
                }

                // A stick reading of 1 becomes 0.075, and the setters clamp to [-1, 1].
                XDelta = pan * CONTROLLER_GAIN;
                YDelta = tilt * CONTROLLER_GAIN;
                ZDelta = zoom * CONTROLLER_GAIN;

                // Edge detection: a shortcut fires only when a button reads 1 now and did not on
                // the previous message, so holding a button fires it once.
                if (refresh == 1 && (int)m_ControllerState["y"] != 1)
                {
                    Shortcuts.GetShortcuts().TriggerShortcut("keyframe_save");
                }
                if (videowall == 1 && (int)m_ControllerState["x"] != 1)
                {
                    Shortcuts.GetShortcuts().TriggerShortcut("keyframe_toggle");
                }
                if (panic == 1 && (int)m_ControllerState["b"] != 1)
                {
                    Shortcuts.GetShortcuts().TriggerShortcut("stop");
                }
                if (transition == 1 && (int)m_ControllerState["a"] != 1)
                {
                    Shortcuts.GetShortcuts().TriggerShortcut("play");
                }
                if (e_stop == 1 && (int)m_ControllerState["rs"] != 1)
                {
                    Shortcuts.GetShortcuts().TriggerShortcut("keyframe_next");
                }
                if (drive == 1 && (int)m_ControllerState["ls"] != 1)
                {
                    Shortcuts.GetShortcuts().TriggerShortcut("keyframe_previous");
                }

                // Stored after the edge checks, so the next message compares against this one.
                m_ControllerState["y"] = refresh;
                m_ControllerState["x"] = videowall;
                m_ControllerState["b"] = panic;
                m_ControllerState["a"] = transition;
                m_ControllerState["rs"] = e_stop;
                m_ControllerState["ls"] = drive;
                m_ControllerState["shuttle"] = shuttle;
                m_ControllerState["pan"] = pan;
                m_ControllerState["tilt"] = tilt;
                m_ControllerState["zoom"] = zoom;

                // When the sticks return to centre, one final zero-delta update is sent so the
                // last position is sent and keyframed.
                if (XDelta == 0 && YDelta == 0 && ZDelta == 0)
                {
                    if (!m_ControllerStopped)
                    {
                        if (Instance.m_AutoKey)
                        {
                            UpdatePtz(XDelta, YDelta, ZDelta);
                        }
                        else
                        {
                            UpdatePtz(XDelta, YDelta, ZDelta, true);
                        }
                        m_ControllerStopped = true;

                    }
                    return;
                }

                // Auto-keyframing follows m_AutoKey; with it off, the override suppresses
                // queueing.
                if (Instance.m_AutoKey)
                {
                    UpdatePtz(XDelta, YDelta, ZDelta);
                }
                else
                {
                    UpdatePtz(XDelta, YDelta, ZDelta, true);
                }

                m_ControllerStopped = false;



            }
        }

        /// <summary>
        /// Screen position of the cursor, converted through the implicit POINT operator.
        /// </summary>
        private static Point GetCursorPosition()
        {
            GetCursorPos(out POINT point);
            return point;
        }
    }
}
