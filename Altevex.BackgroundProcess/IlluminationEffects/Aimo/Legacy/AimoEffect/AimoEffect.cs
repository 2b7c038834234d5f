/*
 * Drives an animated lighting effect on a 48 by 27 colour grid and sends the frames to the
 * connected devices. Init sets up the AimoFX Engine for the given device PIDs, reads the real
 * frame geometry, and then builds a LightContainer and the click, EasyShift and DPI event helpers.
 * Start launches two threads. The effect thread composes frames into a queue, and the render
 * thread takes them out and passes them to Engine.Render. SendEvent raises flags in the playing
 * array, and the effect thread uses them to layer event colours over the base light colour.
 * threadLock is shared with LightContainer. Init must run before any other call.
 */
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Extensions;
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoEffect.Events;
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoEffect.Helper;
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoFX;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoEffect
{
    public class AimoEffect
    {
        /// <summary>
        /// Filled from the Engine for the current device set in Init and again in UpdatePIDs. Each
        /// Light copies these in its constructor, so they must be set before any LightContainer is
        /// built.
        /// </summary>
        public Rectangle actualFrameRect;
        public Size actualFrameSize;
        /// <summary>
        /// Logical grid of the effect, set to 48 by 27 by the constructor. The frame array and both
        /// pixel loops use it, and Light takes it as its theoreticalFrameSize.
        /// </summary>
        public Size size;
        #region Color handling
        public byte[] GetLedSettings
        {
            get
            {
                return ledSetting;
            }

            set
            {
                ledSetting = value;
            }
        }

        public Color CMax
        {
            get
            {
                return cMax;
            }

            set
            {
                cMax = value;
            }
        }

        public Color CMin
        {
            get
            {
                return cMin;
            }

            set
            {
                cMin = value;
            }
        }

        public bool IsTranstitioning
        {
            get
            {
                return isTranstitioning;
            }

            set
            {
                isTranstitioning = value;
            }
        }
        #endregion

        #region static events
        /// <summary>
        /// These ids are the eventNum values accepted by SendEvent and also the indexes into the
        /// ten-slot playing array.
        /// </summary>
        private const int _EVENT_MUTE = 0;
        private const int _EVENT_DPI = 1;
        private const int _EVENT_TIMEOUT = 2;
        private const int _EVENT_APPLICATION_START = 3;
        private const int _EVENT_VOLUME = 4;
        private const int _EVENT_BASE = 5;
        private const int _EVENT_CLICK = 6;
        private const int _EVENT_MOUSE = 7;
        private const int _EVENT_EASY_SHIFT = 8;
        private const int _EVENT_SCROLL = 9;
        #endregion

        #region Private Variables
        private bool bStarted = false;
        private bool bRunning = false;
        private Thread tEffectThread;
        private Thread tRenderThread;
        private float fSpeed;
        /// <summary>
        /// Brightness used by Light when it saturates colours. It stays 0.5 until SetBrightness is
        /// called, and SetBrightness can at most reach 255/512, about 0.498.
        /// </summary>
        private float fBri = 0.5f;
        private const float _fInternalSpeed = 0.75f;
        private Color cMax;
        private Color cMin;
        /// <summary>
        /// One buffer is reused for every frame. A pixel that no layer assigns keeps the colour it
        /// had in the previous frame.
        /// </summary>
        private Color[,] frame;
        private Random rng = new Random();
        private LightContainer light;
        private bool isTranstitioning = false;
        /// <summary>
        /// Producer/consumer queue between the effect and render threads. Both threads lock on the
        /// queue itself, not on threadLock.
        /// </summary>
        private Queue<Color[,]> frameBuffer = new Queue<Color[,]>();
        /// <summary>
        /// One flag per event id. SendEvent sets a flag, and the effect thread clears it when the
        /// event's Tick reports the event as finished.
        /// </summary>
        private bool[] playing = new bool[10];
        private byte[] ledSetting;
        /// <summary>
        /// The colour theme advances once every five composed frames. At the 33 ms pace of the
        /// effect thread that is roughly every 165 ms.
        /// </summary>
        private const int framesTillNextColorTheme = 5;
        private int curentFrame = 0;
        private string[] sPids;
        private int[] pids;
        /// <summary>
        /// The same object is passed to LightContainer, so light updates and the geometry changes
        /// in UpdatePIDs exclude each other.
        /// </summary>
        private object threadLock;

        private ClickImpulseEventBouncy clickImpulseEvent;
        private EasyShiftEventBouncy easyShiftEvent;
        private DpiEvent dpiEvent;
        #endregion


        #region Properties
        /// <summary>
        /// Returns the current brightness of the effect
        /// </summary>
        public float Brightness
        {
            get
            {
                return fBri;
            }
            private set
            {

            }
        }

        public string VERSION
        {
            get
            {
                // Reads the file version of the assembly that contains this code, every time the
                // property is read.
                return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            }
            private set
            {

            }
        }

        ///<summary>
        ///Returns all PIDs of compatible devices in string form
        /// </summary>
        public string[] SPids
        {
            get
            {
                return sPids;
            }
            private set
            {

            }
        }
        /// <summary>
        /// Returns the effects pseudorandom number generator
        /// </summary>
        public Random Rng
        {
            get
            {
                return rng;
            }
            private set
            {

            }
        }
        /// <summary>
        /// Returns all PIDs of compatible devices in int form
        /// </summary>
        public int[] Pids
        {
            get
            {
                return pids;
            }
            private set
            {

            }
        }
        #endregion


        /// <summary>
        /// Creates an effect object.
        /// </summary>
        public AimoEffect()
        {
            size = new Size(48, 27);
            threadLock = new object();
        }

        /// <summary>
        /// Initializes the effect.
        /// </summary>
        /// <param name="pids">PIDs of all compatible devices connected to the system</param>
        public void Init( int[] pids = null, bool pUseOutput = false)
        {
            // pids must not be null, because Array.ConvertAll and Select both throw on a null
            // array.
            this.pids = pids;
            #region AimoFX Init


            Console.WriteLine("AimoEffect.Init({0})", string.Join(",", Array.ConvertAll(pids, x => x.ToString("X4"))));

            // The Engine has to know the devices before the actual frame size and rect can be
            // queried for their PIDs.
            Engine.InitEngine(size, pUseOutput);
            Engine.InitDevices(pids, 2, false);

            sPids = pids.Select(x => x.ToString("x4")).ToArray();

            #endregion
            actualFrameSize = Engine.GetSizeOfActualFrame(SPids);
            actualFrameRect = Engine.GetRectOfActualFrame(SPids);

            // InitSettings and the geometry come first because LightContainer's Lights read
            // parent.Pids, actualFrameRect, actualFrameSize, size and Rng in their constructors.
            InitSettings();
            light = new LightContainer(this, threadLock);
            frame = new Color[size.Width, size.Height];
            clickImpulseEvent = new ClickImpulseEventBouncy(SPids);
            easyShiftEvent = new EasyShiftEventBouncy(SPids);
            dpiEvent = new DpiEvent(SPids);
        }

        public void UpdatePIDs(int[] pids = null)
        {
            this.pids = pids;
            // Lights are rebuilt for the new PIDs first. The geometry and event helpers are then
            // refreshed under threadLock, so the effect thread never sees them half updated.
            Engine.UpdateDevices(pids, 2, false);
            var sPids = pids.Select(x => x.ToString("x4")).ToArray();
            light.UpdatePIDs(pids);
            lock (threadLock)
            {
                actualFrameSize = Engine.GetSizeOfActualFrame(sPids);
                actualFrameRect = Engine.GetRectOfActualFrame(sPids);
                light.CalculateBoundaries();
                clickImpulseEvent.UpdatePIDs(sPids);
                easyShiftEvent.UpdatePIDs(sPids);
                dpiEvent.UpdatePIDs(sPids);
            }
        }

        /// <summary>
        /// Starts the thread for the effect to be rendered on.
        /// </summary>
        public void Start()
        {
            // The base gradient flag has to be on, or the effect thread would assign no colour at
            // all.
            playing[_EVENT_BASE] = true;
            bStarted = true;
            bRunning = true;
            // Both loops run while bStarted is true, so they keep going until Stop clears it.
            tEffectThread = new Thread(() => { EffectThread(); });
            tEffectThread.Name = "EffectThread";
            tRenderThread = new Thread(() => { RenderThread(); });
            tRenderThread.Name = "RenderThread";
            tEffectThread.Start();
            tRenderThread.Start();
        }

        public void Stop()
        {
            // The flags are cleared under threadLock, and then both threads are joined. Start must
            // have run first, because the thread fields are used here.
            playing[_EVENT_BASE] = false;
            lock (threadLock)
            {
                bStarted = false;
                bRunning = false;
            }
            if (tEffectThread.IsAlive)
            {
                tEffectThread.Join();
            }
            if (tRenderThread.IsAlive)
            {
                tRenderThread.Join();
            }
        }

        public bool StopB()
        {
            Stop();
            return true;
        }

        public void SetSpeed(byte pSpeed)
        {
        }

        public void SetBrightness(byte pBrightness)
        {
            // The value is clamped to at least 1 and divided by 512. For example, 128 gives 0.25
            // and 0 becomes 1, which gives about 0.00195.
            pBrightness = Math.Max((byte)1, pBrightness);
            lock (threadLock)
                fBri = (float)pBrightness / 512.0f;
            Console.WriteLine("AimoEffect::SetBrightness Set brightness to: {0}; given parameter was: {1}", fBri, (int)pBrightness);
        }

        public void SetColorTheme(byte pMinR, byte pMinG, byte pMinB, byte pMaxR, byte pMaxG, byte pMaxB, float pSpeed)
        {
        }

        public void SetColorTheme(byte pMinR, byte pMinG, byte pMinB, byte pMaxR, byte pMaxG, byte pMaxB)
        {
        }

        public void SetColorTheme(Color min, Color max, float pSpeed = 0.5f)
        {
        }

        public byte GetElement(int elementNum)
        {
            // An index outside the array returns the array length instead of an element. With 10
            // settings, GetElement(12) returns 10. InitLedSettings must have stored data first.
            if (elementNum < ledSetting.Length && elementNum >= 0)
            {
                return ledSetting[elementNum];
            }
            return (byte)ledSetting.Length;
        }

        /// <summary>
        /// Reads the LED data of the device with the given PID and stores a copy of it as the LED settings.
        /// </summary>
        /// <param name="pid">PID of the device</param>
        /// <param name="len">For now unused</param>
        public void InitLedSettings(int pid, int len)
        {
            try
            {
                lock (threadLock)
                {
                    var tmpBuffer = AimoFX.Engine.GetLedData(pid.ToString("X4"));
                    // Clone keeps the stored settings from sharing the array returned by
                    // Engine.GetLedData.
                    ledSetting = (byte[])tmpBuffer.Clone();
                }
            }
            catch (ArgumentException e)
            {
                // On an ArgumentException only the message is printed, and ledSetting keeps its
                // previous value.
                Console.WriteLine(e.Message);
            }
        }

        #region Effect / Render Threads
        private void EffectThread()
        {
            while (bStarted)
            {
                // While a colour layer is being composed, the theme counter decides when the light
                // moves on to its next hue.
                if (bRunning)
                {
                    //To avoid animations that duplicate switching colors too fast, we switch between color themes not instantly but after a predefined framenumber
                    if (curentFrame >= framesTillNextColorTheme)
                    {
                        NextColorTheme();
                        curentFrame = 0;
                    }

                    // Frames are only produced while at most five are queued, so the queue holds
                    // up to six frames ahead of the renderer.
                    if (frameBuffer.Count <= 5)
                    {
                        //Static lighting
                        if (!playing[_EVENT_SCROLL])
                            light.MoveLightVivid(fSpeed * _fInternalSpeed);
                        // Tick returning true ends an event, so the flag is set to the negation of
                        // Tick's result.
                        if (playing[_EVENT_DPI])
                            playing[_EVENT_DPI] = !dpiEvent.Tick();
                        if (playing[_EVENT_CLICK])
                            playing[_EVENT_CLICK] = !clickImpulseEvent.Tick();
                        if (playing[_EVENT_EASY_SHIFT])
                            playing[_EVENT_EASY_SHIFT] = !easyShiftEvent.Tick();

                        for (int y = 0; y < size.Height; y++)
                        {
                            for (int x = 0; x < size.Width; x++)
                            {
                                Color tmpColor = new Color();
                                bool colorAssigned = false;

                                Point tmpPoint = new Point(x, y);
                                //Aimo Gradient
                                if (playing[_EVENT_BASE])
                                {
                                    try
                                    {
                                        // A failure in the base layer leaves tmpColor as the
                                        // default colour. The layers below still run on that
                                        // value.
                                        Color getBaseEffectColor = light.GetColorAtPoint(new Point(x, y), size);
                                        tmpColor = getBaseEffectColor;
                                        colorAssigned = true;
                                    } 
                                    catch (Exception)
                                    {
                                    }
                                }
                                
                                // The scroll flag only suppresses MoveLightVivid for the frame
                                // that follows a scroll event. It is cleared at the first pixel.
                                if (playing[_EVENT_SCROLL])

                                    playing[_EVENT_SCROLL] = false;
                                // Layers run in the order EasyShift, click, DPI. Each one receives
                                // the colour so far, so a later layer can cover an earlier one.
                                if (playing[_EVENT_EASY_SHIFT])
                                {
                                    try
                                    {
                                        Color getEasyShiftColor = easyShiftEvent.GetColorAtPoint(new Point(x,y), tmpColor);
                                        tmpColor = getEasyShiftColor;
                                        colorAssigned = true;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                    
                                if (playing[_EVENT_CLICK])
                                {
                                    try { 
                                        // light.GetColorAtDistance ignores its argument and
                                        // returns the centre blend of the first light.
                                        Color? getClickColor = clickImpulseEvent.GetColorAtPoint(new Point(x, y), tmpColor, light.GetColorAtDistance(0));
                                        // If the helper returns null, this cast throws. The catch
                                        // then leaves the pixel with the colour from the earlier
                                        // layers.
                                        tmpColor = (Color)getClickColor;
                                        colorAssigned = true;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                    
                                if (playing[_EVENT_DPI])
                                {
                                    try
                                    {
                                        Color getDPIColor = dpiEvent.GetColorAtPoint(new Point(x, y), tmpColor);
                                        tmpColor = getDPIColor;
                                        colorAssigned = true;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }

                                if (colorAssigned)
                                {
                                    frame[x, y] = tmpColor;
                                }
                            }                            
                        }


                        curentFrame++;
                        lock (frameBuffer)
                            frameBuffer.Enqueue((Color[,])frame.Clone());
                        // This gives about 30 composed frames per second.
                        Thread.Sleep(33);
                    }

                }
            }
        }

        public void SendEvent(byte eventNum, int additionalInfo, byte speed, int PID, byte eventColorRed, byte eventColorGreen, byte eventColorBlue)
        {
            // Only scroll, click, DPI and EasyShift ids are handled here. Any other eventNum is
            // ignored.
            if (eventNum == _EVENT_SCROLL)      //Speedwheel
            {
                playing[_EVENT_SCROLL] = true;
                light.MoveBy(additionalInfo);
            }
            else if (eventNum == _EVENT_CLICK)      //Click Impulse
            {
                // For PID 0x307A the incoming click index is lowered by one before it reaches the
                // click helper.
                if(PID == 0x307A)
                {
                    additionalInfo--;
                }
                clickImpulseEvent.SendClick(additionalInfo, PID);
                playing[_EVENT_CLICK] = true;
                
            }
            else if (eventNum == _EVENT_DPI)      //DPI change
            {
                // Any nonzero additionalInfo becomes true.
                dpiEvent.Call(Color.FromArgb(eventColorRed, eventColorGreen, eventColorBlue), Convert.ToBoolean(additionalInfo));
                playing[_EVENT_DPI] = true;
            }
            else if (eventNum == _EVENT_EASY_SHIFT)      //EasyShift
            {
                easyShiftEvent.Call(additionalInfo, PID, speed);
                playing[_EVENT_EASY_SHIFT] = true;
            }
        }


        private void RenderThread()
        {
            while (bStarted)
            {
                if (bRunning)
                {
                    // One frame is sent every 34 ms, slightly slower than the 33 ms production.
                    // The queue therefore fills until the producer's five-frame limit holds it
                    // back.
                    if (frameBuffer.Count > 0)
                    {
                        Color[,] tmp;
                        lock (frameBuffer)
                            tmp = frameBuffer.Dequeue();
                        if (tmp != null)
                        {
                            Engine.Render(tmp, false);
                        }
                    }
                    Thread.Sleep(34);
                }
            }
        }
        #endregion

        #region Helper Methods
        private void NextColorTheme()
        {
            light.NextColor();
        }

        private void InitSettings()
        {
            // The effect thread passes 0.4 × 0.75 = 0.3 to LightContainer.MoveLightVivid. That
            // method forwards a fixed 0.66 instead.
            fSpeed = 0.4f;
            
        }

        #endregion

    }
}
