/*
 * Holds a look angle: azimuth and elevation in radians plus range and range rate. TopoTime adds
 * the Julian date the angle belongs to.
 */
namespace OrbitTools
{
    public class Topo
    {
        public Topo(double radAz, double radEl, double range, double rangeRate)
        {
            AzimuthRad = radAz;
            ElevationRad = radEl;
            Range = range;
            RangeRate = rangeRate;
        }

        public double AzimuthRad { get; set; }

        public double ElevationRad { get; set; }

        /// <summary>
        /// Computed on every read rather than stored, so it follows any later change to AzimuthRad.
        /// </summary>
        public double AzimuthDeg => AzimuthRad * Globals.Rad2Deg;

        public double ElevationDeg => ElevationRad * Globals.Rad2Deg;

        public double Range { get; set; }

        public double RangeRate { get; set; }
    }

    public sealed class TopoTime : Topo
    {
        /// <summary>
        /// Copies the four values out of topo, so later edits to topo do not reach this object.
        /// </summary>
        public TopoTime(Topo topo, Julian date)
            : base(topo.AzimuthRad, topo.ElevationRad, topo.Range, topo.RangeRate)
        {
            Date = date;
        }

        public TopoTime(double radAz, double radEl, double range, double rangeRate, Julian date)
            : base(radAz, radEl, range, rangeRate)
        {
            Date = date;
        }

        public Julian Date { get; private set; }
    }
}
