/*
 * Turns a full frame into one color per LED for a single device. The constructor scales the device
 * mask, copies its settings and builds PositionedPoints; ProjectToRenderArray then samples the
 * frame at each positioned point and writes the color into the render array at the slot LEDMapping
 * gives. Points come either from a name- and type-based layout of MiddlePoints or, for partial
 * devices, from fitting them into the device's Position rectangle and then into the frame. The
 * same renderArray instance is returned on every call and overwritten by the next projection.
 */
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoFX.Additional;
using Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoFX.Devices;
using System;
using System.Drawing;
using System.Linq;

namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoFX.Rendering
{
    public class RenderProjection
    {
        public EProjectionType ProjectionType { get; set; }
        
        public RectList Masks { get; private set; }

        public bool IsPartial { get; set; }

        public ColorSpace ColSpace { get; private set; }

        private Color[] renderArray;

        private PointList resizedPoints;

        public PointList MiddlePoints { get; private set; }

        public PointList PositionedPoints { get; private set; }


        private AimoDevice parent;

        private bool firstRun = true;

        public RenderProjection(EProjectionType projectionType, AimoDevice parentDevice)
        {
            parent = parentDevice;

            // Resize changes parent.Mask in place and returns it, so Masks is the device's own
            // list. Width / Width is integer division done before the conversion to double: a
            // frame width of 64 and a mask width of 30 give 2, which Resize applies as 0.5.
            Masks = RectListEx.Resize(parent.Mask, Engine.FrameSize.Width / parent.Mask[0].Width);
            ProjectionType = projectionType;
            MiddlePoints = parent.MiddlePoints;
            // One slot fewer than MiddlePoints, because its first entry is the reference size and
            // not an LED.
            renderArray = new Color[MiddlePoints.Count - 1];
            ColSpace = parent.ColSpace;
            IsPartial = parent.IsPartial;
            Console.WriteLine("RenderProjection for {0} IsPartial: {1}", parent.Name, IsPartial);
            CreatePoints();

        }

        public void UpdateProjector(AimoDevice parentDevice)
        {
            Console.WriteLine("UpdateProjector");
            // IsPartial comes from the device stored at construction; the mask, middle points,
            // color space and array length are not refreshed.
            IsPartial = parent.IsPartial;
            Reset();
            CreatePoints();
        }

        private void Reset()
        {
            PositionedPoints.Clear();
        }

        public Color[] ProjectToRenderArray(Color[] frame, out byte[] brightness, bool pseudo = false)
        {
            switch (ProjectionType)
            {
                case EProjectionType.MiddlePoint:
                    var ret = ProjectToMiddlePoint(frame, out brightness, pseudo);
                    if (ret == null)
                        throw new Exception("ret == null");

                    return ret;
                // Any other projection type yields empty color and brightness arrays.
                default:
                    brightness = new byte[0] { };
                    return new Color[0] { };
            }
        }

        public Color[] ProjectToRenderArray(Color[,] frame, out byte[] brightness, bool pseudo = false)
        {
            switch (ProjectionType)
            {
                case EProjectionType.MiddlePoint:
                    var ret = ProjectToMiddlePoint(frame, out brightness, pseudo);
                    if (ret == null)
                        throw new Exception("ret == null");

                    return ret;
                default:
                    brightness = new byte[0] { };
                    return new Color[0] { };
            }
        }

        private void CreatePositionedPoints(Rectangle PositionRect)
        {
            var newSize = PositionRect.Size;

            var newPos = PositionRect.Location;

            var points = MiddlePoints.Clone();

            // The first entry is read as the reference size through Point's explicit conversion to
            // Size, then removed so only LED points are scaled.
            var oldSize = (Size)MiddlePoints[0];
            points.RemoveAt(0);

            resizedPoints = new PointList();
            PositionedPoints = new PointList();

            // Both fits pass isPartial as true, so they scale by the width ratio alone. With
            // reference 1000x500, Position (100, 50, 500, 250) and frame 100x50, the point (400,
            // 200) becomes (200, 100) at 0.5, then (300, 150) after the move, then (30, 15) at
            // 0.1.
            PositionedPoints = PointListEx.FitIntoSize(points, newSize, oldSize, true);

            PositionedPoints = PositionedPoints.MoveIntoPosition(newPos);

            PositionedPoints = PositionedPoints.FitIntoSize(Engine.FrameSize, oldSize, true);
        }

        private void CreatePoints()
        {
            // A name containing this first substring gets one fixed point at (20, 20) and skips
            // all other layout.
            if (parent.Name.IndexOf("khan", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                PositionedPoints = new PointList();
                PositionedPoints.Add(new Point(20, 20));
                return;
            }

            if (!IsPartial)
            {
                // Without partial layout, the points start as MiddlePoints minus the reference
                // size, still in its coordinates.
                PositionedPoints = MiddlePoints.Clone();
                PositionedPoints.RemoveAt(0);

                #region Device specific Positioning
                // The checks below are independent ifs, so a device that matches several applies
                // each adjustment in order. With the 640x1080 reference, which is taller than
                // wide, FitIntoSize scales by frame height / 1080; the 1920x1080 references scale
                // by frame width / 1920.
                if (parent.Type == DeviceType.Mouse)
                {
                    PositionedPoints = PositionedPoints.FitIntoSize(Engine.FrameSize, new Size(640, 1080), false);
                    PositionedPoints = PositionedPoints.MoveIntoPosition(new Point(-4, 0));
                }

                if (parent.Name.IndexOf("horde", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    PositionedPoints = PositionedPoints.FitIntoSize(Engine.FrameSize, new Size(1920, 1080), false);
                    PositionedPoints = PositionedPoints.MoveIntoPosition(new Point(0, -5));
                }

                if (parent.Name.IndexOf("magma", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    PositionedPoints = PositionedPoints.FitIntoSize(Engine.FrameSize, new Size(1920, 1080), false);
                    PositionedPoints = PositionedPoints.MoveIntoPosition(new Point(0, -5));
                }



                if (parent.Name.IndexOf("vulcan", StringComparison.OrdinalIgnoreCase) >= 0
                    &&
                    parent.Name.IndexOf("tkl", StringComparison.OrdinalIgnoreCase) < 0)
                {
                    PositionedPoints = PositionedPoints.FitIntoSize(Engine.FrameSize, new Size(1920, 1080), false);

                    // The offset is half the space left below the highest point, so points whose
                    // lowest Y is 0 end up vertically centered; the value is also printed to the
                    // console.
                    var newYPos = PositionedPoints.GetYOffsetToCenter(Engine.FrameSize.Height);
                    Console.WriteLine(newYPos);
                    PositionedPoints = PositionedPoints.MoveIntoPosition(new Point(0, (int)newYPos));
                }

                if (parent.Name.IndexOf("vulcan", StringComparison.OrdinalIgnoreCase) >= 0
                    &&
                    parent.Name.IndexOf("tkl", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    PositionedPoints = PositionedPoints.FitIntoSize(Engine.FrameSize, new Size(1920, 1080), false);

                    var newYPos = PositionedPoints.GetYOffsetToCenter(Engine.FrameSize.Height);
                    var newXPos = PositionedPoints.GetXOffsetToCenter(Engine.FrameSize.Width);

                    PositionedPoints = PositionedPoints.MoveIntoPosition(new Point((int)newXPos, (int)newYPos));
                }

                if (parent.Name.IndexOf("pad", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    PositionedPoints = PositionedPoints.FitIntoSize(Engine.FrameSize, new Size(1920, 1080), false);
                    PositionedPoints = PositionedPoints.MoveIntoPosition(new Point(0, 8));
                }

                // This branch only shifts by (1, 5) without fitting, so these points stay in the
                // coordinate range of MiddlePoints.
                if (parent.Name.IndexOf("kone", StringComparison.OrdinalIgnoreCase) >= 0 && parent.Name.IndexOf("pro", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    PositionedPoints = PositionedPoints.MoveIntoPosition(new Point(1, 5));

                }


                #endregion Device specific Positioning

            }
            else
            {
                CreatePositionedPoints(parent.Position);

            }

        }

        private Color[] ProjectToMiddlePoint(Color[] frame, out byte[] brightness, bool pseudo = false)
        {
            // Points are rebuilt when empty, as after Reset; the two-dimensional overload has no
            // such step.
            if (PositionedPoints.Count < 1)
                CreatePoints();

            var normalRow = true;

            brightness = new byte[renderArray.Length];

            if (IsPartial)
            {
                for (int index = 0; index < PositionedPoints.Count; index++)
                {
                    Point point = PositionedPoints[index];
                    // normalRow is true, so the flat index is row-major, Y * FrameSize.Width + X:
                    // with a frame width of 64, the point (10, 3) reads frame[202].
                    int i = normalRow ? ((int)point.Y * Engine.FrameSize.Width + (int)point.X) : (Engine.FrameSize.Height - (int)point.Y) * Engine.FrameSize.Width + (int)point.X;

                    var arrayIndex = index;

                    // With pseudo set, colors stay in point order; otherwise LEDMapping picks the
                    // slot, and slots no point maps to keep their colors from earlier calls.
                    if (!pseudo)
                        arrayIndex = parent.LEDMapping[index];

                    renderArray[arrayIndex] = frame[i];
                }
            }
            else
            {
                for (int index = 0; index < PositionedPoints.Count; index++)
                {
                    Point point = PositionedPoints[index];
                    int i = normalRow ? ((int)point.Y * Engine.FrameSize.Width + (int)point.X) : (Engine.FrameSize.Height - (int)point.Y) * Engine.FrameSize.Width + (int)point.X;

                    var arrayIndex = index;

                    if (!pseudo)
                        arrayIndex = parent.LEDMapping[index];

                    renderArray[arrayIndex] = frame[i];


                }
            }

            // Callers always receive null brightness from this method.
            brightness = null;

            return renderArray;
        }

        private Color[] ProjectToMiddlePoint(Color[,] frame, out byte[] brightness, bool pseudo = false)
        {

            brightness = new byte[renderArray.Length];

            if (IsPartial)
            {
                for (int index = 0; index < PositionedPoints.Count; index++)
                {
                    Point point = PositionedPoints[index];

                    try
                    {
                        var arrayIndex = index;

                        arrayIndex = parent.LEDMapping[index];

                        // This overload indexes the frame as [x, y] and applies LEDMapping whether
                        // or not pseudo is set.
                        renderArray[arrayIndex] = frame[(int)point.X, (int)point.Y];
                    }
                    catch (Exception)
                    {
                        // Any failure in the try block, including a bad LEDMapping entry, is
                        // rethrown as this exception, which names the point and the frame's
                        // lengths in dimensions 0 and 1.
                        throw new ArgumentOutOfRangeException("middleP", String.Format("Point {0} not in frame with size {1}", point, new Size(frame.GetLength(0), frame.GetLength(1))));
                    }

                }
            }
            else
            {
                // Here an out-of-range point or mapping entry throws straight from the array or
                // list, unwrapped.
                for (int index = 0; index < PositionedPoints.Count; index++)
                {
                    var arrayIndex = index;

                    arrayIndex = parent.LEDMapping[index];

                    var point = PositionedPoints[index];
                    renderArray[arrayIndex] = frame[(int)point.X, (int)point.Y];
                }
            }


            brightness = null;

            return renderArray;
        }

        private Point GetRectTopPoint(Rectangle rect)
        {
            // Top center with integer division: (10, 4, 7, 3) gives (13, 4).
            int x = rect.Width / 2 + rect.Left;
            int y = rect.Top;
            return new Point(x, y);
        }

        private Color[] GetColorsContainedByRect(Color[,] frame, Rectangle rect)
        {
            // Colors are copied row by row from the frame indexed [x, y]; a rectangle that goes
            // past the frame edges throws IndexOutOfRangeException.
            Color[] resultColors = new Color[rect.Width * rect.Height];

            var ct = 0;
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    resultColors[ct] = frame[x, y];
                    ct++;
                }
            }

            return resultColors;
        }
    }
}
