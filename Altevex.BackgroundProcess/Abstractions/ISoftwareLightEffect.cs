/*
 * Lists the input and setting calls a software light effect accepts; EffectBase implements it, and
 * because the interface is internal it is visible only inside this assembly.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Altevex.BackgroundProcess.Abstractions
{
    internal interface ISoftwareLightEffect
    {
        void SendEventInput(EventType type, object value, params object[] args);
        void SendEventInput(EventType type, object value, Point position, params object[] args);
        void ChangeSpeed(double speed);
        void ChangeBrightness(double brigthness);
        void ChangeSingleColor(Color color);
        void ChangeAllColors(IEnumerable<Color> colors);
    }
}
