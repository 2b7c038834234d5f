/*
 * Bundles what a Fader acts on: the model, the material whose colour it rewrites and the group it
 * adds the model to or removes it from. FadeTime and DelayTime are in the units of the deltaTime
 * given to UpdateFade.
 */
using System.Windows.Media.Media3D;

namespace Altevex.WPF.Wpf3d.RenderDevice.RenderLayers.Features.Models
{
    public class FaderArgs
    {
        public FaderArgs(GeometryModel3D geometryModel3d, 
            DiffuseMaterial diffuseMaterial, Model3DGroup model3dGroup, float fadeTime = 0f, float delayTime = 0f)
        {
            GeometryModel3d = geometryModel3d;
            DiffuseMaterial = diffuseMaterial;
            Model3dGroup = model3dGroup;
            FadeTime = fadeTime;
            DelayTime = delayTime;
        }
        public GeometryModel3D GeometryModel3d { get; }
        public DiffuseMaterial DiffuseMaterial { get; }
        public Model3DGroup Model3dGroup { get; }
        public float FadeTime { get; }
        public float DelayTime { get; }
    }
}
