/*
 * Internal contract for a legacy effect: it samples colors by distance or by point within a size,
 * and has calls that shift, step or recompute the effect.
 */
using System.Drawing;

namespace Altevex.BackgroundProcess.IlluminationEffects.Aimo.Legacy.AimoEffect
{
    internal interface IEffect
    {
        void MoveLightVivid(float speed = 0f);
        Color GetColorAtDistance(double distnace);
        Color GetColorAtPoint(Point pt, Size maxSize);
        void MoveBy(int change);
        void NextColor();
        void CalculateBoundaries();
    }
}
