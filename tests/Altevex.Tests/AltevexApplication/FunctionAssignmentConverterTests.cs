/*
 * Checks that a shortcut taken from the localized assignment collection survives the round trip
 * through FunctionAssignmentConverter: to a device function code, then back to a client
 * assignment.
 */
using System.Linq;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Collections;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Services;
using Altevex.Infrastructure.Win64.WinServices;
using Altevex.SharedCore.Entities.KeyAssignment;
using Xunit;

namespace Altevex.Tests.AltevexApplication
{
    public class FunctionAssignmentConverterTests
    {
        private static readonly KeyAssignmentCollection Collection = new KeyAssignmentCollection(new UsbHidCodeLocalizer());

        [Fact]
        public void A_shortcut_goes_to_the_device_as_a_shortcut_code_and_comes_back_as_the_same_shortcut()
        {
            var converter = new FunctionAssignmentConverter(Collection);
            var copy = Collection.All.OfType<Shortcut>().Single(x => x.FunctionName == "Copy");

            // Button 3 on the standard layer. Only the function code is checked, not the button or
            // the layer.
            var sent = converter.GetFunctionAssignmentFromKeyAssignment(3, ButtonLayers.Standard, copy);

            // The top byte of the code is the function type, and a shortcut must carry 6 there.
            Assert.Equal(6, sent.Function.FunctionCode >> 24);
            // Assert.Same requires the converter to hand back the collection's own instance, not
            // an equal copy.
            Assert.Same(copy, converter.GetClientAssignmentFromFunctionAssignment(sent));
        }
    }
}
