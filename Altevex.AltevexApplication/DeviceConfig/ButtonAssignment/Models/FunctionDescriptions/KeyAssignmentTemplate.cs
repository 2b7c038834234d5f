/*
 * Groups key assignments under a template name and category; all three properties are plain
 * settable values with no checks.
 */
using System.Collections.Generic;
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions
{
    public class KeyAssignmentTemplate
    {
        public string TemplateCategory { get; set; }
        public string TemplateName { get; set; }

        public IEnumerable<IKeyAssignment> KeyAsignments { get; set; }

    }
}
