/*
 * Runs one worker thread per device that turns queued frames into projected colors. Render copies
 * each frame into every device's queue, and each device's thread dequeues one frame per pass,
 * projects it and stores the result in ProjectedColorArray. The queues and IsStarted are shared
 * between caller and workers, with the queues guarded by one Mutex. The constructor fixes the
 * frame dimension, and only the matching Render overload finds a queue; the other throws
 * KeyNotFoundException. StartRendering goes before the first Render, because a worker that finds a
 * frame while IsStarted is false exits.
 */
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoFX.Devices;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;

namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoFX.Rendering
{
    public class RenderingHelper
    {
        public bool IsStarted
        {
            get { return isStarted; }
            set { isStarted = value; }
        }

        private Dictionary<AimoDevice, Thread> deviceThreads = new Dictionary<AimoDevice, Thread>();
        private Dictionary<AimoDevice, Queue<Color[,]>> deviceFrameQueueDictionary2Dim = new Dictionary<AimoDevice, Queue<Color[,]>>();
        private Dictionary<AimoDevice, Queue<Color[]>> deviceFrameQueueDictionary1Dim = new Dictionary<AimoDevice, Queue<Color[]>>();
        private Dictionary<AimoDevice, Additional.PointList> deviceLedPositions = new Dictionary<AimoDevice, Additional.PointList>();
        private List<AimoDevice> Devices = new List<AimoDevice>();
        private Mutex mut;
        private int iDims;
        private bool isStarted = false;

        /// <summary>
        /// Render still enqueues when a queue holds exactly this many, so a queue reaches six
        /// frames; beyond that, new frames for that device are dropped.
        /// </summary>
        private const int _maxQueueCount = 5;

        public RenderingHelper(List<AimoDevice> devices, int dims, bool pseudo)
        {
            // A value of 1 or less selects flat Color[] frames; anything larger selects Color[,]
            // frames.
            if (dims <= 1)
                iDims = 1;
            else
                iDims = 2;

            if (IsStarted)
                StopRendering();

            foreach (var item in devices)
            {
                Devices.Add(item);
                if (iDims == 1)
                    deviceFrameQueueDictionary1Dim.Add(item, new Queue<Color[]>());
                else if (iDims == 2)
                    deviceFrameQueueDictionary2Dim.Add(item, new Queue<Color[,]>());
            }

            mut = new Mutex();

            // Threads are created here but not started; they start in StartRendering or on the
            // first Render.
            CreateThreads(pseudo);

        }

        public void StopRendering()
        {
            mut.WaitOne();
            isStarted = false;
            mut.ReleaseMutex();

            // Every started thread that is still alive, running or sleeping, is aborted and joined.
            foreach (var item in Devices)
            {
                if (deviceThreads[item].IsAlive)
                {
                    deviceThreads[item].Abort();
                    deviceThreads[item].Join();
                }
            }
        }

        public void StartRendering()
        {
            isStarted = true;

            foreach (var item in Devices)
            {
                // Only Unstarted threads are started, and CreateThreads builds threads once, so a
                // thread that has ended stays ended and rendering cannot resume after
                // StopRendering.
                if (deviceThreads[item].ThreadState == System.Threading.ThreadState.Unstarted)
                    deviceThreads[item].Start();
            }
        }

        public void Render(Color[,] frame)
        {
            foreach (var device in Devices)
            {
                mut.WaitOne();
                var ct = deviceFrameQueueDictionary2Dim[device].Count;
                mut.ReleaseMutex();

                if (ct <= _maxQueueCount)
                {
                    {
                        mut.WaitOne();
                        // Clone copies the array of Color values, so later changes the caller
                        // makes to frame do not reach the queued copy.
                        deviceFrameQueueDictionary2Dim[device].Enqueue((Color[,])frame.Clone());
                        mut.ReleaseMutex();
                    }

                    // Starting a thread here does not set IsStarted, so a thread started this way
                    // exits on the first frame it finds unless StartRendering has run.
                    if (deviceThreads[device].ThreadState == System.Threading.ThreadState.Unstarted)
                        deviceThreads[device].Start();
                }
            }
        }

        public void Render(Color[] frame)
        {
            foreach (var device in Devices)
            {
                mut.WaitOne();
                var ct = deviceFrameQueueDictionary1Dim[device].Count;
                mut.ReleaseMutex();

                if (ct <= _maxQueueCount)
                {
                    {
                        mut.WaitOne();
                        deviceFrameQueueDictionary1Dim[device].Enqueue((Color[])frame.Clone());
                        mut.ReleaseMutex();
                    }

                    if (deviceThreads[device].ThreadState == System.Threading.ThreadState.Unstarted)
                        deviceThreads[device].Start();
                }
            }
        }

        private void CreateThreads(bool pseudo = false)
        {
            // Runs once; later calls keep the threads already in the dictionary.
            if (deviceThreads.Count > 0)
                return;

            foreach (var dev in Devices)
            {
                if (iDims == 1)
                    deviceThreads.Add(dev, new Thread(() => DeviceRenderThread1Dim(dev, pseudo)));
                else if (iDims == 2)
                    deviceThreads.Add(dev, new Thread(() => DeviceRenderThread2Dim(dev, pseudo)));
            }

        }

        private void DeviceRenderThread2Dim(AimoDevice device, bool pseudo = false)
        {
            Console.WriteLine("DeviceRenderThread2Dim");
            // An empty queue keeps the loop going, while a queued frame found with IsStarted false
            // ends it.
            while (deviceThreads[device].ThreadState == System.Threading.ThreadState.Running)
            {
                // Waits MsFrameTime - 5 ms per pass, for example 28 ms for 33, and takes at most
                // one frame per pass. An MsFrameTime below 5 gives a negative wait: -1 blocks
                // forever and lower values throw.
                System.Threading.Thread.Sleep((int)Engine.MsFrameTime - 5);

                mut.WaitOne();
                var frameCount = deviceFrameQueueDictionary2Dim[device].Count;
                mut.ReleaseMutex();

                if (frameCount >= 1)
                {
                    if (IsStarted)
                    {

                        mut.WaitOne();
                        var frame = deviceFrameQueueDictionary2Dim[device].Dequeue();
                        mut.ReleaseMutex();

                        try
                        {

                            var colors = device.Projector.ProjectToRenderArray(frame, out var brightness, pseudo);

                            // The array stored here is the projector's shared render array, so
                            // each later projection overwrites colors a reader may already hold.
                            device.ProjectedColorArray = colors;
                        }
                        catch (Exception e)
                        {
                            // A failed projection is printed, and the loop goes on with the next
                            // frame.
                            Console.WriteLine(e);
                        }

                    }
                    else
                    {
                        break;
                    }
                }

            }
        }
        private void DeviceRenderThread1Dim(AimoDevice device, bool pseudo = false)
        {
            // Same loop as the two-dimensional worker, reading from the flat queue.
            while (deviceThreads[device].ThreadState == System.Threading.ThreadState.Running)
            {
                System.Threading.Thread.Sleep((int)Engine.MsFrameTime - 5);

                mut.WaitOne();
                var frameCount = deviceFrameQueueDictionary1Dim[device].Count;
                mut.ReleaseMutex();

                if (frameCount >= 1)
                {
                    if (IsStarted)
                    {

                        mut.WaitOne();
                        var frame = deviceFrameQueueDictionary1Dim[device].Dequeue();
                        mut.ReleaseMutex();

                        try
                        {
                            // The projected colors are computed and stored on the device.
                            var colors = device.Projector.ProjectToRenderArray(frame, out var brightness, pseudo);

                            device.ProjectedColorArray = colors;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                        }

                    }
                    else
                    {
                        break;
                    }
                }

            }
        }

    }
}
