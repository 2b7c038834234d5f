/*
 * Describes one lighting device as read from metadata: its PIDs, the plugin DLL location, LED
 * positions in metadata coordinates with their original canvas size, and a placement rectangle.
 * FromMetadataContainer builds it from a metadata container, converting PID strings to integers
 * and taking the Aimo light capabilities. ResizedLedPositions and DeviceRenderFrame stay empty
 * here and are set by other code.
 */
using Altevex.BackgroundProcess.Metadata;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.Serialization;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Altevex.BackgroundProcess.IlluminationEffects
{
    public class LightingDevice
    {
        public LightingDevice(int pid, int donglePid, int metadataVersion, string dllPath, string dllName, List<Point> ledPositions, Size originalSize, Rectangle position, int mainPid)
        {
            Pid = pid;
            DonglePid = donglePid;
            MetadataVersion = metadataVersion;
            DllName = dllName;
            DllPath = dllPath;
            LedPositions = ledPositions;
            OriginalSize = originalSize;
            Position = position;
            MainPid = mainPid;
        }
        public int Pid { get; }
        public int DonglePid { get; }
        public int MainPid { get; }
        public int MetadataVersion { get; }
        public string DllPath { get; }
        public string DllName { get; }
        /// <summary>
        /// LED positions as provided by metadata. Not relative to frame size
        /// </summary>
        public List<Point> LedPositions { get; set; }
        /// <summary>
        /// Null until assigned; the constructor leaves it unset.
        /// </summary>
        public List<Point> ResizedLedPositions { get; set; }
        public Size OriginalSize { get; }
        public Rectangle Position { get; }
        /// <summary>
        /// Counts LedPositions, so it follows any list later assigned to that property.
        /// </summary>
        public int NumberOfLeds => LedPositions.Count;
        public Color[] DeviceRenderFrame { get; set; }

        /// <summary>
        /// LED points are ordered by Id, so index i in LedPositions is the LED with the i-th lowest
        /// Id, whatever order the metadata lists them in.
        /// </summary>
        public static LightingDevice FromMetadataContainer(GenericResourceResultContainer<BackgroundServiceMetadataDto> metadataContainer)
        {
            var meta = metadataContainer.Resource;
            return new LightingDevice(
                        PidConverter.PidStringToInt(meta.PID),
                        PidConverter.PidStringToInt(meta.DonglePid),
                        metadataVersion: meta.Version,
                        dllPath: metadataContainer.PathToPlatformDllRoot,
                        dllName: meta.Dll,
                        ledPositions: meta.LightCapabilities.Aimo.LedPositions.OrderBy(x => x.Id).Select(led => new Point(led.X, led.Y)).ToList(),
                        originalSize: new Size(
                            meta.LightCapabilities.Aimo.OriginalWidth,
                            meta.LightCapabilities.Aimo.OriginalHeight),
                        position: new Rectangle(
                            meta.LightCapabilities.Aimo.X,
                            meta.LightCapabilities.Aimo.Y,
                            meta.LightCapabilities.Aimo.Width,
                            meta.LightCapabilities.Aimo.Height),
                        mainPid: PidConverter.PidStringToInt(meta.MainPid)
                    );
        }
    }
}
