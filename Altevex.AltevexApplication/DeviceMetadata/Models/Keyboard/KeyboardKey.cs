namespace Altevex.AltevexApplication.DeviceMetadata.Models.Keyboard
{
    using System.Collections.Generic;
    using System.Linq;
    using Altevex.SharedCore.Entities.KeyAssignment;

    /// <summary>
    /// Data of a physical key on a keyboard
    /// </summary>
    public class KeyboardKey
    {
        /// <summary>
        /// Gets or sets the key's identification number
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the key's width in raw units (where 100 = 1u)
        /// </summary>
        public int? Width { get; set; }

        /// <summary>
        /// Gets or sets the key's height in raw units (where 100 = 1u)
        /// </summary>
        public int? Height { get; set; }

        /// <summary>
        /// Gets or sets the key's horizontal position offset from the base layer origin in raw units (where 100 = 1u)
        /// </summary>
        public int PositionX { get; set; }

        /// <summary>
        /// Gets or sets the key's vertical position offset from the base layer origin in raw units (where 100 = 1u)
        /// </summary>
        public int PositionY { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether complex key assignment is allowed in geme mode or not.
        /// </summary>
        public bool GameModeComplexAssignmentsAllowed { get; set; }

        /// <summary>
        /// Gets or sets the key's default label when no Easy-Shift or FN modifier is active
        /// </summary>
        public string DefaultLabel { get; set; }

        /// <summary>
        /// Gets or sets the key's default label when the FN modifier is active
        /// </summary>
        public string DefaultFNLabel { get; set; }

        /// <summary>
        /// Gets or sets the key's default label when Game Mode is active (overrides all other labels)
        /// </summary>
        public string DefaultGameModeLabel { get; set; }

        /// <summary>
        /// Gets or sets the key's default label when Easy-Shift is active
        /// </summary>
        public string DefaultEasyShiftLabel { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the type this key
        /// </summary>
        public KeyboardKeyType Type { get; set; }

        /// <summary>
        /// Gets or sets the key used to switch to an independent 3rd layer like Game Mode.
        /// </summary>
        public ButtonLayers KeyLayerSwitch { get; set; }

        /// <summary>
        /// Gets or sets all layers on which this key can be assigned to (except windows layer)
        /// </summary>
        public IEnumerable<ButtonLayers> AdditionalLayers { get; set; }

        /// <summary>
        /// Gets a collection containing all layers on which this key can be assigned to, including the windows layer
        /// </summary>
        public IEnumerable<ButtonLayers> AllLayers => this.AdditionalLayers.Append(ButtonLayers.Windows);
    }
}
