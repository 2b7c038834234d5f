/*
 * Mutable holder for one parameter's numeric span, increment and default; the setters do no
 * cross-checking between values.
 */
using System;

namespace MaxxAudioTB_API
{
    public class DataRange
    {
        public UInt32 Parameter { get; set; }
        public double Min { get; set; }
        public double Max { get; set; }
        public double Step { get; set; }
        public double DefaultValue { get; set; }
    }
}
