/*
 * Holds one placed annotation circle: its pixel position, its color and size choice, and the scale
 * factor recorded alongside it.
 */
using ModelsMobileCore;

namespace HorizonForAndroid
{
    public class FinalCircle
    {
        public int X { get; set; }
        public int Y { get; set; }
        public CircleColor Color { get; set; }
        public CircleSize Size { get; set; }
        public float ScaleOfOriginal { get; set; }

        public FinalCircle ()
        {
        }
    }
}
