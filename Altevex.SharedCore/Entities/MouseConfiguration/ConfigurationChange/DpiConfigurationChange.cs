using System.Collections.Generic;
using System.Linq;
using Altevex.SharedCore.Entities.MouseConfiguration.Configuration;

namespace Altevex.SharedCore.Entities.MouseConfiguration.ConfigurationChange;

/// <summary>
/// New DPI values for one or both axes: a single level, or every level at once when more than one
/// level is given.
/// </summary>
public class DpiConfigurationChange
{
    public DpiConfigurationChange(DpiAxis axis, IEnumerable<LevelDpi> levelDpiChanges)
    {
        Axis = axis;
        LevelDpiChanges = levelDpiChanges;
    }

    public DpiAxis Axis { get; }

    public IEnumerable<LevelDpi> LevelDpiChanges { get; }

    /// <summary>
    /// More than one level means the values of all levels, in level order.
    /// </summary>
    public bool IsChangeRequestForAllLayers => LevelDpiChanges.Count() > 1;

    public bool HasChangeForAxisX => (Axis & DpiAxis.X) == DpiAxis.X;

    public bool HasChangeForAxisY => (Axis & DpiAxis.Y) == DpiAxis.Y;

    public static DpiConfigurationChange CreateForSingleDpiLevel(DpiAxis axis, LevelDpi levelDpi)
    {
        return new DpiConfigurationChange(axis, new List<LevelDpi> { levelDpi });
    }
}

/// <summary>
/// The DPI of one level.
/// </summary>
public class LevelDpi
{
    public LevelDpi(int level, int dpiSensitivity)
    {
        Level = level;
        DpiSensitivity = dpiSensitivity;
    }

    public int Level { get; }

    public int DpiSensitivity { get; }
}
