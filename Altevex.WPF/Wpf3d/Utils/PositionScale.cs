/*
 * Mutable struct that pairs a 3D position vector with a float scale.
 */
using System.Windows.Media.Media3D;

namespace Altevex.WPF.Wpf3d.Utils
{
    public struct PositionScale
    {
        public Vector3D Position;
        public float Scale;
    }
}
