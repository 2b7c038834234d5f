namespace Altevex.AltevexApplication.Models
{
    /// <summary>
    /// A device setting value together with the kind of setting it is.
    /// </summary>
    public class Setting
    {
        public Setting(SettingType type, object value)
        {
            Type = type;
            Value = value;
        }

        public SettingType Type { get; }
        public object Value { get; }
    }
}
