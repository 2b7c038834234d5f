/*
 * Holds static state shared by every caller: the frame size, a lookup of devices keyed by
 * upper-case four-digit hex PID strings, and the current RenderingHelper. InitEngine must run
 * first, since it creates the device set and an empty lookup and every other entry point depends
 * on them. InitDevices then fills the lookup, initializes the chosen devices, builds a projector
 * for each and wraps them in a RenderingHelper, which UpdateDevices later stops and replaces.
 * Render passes frames to that helper and starts it on first use, while the query methods read
 * projector points to place LEDs in the frame, measure the area the devices cover, dump a text
 * map, or return a device's projected colours.
 */
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoFX.Devices;
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoFX.Rendering;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoFX
{
    public class Engine
    {
        public static float MsFrameTime = 33.3f;
        public static EProjectionType EProjectionType = EProjectionType.MiddlePoint;
        /// <summary>
        /// Filled only by InitDevices from Devs.AllDevices; a duplicate PID makes Add throw, the
        /// error is swallowed, and the first device registered under that PID stays.
        /// </summary>
        private static Dictionary<string, AimoDevice> devicePidDictionary;
        private static RenderingHelper rendering;
        public static AimoDevices Devs;
        static bool renderingOnMultipleDevices = true;
        public static Size FrameSize;

        private static bool engineInitialized = false;

        /// <summary>
        /// Width and height both zero select the 192x108 default; a single zero is passed through
        /// unchanged. Both overloads pass false for logging whatever useLogging holds.
        /// </summary>
        public static void InitEngine(int frameWidth, int frameHeight, bool useLogging = false)
        {
            Console.WriteLine("InitEngine({0}, {1})", frameWidth, frameHeight);
            if (frameWidth == 0 && frameHeight == 0)
            {
                // Set default frame size
                InitEngine(new Size(192, 108), useLogging: false);
                return;
            }
            InitEngine(new Size(frameWidth, frameHeight), useLogging: false);
        }

        /// <summary>
        /// Replaces Devs and empties the lookup, so calling this again drops devices registered by
        /// InitDevices; the rendering helper is left as it was.
        /// </summary>
        public static void InitEngine(Size frameSize, bool useLogging = false)
        {
            Console.WriteLine("Engine.Init()");
            FrameSize = frameSize;
            Devs = new AimoDevices();
            devicePidDictionary = new Dictionary<string, AimoDevice>();
            engineInitialized = true;
        }

        /// <summary>
        /// Writes one row per frame line plus a top and bottom border row, each cell two
        /// characters: "# " on the one-cell border, "X " where any initialized, usable device has a
        /// projector point at that pixel, and blanks elsewhere. A 192x108 frame gives 110 rows of
        /// 194 cells. WriteAllText empties the file first, because the writer then opens it in
        /// append mode.
        /// </summary>
        public static void PaintProjectors(string filename)
        {
            File.WriteAllText(filename, string.Empty);
            using (StreamWriter file = new StreamWriter(filename, true))
            {
                for(int y = -1; y <= FrameSize.Height; y++)
                {
                    for (int x = -1; x <= FrameSize.Width; x++)
                    {
                        bool found = false;
                        if(x == -1 || x == FrameSize.Width || y==-1 || y == FrameSize.Height)
                        {
                            file.Write("# ");
                            continue;
                        }
                        else
                        {
                            foreach (var v in devicePidDictionary.Values)
                            {
                                if (v != null)
                                    if (v.Initialized == true)
                                        if (v.IsUsable == true)
                                            if (v.Projector.PositionedPoints.Contains(new Point(x, y)))
                                            {
                                                found = true;
                                            }
                            }
                            file.Write(found ? "X " : "  ");
                        }
                    }
                    file.WriteLine();
                }
            }
        }

        /// <summary>
        /// Throws if InitEngine has not run. The lookup is filled only while it is empty, so later
        /// calls keep the first registration.
        /// </summary>
        public static void InitDevices(int[] pids = null, int dims = 1, bool pseudo = false)
        {
            if(!engineInitialized)
                throw new Exception("Initialize Engine first");
            if (devicePidDictionary.Count <= 0)
                foreach (var device in Devs.AllDevices)
                {
                    try
                    {
                        devicePidDictionary.Add(device.Pid.ToUpper(), device);
                    }
                    catch (Exception e)
                    {

                    }
                }

            // Null pids, or -1 as the first entry, selects every connected device; init failures
            // are swallowed, IsUsable is not set on this path, and the helper covers all connected
            // devices whether or not they initialized.
            if (pids == null || pids[0] == -1)
            {
                foreach (var device in Devs.ConnectedDevices)
                {
                    try
                    {
                        device.Init();
                        device.CreateProjector();
                    }
                    catch (Exception e)
                    {

                    }
                }
                rendering = new RenderingHelper(Devs.ConnectedDevices, dims, pseudo);
            }
            else
            {
                List<AimoDevice> devices = new List<AimoDevice>();
                for (int i = 0; i < pids.Length; i++)
                {
                    // Formats the PID as four upper-case hex digits to match the lookup keys, e.g.
                    // 4660 becomes "1234".
                    var pid = pids[i].ToString("X4");
                    try
                    {
                        var device = devicePidDictionary[pid.ToUpper()];
                        // A device counts as whole only when it is the sole PID requested, or one
                        // of two PIDs where the list includes 0x39D8; every other combination
                        // marks each requested device partial.
                        if(pids.Length == 1 || (pids.Length == 2 && pids.Contains(0x39D8)))
                        {
                            device.IsPartial = false;
                        }
                        else
                        {
                            device.IsPartial = true;
                        }
                        device.Init();
                        device.CreateProjector();
                        // PaintProjectors only draws devices that carry this flag.
                        device.IsUsable = true;

                        devices.Add(device);
                    }
                    catch (Exception e)
                    {
                        // An unknown PID throws KeyNotFoundException; it is logged along with
                        // every key present and the loop goes on, so the helper is built from the
                        // devices that were found.
                        Console.WriteLine(e);
                        Console.WriteLine("Key that was searched: {0}", pid);
                        Console.WriteLine("Keys that are present:");
                        foreach(var key in devicePidDictionary)
                        {
                            Console.WriteLine("{0} : {1}", key.Key, key.Value.Name);
                        }
                    }
                }

                rendering = new RenderingHelper(devices, dims, pseudo);
            }
        }

        /// <summary>
        /// Returns false with nothing changed when pids is null. Otherwise it clears IsUsable on
        /// every registered device and stops the current helper, so InitDevices must have created
        /// one. It then selects devices the same way as InitDevices' PID path.
        /// </summary>
        public static bool UpdateDevices(int[] pids = null, int dims = 1, bool pseudo = false)
        {
            if (!engineInitialized)
                throw new Exception("Initialize Engine first");

            if(pids == null)
            {
                return false;
            }
            foreach (var device in devicePidDictionary)
            {
                device.Value.IsUsable = false;
            }

            rendering.StopRendering();

            List<AimoDevice> devices = new List<AimoDevice>();
            for (int i = 0; i < pids.Length; i++)
            {
                var pid = pids[i].ToString("X4");
                try
                {
                    var device = devicePidDictionary[pid.ToUpper()];
                    if (pids.Length == 1 || (pids.Length == 2 && pids.Contains(0x39D8)))
                    {
                        device.IsPartial = false;
                    }
                    else
                    {
                        device.IsPartial = true;
                    }
                    device.Init();
                    device.CreateProjector();
                    device.IsUsable = true;

                    devices.Add(device);
                }
                catch(Exception e)
                {
                    Console.WriteLine(e);
                    Console.WriteLine("Key that was searched: {0}", pid);
                    Console.WriteLine("Keys that are present:");
                    foreach (var key in devicePidDictionary)
                    {
                        Console.WriteLine("{0} : {1}", key.Key, key.Value.Name);
                    }
                    // Unlike InitDevices, one unknown PID aborts here: the old helper stays
                    // stopped, and devices already handled in this call remain marked usable.
                    return false;
                }
            }

            // The new helper is not started; the next Render call starts it.
            rendering = new RenderingHelper(devices, dims, pseudo);
            return true;
        }

        /// <summary>
        /// Returns (-1, -1) for an unknown PID or when any lookup below throws. When
        /// noSendKeyMapping is true, meaning the device has a non-empty SendKeyMapping, ledNum is
        /// searched as a value in that list and its index is the key number. For example, mapping
        /// [5, 9, 2] with ledNum 9 gives key 1 and returns PositionedPoints[1]. Otherwise ledNum
        /// indexes LEDMapping.
        /// </summary>
        public static Point GetLedPoint(int ledNum, int pid)
        {
            Point p = new Point(-1, -1);
            bool isValidDevice = devicePidDictionary.TryGetValue(pid.ToString("X4").ToUpper(), out AimoDevice device);
            bool noSendKeyMapping = isValidDevice && device.SendKeyMapping != null && device.SendKeyMapping.Count>0;
            if (!isValidDevice)
                return p;
            // The upper clamp applies only when there is no SendKeyMapping; a negative ledNum is
            // raised to 0 in either case.
            if (ledNum >= device.LEDMapping.Count && !noSendKeyMapping)// Proper correct LED Num maximum will be set if LED number is bigger than the Led mapping count
            {
                ledNum = device.LEDMapping.Count - 1;
            }
            else if (ledNum < 0)    // if led number is less than 0 it will be set to 0 
            {
                ledNum = 0;
            }
            try
            {
                // A ledNum that is missing from SendKeyMapping falls back to LEDMapping[ledNum]
                // without the upper clamp; an index out of range throws and is caught below.
                int keyNum = noSendKeyMapping && device.SendKeyMapping.Contains(ledNum) ? device.SendKeyMapping.FindIndex(x => x == ledNum) : device.LEDMapping[ledNum]; //if send key mapping contains the ledNum use to find keyNum , if not , the LEDMapping is used with ledNum
                Point point = device.Projector.PositionedPoints[keyNum];
                return point;
            }
            catch (Exception e)
            {
                return p;
            }
        }


        /// <summary>
        /// Measures the bounding box of every projector point of the listed devices, with PIDs
        /// matched in upper case. Points (10,5) and (40,20) give 30x15, the distance between the
        /// extreme points. Because the minimums start at the frame size and the maximums at 0, a
        /// list matching no device in a 192x108 frame returns (-192, -108).
        /// </summary>
        public static Size GetSizeOfActualFrame(string[] pids)
        {
            int minx = Engine.FrameSize.Width;
            int maxx = 0;
            int miny = Engine.FrameSize.Height;
            int maxy = 0;
            List<AimoDevice> devices = new List<AimoDevice>();
            for (int i = 0; i < pids.Length; i++)
            {
                if (devicePidDictionary.ContainsKey(pids[i].ToUpper()) || devicePidDictionary.ContainsKey(pids[i]))
                {
                    devices.Add(devicePidDictionary[pids[i].ToUpper()]);
                }
            }
            for (int i = 0; i < devices.Count; i++)
            {
                var device = devices[i];
                for (int j = 0; j < device.Projector.PositionedPoints.Count; j++)
                {
                    Point p = device.Projector.PositionedPoints[j];
                    if (p.X < minx)
                    {
                        minx = p.X;
                    }
                    if (p.X > maxx)
                    {
                        maxx = p.X;
                    }
                    if (p.Y < miny)
                    {
                        miny = p.Y;
                    }
                    if (p.Y > maxy)
                    {
                        maxy = p.Y;
                    }
                }
            }
            return new Size(maxx - minx, maxy - miny);
        }

        /// <summary>
        /// Same bounds as GetSizeOfActualFrame, with the rectangle placed at the minimum corner:
        /// points (10,5) and (40,20) give Rectangle(10, 5, 30, 15).
        /// </summary>
        public static Rectangle GetRectOfActualFrame(string[] pids)
        {
            int minx = Engine.FrameSize.Width;
            int maxx = 0;
            int miny = Engine.FrameSize.Height;
            int maxy = 0;
            List<AimoDevice> devices = new List<AimoDevice>();
            for (int i = 0; i < pids.Length; i++)
            {
                if (devicePidDictionary.ContainsKey(pids[i].ToUpper()) || devicePidDictionary.ContainsKey(pids[i]))
                {
                    devices.Add(devicePidDictionary[pids[i].ToUpper()]);
                }
            }
            for (int i = 0; i < devices.Count; i++)
            {
                var device = devices[i];
                for (int j = 0; j < device.Projector.PositionedPoints.Count; j++)
                {
                    Point p = device.Projector.PositionedPoints[j];
                    if (p.X < minx)
                    {
                        minx = p.X;
                    }
                    if (p.X > maxx)
                    {
                        maxx = p.X;
                    }
                    if (p.Y < miny)
                    {
                        miny = p.Y;
                    }
                    if (p.Y > maxy)
                    {
                        maxy = p.Y;
                    }
                }
            }
            return new Rectangle(minx, miny, maxx - minx, maxy - miny);
        }

        // No band image porcessing
        public static void Render(Color[] pFrame, bool pseudo = false)
        {
            // Needs a helper created by InitDevices or UpdateDevices. The frame is handed over
            // before the first start, so rendering begins with data present.
            rendering.Render(pFrame);
            if (!rendering.IsStarted)
                rendering.StartRendering();
        }

        //Backgroung image processing
        public static void Render(Color[,] pFrame, bool pseudo = false)
        {
            // Same order as the one-dimensional overload: store the frame, then start the helper
            // if it is not running.
            rendering.Render(pFrame);
            if (!rendering.IsStarted)
                rendering.StartRendering();
        }


        /// <summary>
        /// Accepts the PID with or without "0x" and in any case; Replace removes every "0x" in the
        /// string. Throws ArgumentException when the PID is not registered or the device is not
        /// initialized.
        /// </summary>
        public static Color[] GetLedData(string pid)
        {
            if (pid.Contains("0x"))
            {
                pid = pid.Replace("0x", "");
            }
            if (!devicePidDictionary.ContainsKey(pid.ToUpper()) && !devicePidDictionary.ContainsKey(pid))
            {
                throw new ArgumentException(string.Format("PID {0} not found", pid), "PID");
            }
            var device = devicePidDictionary[pid.ToUpper()];
            if (!device.Initialized)
            {
                throw new ArgumentException(string.Format("Device {0} not initialized", device.Name), "PID");
            }
            return device.ProjectedColorArray;
        }
    }
}
