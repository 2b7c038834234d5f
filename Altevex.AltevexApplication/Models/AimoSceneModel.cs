using System;
using System.Collections.Generic;
using Altevex.SharedCore.Entities;

namespace Altevex.AltevexApplication.Models
{
    /// <summary>
    /// An Aimo lighting scene: its id, name, preview image and the device families it runs on.
    /// </summary>
    public class AimoSceneModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Uri ImageUri { get; set; }
        public List<DeviceFamily> SupportedDevices { get; set; }
    }
}
