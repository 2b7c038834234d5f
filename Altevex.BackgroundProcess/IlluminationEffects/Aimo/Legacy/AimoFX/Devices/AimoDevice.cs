/*
 * Device record holding layout geometry, mapping tables and state, and holding the
 * RenderProjection that turns frames into per-LED colors. CreateProjector builds the projector on
 * its first call and refreshes it on later calls, so Mask, MiddlePoints, Name and the related
 * settings are set before it runs.
 */
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoFX.Additional;
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoFX.Rendering;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoFX.Devices
{
    public class AimoDevice
    {
        private bool _isUsable = false;


        #region Geometry

        public RectList Mask { get; set; }

        /// <summary>
        /// RenderProjection reads the first entry as a reference Size and the remaining entries as
        /// LED points.
        /// </summary>
        public PointList MiddlePoints { get; set; }

        #endregion Geometry


        #region SystemProperties

        public string Name { get; set; }

        public string Pid { get; set; }

        public DeviceType Type { get; set; }

        public Rectangle Position { get; set; }

        public RenderProjection Projector { get; set; }

        public ColorSpace ColSpace { get; set; }

        /// <summary>
        /// Maps the index of a projected point to its slot in the render array.
        /// </summary>
        public List<int> LEDMapping { get; set; }

        public List<int> SendKeyMapping { get; set; }

        public bool Initialized { get; set; }

        public bool IsPartial { get; set; }

        public Color[] ProjectedColorArray { get; set; }
        #endregion SystemProperties

        #region States

        public bool IsUsable { get { return _isUsable; } set { _isUsable = value; } }

        #endregion States

        public void Init()
        {
            Initialized = true;
        }

        public void CreateProjector()
        {
            if (Mask == null && MiddlePoints == null)
            {
                throw new ArgumentException("CreateProjector", "Mask or MiddlePoints need to be set");
            }

            if (Projector == null)
            {
                // A projector created here always uses MiddlePoint; later calls keep the existing
                // projector and its type.
                Projector = new RenderProjection(EProjectionType.MiddlePoint, this);
            }
            else
            {
                Projector.UpdateProjector(this);
            }
        }



    }
}
