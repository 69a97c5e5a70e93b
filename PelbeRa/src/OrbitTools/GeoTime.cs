/*
 * Extends a geographic position with the Julian date it refers to; every constructor sets Date,
 * which only this class can change.
 */
namespace OrbitTools
{
    public sealed class GeoTime : Geo
    {
        public GeoTime(double radLat, double radLon, double kmAlt, Julian date)
            : base(radLat, radLon, kmAlt)
        {
            Date = date;
        }

        public GeoTime(Geo geo, Julian date)
            : base(geo)
        {
            Date = date;
        }

        /// <summary>
        /// Takes the date from the ECI value and hands it to the base constructor as well.
        /// </summary>
        public GeoTime(EciTime eci)
            : base(eci, eci.Date)
        {
            Date = eci.Date;
        }

        public GeoTime(Eci eci, Julian date)
            : base(eci, date)
        {
            Date = date;
        }

        public Julian Date { get; private set; }
    }
}
