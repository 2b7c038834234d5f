/*
 * Holds a named profile with its configured device overviews and available Aimo scenes; both lists
 * start empty and only their contents change.
 */
using Altevex.AltevexApplication.Models;
using System.Collections.Generic;

namespace Altevex.AltevexApplication.QueryDevices
{
    public class AltevexProfile
    {
        public string ProfileName { get; set; }

        public List<DeviceOverview> ConfiguredDevices { get; } = new List<DeviceOverview>();

        public List<AimoSceneModel> AvailableAimoScenes { get; } = new List<AimoSceneModel>();
    }
}
