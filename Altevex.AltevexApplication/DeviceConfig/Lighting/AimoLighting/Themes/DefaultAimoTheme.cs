/*
 * Builds a fixed scene model named Aimo for monitors and the TweedsDSeries family, with its
 * picture taken from the given assets folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Altevex.AltevexApplication.Models;
using Altevex.SharedCore.Entities;

namespace Altevex.AltevexApplication.DeviceConfig.Lighting.AimoLighting.Themes;

public class DefaultAimoTheme : AimoSceneModel
{
    public DefaultAimoTheme(string assetsPath)
    {
        // UriKind.Absolute makes the Uri constructor throw if assetsPath is relative.
        ImageUri = new Uri(Path.Combine(assetsPath, "Aimo/Pictures/AIMO-ONE-Stage.png"), UriKind.Absolute);
        Name = "Aimo";
        // Every instance gets a fresh Guid, so two themes built separately never share an Id.
        Id = Guid.NewGuid();
        SupportedDevices = new List<DeviceFamily>() { DeviceFamily.Monitor, DeviceFamily.TweedsDSeries };
    }
}
