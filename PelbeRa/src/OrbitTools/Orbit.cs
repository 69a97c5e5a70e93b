/*
 * Propagates a two-line element set with SGP4, adding the SDP4 lunar-solar and resonance terms for
 * long periods. The constructor stores the Tle and calls UpdateOrbit, which turns the elements
 * into radians and radians per minute. It then fills the drag and secular coefficient fields and,
 * for deep orbits, the InitDeep fields. Each PositionEci call reduces its time to minutes from
 * epoch and runs Propagate. Propagate applies the secular terms, then DeepSecular and
 * DeepPeriodic, solves Kepler's equation, adds the short-period terms and returns km and km/s with
 * a decay flag. The resonance integrator state persists between calls, so later calls reuse
 * earlier steps.
 */
using System;

namespace OrbitTools
{
    // Propagates a Tle with SGP4; for periods of 225 minutes and more the deep-space terms of SDP4
    // (lunar-solar secular and periodic terms, 12 h and 24 h resonances) are added. After
    // Spacetrack Report #3 as revised by Vallado et al. (2006), WGS-72 constants.
    public class Orbit
    {
        const double TwoPi = Globals.TwoPi, X2o3 = 2.0 / 3.0;
        const double J2 = Globals.J2, J3oJ2 = Globals.J3 / Globals.J2, J4 = Globals.J4;
        const double Zns = 1.19459E-5, Znl = 1.5835218E-4, Zes = 0.01675, Zel = 0.05490, Rptim = 4.37526908801129966E-3;
        /// <summary>
        /// Distances in this class are in Earth radii and times in minutes, so Xke is sqrt(mu/Re^3)
        /// in those units: 6378.135^3/398600.8 is about 650950, whose root is about 806.8 s, and
        /// 60/806.8 is about 0.07437.
        /// </summary>
        static readonly double Xke = 60.0 / Math.Sqrt(Globals.Re * Globals.Re * Globals.Re / Globals.Mu);

        // Mean elements at epoch (radians, rad/min) and near-Earth coefficients.
        DateTime epoch;
        /// <summary>
        /// Elements at epoch in radians; no is the recovered (un-Kozai) mean motion in rad/min that
        /// every rate below is scaled from.
        /// </summary>
        double ecco, inclo, nodeo, argpo, mo, no, bstar;
        /// <summary>
        /// deep is set for periods of 225 minutes or more; simple drops the cubic-to-quintic drag
        /// terms (d2..t5cof) for low perigees and for every deep orbit.
        /// </summary>
        bool deep, simple;
        /// <summary>
        /// Written once per UpdateOrbit and only read by Propagate, so UpdateOrbit must run before
        /// any PositionEci call.
        /// </summary>
        double aycof, con41, cc1, cc4, cc5, d2, d3, d4, delmo, eta, argpdot, omgcof, sinmao, t2cof, t3cof, t4cof, t5cof;
        double x1mth2, x7thm1, mdot, nodedot, xlcof, xmcof, nodecf;
        // Deep space: lunar-solar periodic coefficients per body (0 Sun, 1 Moon), secular rates, resonance.
        readonly double[][] per = { new double[12], new double[12] };
        /// <summary>
        /// zmos and zmol are the body anomalies at epoch that DeepPeriodic advances; gsto is the
        /// sidereal angle at epoch.
        /// </summary>
        double zmos, zmol, dedt, didt, dmdt, dnodt, domdt, gsto;
        /// <summary>
        /// 0 for no resonance, 1 for the 24 h case, 2 for the 12 h case, as chosen in InitDeep.
        /// </summary>
        int irez;
        double d2201, d2211, d3210, d3222, d4410, d4422, d5220, d5232, d5421, d5433, del1, del2, del3, xfact, xlamo;
        /// <summary>
        /// Resonance integrator state: the time reached (minutes from epoch) and the longitude and
        /// mean motion there; DeepSecular changes these on each call.
        /// </summary>
        double atime, xli, xni;

        public Orbit(Tle tle)
        {
            Tle = tle;
            UpdateOrbit();
        }

        public Tle Tle { get; private set; }

        public string SatName => Tle.Name;

        public DateTime EpochTime => epoch;

        public double TleMeanMotion => Tle.MeanMotion;

        public double MeanAnomaly => Tle.MeanAnom * Globals.Deg2Rad;

        public double Eccentricity => Tle.Ecc;

        // From the mean motion recovered from the TLE's (Kozai) value.
        public TimeSpan OrbitPeriod => TimeSpan.FromMinutes(TwoPi / no);

        /// <summary>
        /// Dates before epoch give a negative minute count, which Propagate handles the same way.
        /// </summary>
        public EciTime PositionEci(DateTime utc) => Propagate((utc - EpochTime).TotalMinutes, utc);

        /// <summary>
        /// The instant stored in the result is epoch plus mpe converted to ticks, truncated to
        /// whole 100 ns ticks.
        /// </summary>
        public EciTime PositionEci(double mpe) => Propagate(mpe, EpochTime.AddTicks((long)(mpe * TimeSpan.TicksPerMinute)));

        // Re-reads the Tle (after TleUpdate) and recomputes every coefficient.
        public void UpdateOrbit()
        {
            epoch = Tle.Epoch;
            ecco = Tle.Ecc;
            inclo = Tle.Incl * Globals.Deg2Rad;
            nodeo = Tle.Raan * Globals.Deg2Rad;
            argpo = Tle.ArgP * Globals.Deg2Rad;
            mo = Tle.MeanAnom * Globals.Deg2Rad;
            bstar = Tle.BStar;
            // Converts revolutions per day to radians per minute: 15.5 rev/day gives 15.5 * 2pi /
            // 1440, about 0.06763 rad/min.
            double nKozai = Tle.MeanMotion * TwoPi / 1440.0;

            // Recover the original mean motion and semi-major axis from the Kozai mean motion.
            double eccsq = ecco * ecco, omeosq = 1.0 - eccsq, rteosq = Math.Sqrt(omeosq);
            double cosio = Math.Cos(inclo), cosio2 = cosio * cosio, sinio = Math.Sin(inclo);
            // Kepler's third law in these units, a = (Xke/n)^(2/3): for 0.06763 rad/min, Xke/n is
            // about 1.0996 and a about 1.0654 radii, about 6795 km.
            double ak = Math.Pow(Xke / nKozai, X2o3);
            double d1 = 0.75 * J2 * (3.0 * cosio2 - 1.0) / (rteosq * omeosq);
            double del = d1 / (ak * ak);
            double adel = ak * (1.0 - del * del - del * (1.0 / 3.0 + 134.0 * del * del / 81.0));
            del = d1 / (adel * adel);
            // When 3cos^2 i > 1, del is positive and the recovered no is slightly below the Kozai
            // value.
            no = nKozai / (1.0 + del);
            double ao = Math.Pow(Xke / no, X2o3), po = ao * omeosq, posq = po * po, rp = ao * (1.0 - ecco);
            double con42 = 1.0 - 5.0 * cosio2;
            // Algebraically 3cos^2 i - 1.
            con41 = -con42 - cosio2 - cosio2;
            // Only the deep-space resonance set-up and DeepSecular read gsto.
            gsto = new Julian(EpochTime).ToGmst();

            // Atmospheric density parameters; low perigees use a lower s.
            simple = rp < 220.0 / Globals.Re + 1.0;
            double sfour = 78.0 / Globals.Re + 1.0, qzms24 = Math.Pow(42.0 / Globals.Re, 4);
            double perige = (rp - 1.0) * Globals.Re;
            // Below 156 km the density parameter s becomes perigee height - 78 km, floored at 20
            // km for perigees under 98 km; a 120 km perigee gives s = 42 km and qzms24 =
            // (78/Re)^4.
            if (perige < 156.0)
            {
                sfour = perige < 98.0 ? 20.0 : perige - 78.0;
                qzms24 = Math.Pow((120.0 - sfour) / Globals.Re, 4);
                sfour = sfour / Globals.Re + 1.0;
            }
            // tsi is 1/(a - s), so a must exceed s for the drag coefficients to stay finite.
            double pinvsq = 1.0 / posq, tsi = 1.0 / (ao - sfour);
            eta = ao * ecco * tsi;
            double etasq = eta * eta, eeta = ecco * eta, psisq = Math.Abs(1.0 - etasq);
            // coef1 divides by psisq^3.5, so eta near 1 makes the drag coefficients very large.
            double coef = qzms24 * Math.Pow(tsi, 4), coef1 = coef / Math.Pow(psisq, 3.5);
            double cc2 = coef1 * no * (ao * (1.0 + 1.5 * etasq + eeta * (4.0 + etasq))
                + 0.375 * J2 * tsi / psisq * con41 * (8.0 + 3.0 * etasq * (8.0 + etasq)));
            // Every drag coefficient scales with bstar; bstar = 0 makes cc1 zero and Propagate's
            // tempa stays 1.
            cc1 = bstar * cc2;
            // For eccentricities of 1e-4 and below cc3 and, below, xmcof are set to zero, which
            // avoids dividing by ecco or eeta.
            double cc3 = ecco > 1.0E-4 ? -2.0 * coef * tsi * J3oJ2 * no * sinio / ecco : 0.0;
            x1mth2 = 1.0 - cosio2;
            cc4 = 2.0 * no * coef1 * ao * omeosq * (eta * (2.0 + 0.5 * etasq) + ecco * (0.5 + 2.0 * etasq)
                - J2 * tsi / (ao * psisq) * (-3.0 * con41 * (1.0 - 2.0 * eeta + etasq * (1.5 - 0.5 * eeta))
                + 0.75 * x1mth2 * (2.0 * etasq - eeta * (1.0 + etasq)) * Math.Cos(2.0 * argpo)));
            cc5 = 2.0 * coef1 * ao * omeosq * (1.0 + 2.75 * (etasq + eeta) + eeta * etasq);

            // Secular rates from J2 and J4.
            double cosio4 = cosio2 * cosio2;
            double temp1 = 1.5 * J2 * pinvsq * no, temp2 = 0.5 * temp1 * J2 * pinvsq, temp3 = -0.46875 * J4 * pinvsq * pinvsq * no;
            mdot = no + 0.5 * temp1 * rteosq * con41 + 0.0625 * temp2 * rteosq * (13.0 - 78.0 * cosio2 + 137.0 * cosio4);
            argpdot = -0.5 * temp1 * con42 + 0.0625 * temp2 * (7.0 - 114.0 * cosio2 + 395.0 * cosio4)
                + temp3 * (3.0 - 36.0 * cosio2 + 49.0 * cosio4);
            double xhdot1 = -temp1 * cosio;
            nodedot = xhdot1 + (0.5 * temp2 * (4.0 - 19.0 * cosio2) + 2.0 * temp3 * (3.0 - 7.0 * cosio2)) * cosio;
            omgcof = bstar * cc3 * Math.Cos(argpo);
            xmcof = ecco > 1.0E-4 ? -X2o3 * coef * bstar / eeta : 0.0;
            nodecf = 3.5 * omeosq * xhdot1 * cc1;
            t2cof = 1.5 * cc1;
            xlcof = LCof(sinio, cosio);
            aycof = -0.5 * J3oJ2 * sinio;
            // The cube at epoch, subtracted in Propagate so that the delm correction is zero at t
            // = 0.
            delmo = Math.Pow(1.0 + eta * Math.Cos(mo), 3);
            sinmao = Math.Sin(mo);
            x7thm1 = 7.0 * cosio2 - 1.0;

            // Period in minutes is 2pi/no: 0.06763 rad/min is about 92.9 minutes (near-Earth),
            // while one revolution a day, about 0.004375 rad/min, is about 1436 minutes (deep).
            deep = TwoPi / no >= 225.0;
            if (deep)
            {
                // Deep orbits always take the simple drag path, so the t^3..t^5 coefficients are
                // not computed for them.
                simple = true;
                InitDeep(eccsq, sinio, cosio);
            }
            if (!simple)
            {
                double cc1sq = cc1 * cc1;
                d2 = 4.0 * ao * tsi * cc1sq;
                double temp = d2 * tsi * cc1 / 3.0;
                d3 = (17.0 * ao + sfour) * temp;
                d4 = 0.5 * temp * ao * tsi * (221.0 * ao + 31.0 * sfour) * cc1;
                // t3cof, t4cof and t5cof are the polynomial coefficients that Propagate adds to
                // the mean anomaly through templ.
                t3cof = d2 + 2.0 * cc1sq;
                t4cof = 0.25 * (3.0 * d3 + cc1 * (12.0 * d2 + 10.0 * cc1sq));
                t5cof = 0.2 * (3.0 * d4 + 12.0 * cc1 * d3 + 6.0 * d2 * d2 + 15.0 * cc1sq * (2.0 * d2 + cc1sq));
            }
        }

        /// <summary>
        /// Near an inclination of pi, 1 + cos i approaches zero; the denominator is floored at
        /// 1.5e-12 to keep the result finite.
        /// </summary>
        static double LCof(double sini, double cosi) =>
            -0.25 * J3oJ2 * sini * (3.0 + 5.0 * cosi) / (Math.Abs(cosi + 1.0) > 1.5E-12 ? 1.0 + cosi : 1.5E-12);

        // Lunar-solar terms: for each body the direction cosines give the s and z coefficients, from
        // which come the periodic coefficients (dpper) and the secular rates; then the resonance set-up.
        void InitDeep(double eccsq, double sinim, double cosim)
        {
            // Days since Julian date 2415020, the time argument of the body models below.
            double day = new Julian(EpochTime).Date - 2415020.0;
            double snodm = Math.Sin(nodeo), cnodm = Math.Cos(nodeo), sinomm = Math.Sin(argpo), cosomm = Math.Cos(argpo);
            double emsq = eccsq, betasq = 1.0 - emsq, rtemsq = Math.Sqrt(betasq);

            double xnodce = (4.5236020 - 9.2422029E-4 * day) % TwoPi;
            double stem = Math.Sin(xnodce), ctem = Math.Cos(xnodce);
            double zcosil = 0.91375164 - 0.03568096 * ctem, zsinil = Math.Sqrt(1.0 - zcosil * zcosil);
            double zsinhl = 0.089683511 * stem / zsinil, zcoshl = Math.Sqrt(1.0 - zsinhl * zsinhl);
            double gam = 5.8351514 + 0.0019443680 * day;
            double zx = Math.Atan2(0.39785416 * stem / zsinil, zcoshl * ctem + 0.91744867 * zsinhl * stem) + gam - xnodce;
            // C# % keeps the sign of the dividend, so these angles can be negative; they are only
            // used inside sine and cosine.
            zmol = (4.7199672 + 0.22997150 * day - gam) % TwoPi;
            zmos = (6.2565837 + 0.017201977 * day) % TwoPi;

            // The rates are accumulated over both bodies, so they are zeroed first because
            // UpdateOrbit may run again.
            dedt = didt = dmdt = 0;
            double dgh = 0, dh = 0;
            // b = 0 uses a fixed orientation for the Sun; b = 1 builds the Moon's orientation from
            // the epoch-dependent quantities above.
            for (int b = 0; b < 2; b++)
            {
                double zcosg, zsing, zcosi, zsini, zcosh, zsinh, cc, zn, ze;
                if (b == 0)
                {
                    zcosg = 0.1945905; zsing = -0.98088458; zcosi = 0.91744867; zsini = 0.39785416;
                    zcosh = cnodm; zsinh = snodm; cc = 2.9864797E-6; zn = Zns; ze = Zes;
                }
                else
                {
                    zcosg = Math.Cos(zx); zsing = Math.Sin(zx); zcosi = zcosil; zsini = zsinil;
                    zcosh = zcoshl * cnodm + zsinhl * snodm; zsinh = snodm * zcoshl - cnodm * zsinhl;
                    cc = 4.7968065E-7; zn = Znl; ze = Zel;
                }
                // a1..a10 and x1..x8 are direction cosines of the body relative to the orbit,
                // after rotating by node, inclination and perigee.
                double a1 = zcosg * zcosh + zsing * zcosi * zsinh, a3 = -zsing * zcosh + zcosg * zcosi * zsinh;
                double a7 = -zcosg * zsinh + zsing * zcosi * zcosh, a8 = zsing * zsini;
                double a9 = zsing * zsinh + zcosg * zcosi * zcosh, a10 = zcosg * zsini;
                double a2 = cosim * a7 + sinim * a8, a4 = cosim * a9 + sinim * a10;
                double a5 = -sinim * a7 + cosim * a8, a6 = -sinim * a9 + cosim * a10;
                double x1 = a1 * cosomm + a2 * sinomm, x2 = a3 * cosomm + a4 * sinomm;
                double x3 = -a1 * sinomm + a2 * cosomm, x4 = -a3 * sinomm + a4 * cosomm;
                double x5 = a5 * sinomm, x6 = a6 * sinomm, x7 = a5 * cosomm, x8 = a6 * cosomm;
                double z31 = 12.0 * x1 * x1 - 3.0 * x3 * x3, z32 = 24.0 * x1 * x2 - 6.0 * x3 * x4, z33 = 12.0 * x2 * x2 - 3.0 * x4 * x4;
                double z1 = 3.0 * (a1 * a1 + a2 * a2) + z31 * emsq;
                double z2 = 6.0 * (a1 * a3 + a2 * a4) + z32 * emsq;
                double z3 = 3.0 * (a3 * a3 + a4 * a4) + z33 * emsq;
                double z11 = -6.0 * a1 * a5 + emsq * (-24.0 * x1 * x7 - 6.0 * x3 * x5);
                double z12 = -6.0 * (a1 * a6 + a3 * a5) + emsq * (-24.0 * (x2 * x7 + x1 * x8) - 6.0 * (x3 * x6 + x4 * x5));
                double z13 = -6.0 * a3 * a6 + emsq * (-24.0 * x2 * x8 - 6.0 * x4 * x6);
                double z21 = 6.0 * a2 * a5 + emsq * (24.0 * x1 * x5 - 6.0 * x3 * x7);
                double z22 = 6.0 * (a4 * a5 + a2 * a6) + emsq * (24.0 * (x2 * x5 + x1 * x6) - 6.0 * (x4 * x7 + x3 * x8));
                double z23 = 6.0 * a4 * a6 + emsq * (24.0 * x2 * x6 - 6.0 * x4 * x8);
                z1 = 2.0 * z1 + betasq * z31;
                z2 = 2.0 * z2 + betasq * z32;
                z3 = 2.0 * z3 + betasq * z33;
                double s3 = cc / no, s2 = -0.5 * s3 / rtemsq, s4 = s3 * rtemsq, s1 = -15.0 * ecco * s4;
                double s5 = x1 * x3 + x2 * x4, s6 = x2 * x3 + x1 * x4, s7 = x2 * x4 - x1 * x3;

                // Written in place into the per arrays that DeepPeriodic reads at each
                // propagation.
                double[] p = per[b];
                p[0] = 2.0 * s1 * s6; p[1] = 2.0 * s1 * s7;
                p[2] = 2.0 * s2 * z12; p[3] = 2.0 * s2 * (z13 - z11);
                p[4] = -2.0 * s3 * z2; p[5] = -2.0 * s3 * (z3 - z1); p[6] = -2.0 * s3 * (-21.0 - 9.0 * emsq) * ze;
                p[7] = 2.0 * s4 * z32; p[8] = 2.0 * s4 * (z33 - z31); p[9] = -18.0 * s4 * ze;
                p[10] = -2.0 * s2 * z22; p[11] = -2.0 * s2 * (z23 - z21);

                dedt += s1 * zn * s5;
                didt += s2 * zn * (z11 + z13);
                dmdt -= zn * s3 * (z1 + z3 - 14.0 - 6.0 * emsq);
                dgh += s4 * zn * (z31 + z33 - 6.0);
                // 5.2359877E-2 rad is 3 degrees, so the node rate is only accumulated for
                // inclinations between 3 and 177 degrees.
                if (inclo >= 5.2359877E-2 && inclo <= Math.PI - 5.2359877E-2) dh -= zn * s2 * (z21 + z23);
            }
            // An exactly equatorial orbit gets zero node rate instead of a division by zero.
            dnodt = sinim != 0 ? dh / sinim : 0.0;
            domdt = dgh - cosim * dnodt;

            // Resonance: 24 h (geosynchronous) or 12 h with e >= 0.5 (Molniya).
            irez = no > 0.0034906585 && no < 0.0052359877 ? 1 : no >= 8.26E-3 && no <= 9.24E-3 && ecco >= 0.5 ? 2 : 0;
            if (irez == 0) return;
            // aonv is (n/Xke)^(2/3), the reciprocal of the semi-major axis in Earth radii.
            double theta = gsto, aonv = Math.Pow(no / Xke, X2o3), cosisq = cosim * cosim;
            if (irez == 2)
            {
                double em = ecco, eoc = em * emsq;
                // The g coefficients are polynomial fits in eccentricity whose branches switch at
                // e = 0.65, 0.715 and 0.7.
                double g201 = -0.306 - (em - 0.64) * 0.440, g211, g310, g322, g410, g422, g520, g533, g521, g532;
                if (em <= 0.65)
                {
                    g211 = 3.616 - 13.2470 * em + 16.2900 * emsq;
                    g310 = -19.302 + 117.3900 * em - 228.4190 * emsq + 156.5910 * eoc;
                    g322 = -18.9068 + 109.7927 * em - 214.6334 * emsq + 146.5816 * eoc;
                    g410 = -41.122 + 242.6940 * em - 471.0940 * emsq + 313.9530 * eoc;
                    g422 = -146.407 + 841.8800 * em - 1629.014 * emsq + 1083.4350 * eoc;
                    g520 = -532.114 + 3017.977 * em - 5740.032 * emsq + 3708.2760 * eoc;
                }
                else
                {
                    g211 = -72.099 + 331.819 * em - 508.738 * emsq + 266.724 * eoc;
                    g310 = -346.844 + 1582.851 * em - 2415.925 * emsq + 1246.113 * eoc;
                    g322 = -342.585 + 1554.908 * em - 2366.899 * emsq + 1215.972 * eoc;
                    g410 = -1052.797 + 4758.686 * em - 7193.992 * emsq + 3651.957 * eoc;
                    g422 = -3581.690 + 16178.110 * em - 24462.770 * emsq + 12422.520 * eoc;
                    g520 = em > 0.715 ? -5149.66 + 29936.92 * em - 54087.36 * emsq + 31324.56 * eoc
                        : 1464.74 - 4664.75 * em + 3763.64 * emsq;
                }
                if (em < 0.7)
                {
                    g533 = -919.22770 + 4988.6100 * em - 9064.7700 * emsq + 5542.21 * eoc;
                    g521 = -822.71072 + 4568.6173 * em - 8491.4146 * emsq + 5337.524 * eoc;
                    g532 = -853.66600 + 4690.2500 * em - 8624.7700 * emsq + 5341.4 * eoc;
                }
                else
                {
                    g533 = -37995.780 + 161616.52 * em - 229838.20 * emsq + 109377.94 * eoc;
                    g521 = -51752.104 + 218913.95 * em - 309468.16 * emsq + 146349.42 * eoc;
                    g532 = -40023.880 + 170470.89 * em - 242699.48 * emsq + 115605.82 * eoc;
                }
                double sini2 = sinim * sinim;
                double f220 = 0.75 * (1.0 + 2.0 * cosim + cosisq), f221 = 1.5 * sini2;
                double f321 = 1.875 * sinim * (1.0 - 2.0 * cosim - 3.0 * cosisq);
                double f322 = -1.875 * sinim * (1.0 + 2.0 * cosim - 3.0 * cosisq);
                double f441 = 35.0 * sini2 * f220, f442 = 39.3750 * sini2 * sini2;
                double f522 = 9.84375 * sinim * (sini2 * (1.0 - 2.0 * cosim - 5.0 * cosisq) + 0.33333333 * (-2.0 + 4.0 * cosim + 6.0 * cosisq));
                double f523 = sinim * (4.92187512 * sini2 * (-2.0 - 4.0 * cosim + 10.0 * cosisq) + 6.56250012 * (1.0 + 2.0 * cosim - 3.0 * cosisq));
                double f542 = 29.53125 * sinim * (2.0 - 8.0 * cosim + cosisq * (-12.0 + 8.0 * cosim + 10.0 * cosisq));
                double f543 = 29.53125 * sinim * (-2.0 - 8.0 * cosim + cosisq * (12.0 + 8.0 * cosim - 10.0 * cosisq));
                // Each t1 *= aonv adds one more power of 1/a, so the degree-2, 3, 4 and 5
                // coefficient groups scale as successive powers of 1/a.
                double t1 = 3.0 * no * no * aonv * aonv, t = t1 * 1.7891679E-6;
                d2201 = t * f220 * g201; d2211 = t * f221 * g211;
                t1 *= aonv; t = t1 * 3.7393792E-7;
                d3210 = t * f321 * g310; d3222 = t * f322 * g322;
                t1 *= aonv; t = 2.0 * t1 * 7.3636953E-9;
                d4410 = t * f441 * g410; d4422 = t * f442 * g422;
                t1 *= aonv; t = t1 * 1.1428639E-7;
                d5220 = t * f522 * g520; d5232 = t * f523 * g532;
                t = 2.0 * t1 * 2.1765803E-9;
                d5421 = t * f542 * g521; d5433 = t * f543 * g533;
                // Resonant longitude for the 12 h case: M + 2 node - 2 sidereal angle.
                xlamo = (mo + nodeo + nodeo - theta - theta) % TwoPi;
                // xfact is the rate of the resonant longitude less the mean motion, so adding the
                // current xni in DeepSecular gives its full rate.
                xfact = mdot + dmdt + 2.0 * (nodedot + dnodt - Rptim) - no;
            }
            else
            {
                double g200 = 1.0 + emsq * (-2.5 + 0.8125 * emsq), g310 = 1.0 + 2.0 * emsq, g300 = 1.0 + emsq * (-6.0 + 6.60937 * emsq);
                double f220 = 0.75 * (1.0 + cosim) * (1.0 + cosim);
                double f311 = 0.9375 * sinim * sinim * (1.0 + 3.0 * cosim) - 0.75 * (1.0 + cosim);
                double f330 = 1.875 * Math.Pow(1.0 + cosim, 3);
                double d = 3.0 * no * no * aonv * aonv;
                del2 = 2.0 * d * f220 * g200 * 1.7891679E-6;
                del3 = 3.0 * d * f330 * g300 * 2.2123015E-7 * aonv;
                del1 = d * f311 * g310 * 2.1460748E-6 * aonv;
                xlamo = (mo + nodeo + argpo - theta) % TwoPi;
                xfact = mdot + argpdot + nodedot - Rptim + dmdt + domdt + dnodt - no;
            }
            // Places the integrator at epoch so the first DeepSecular call starts from xlamo and
            // no.
            atime = 0;
            xli = xlamo;
            xni = no;
        }

        /// <summary>
        /// t is minutes from epoch and utc is only stored in the result.
        /// </summary>
        EciTime Propagate(double t, DateTime utc)
        {
            // Secular gravity and drag.
            double xmdf = mo + mdot * t, argpdf = argpo + argpdot * t, nodedf = nodeo + nodedot * t;
            // The node also drifts quadratically through nodecf, which is proportional to cc1.
            double argpm = argpdf, mm = xmdf, t2 = t * t, nodem = nodedf + nodecf * t2;
            // tempa later multiplies the semi-major axis squared, tempe lowers the eccentricity
            // and templ advances the mean anomaly.
            double tempa = 1.0 - cc1 * t, tempe = bstar * cc4 * t, templ = t2cof * t2;
            if (!simple)
            {
                // delm uses delmo, so both delm and delomg vanish at t = 0.
                double delomg = omgcof * t, delm = xmcof * (Math.Pow(1.0 + eta * Math.Cos(xmdf), 3) - delmo);
                mm = xmdf + delomg + delm;
                argpm = argpdf - delomg - delm;
                double t3 = t2 * t, t4 = t3 * t;
                tempa -= d2 * t2 + d3 * t3 + d4 * t4;
                tempe += bstar * cc5 * (Math.Sin(mm) - sinmao);
                templ += t3cof * t3 + t4 * (t4cof + t * t5cof);
            }
            double nm = no, em = ecco, inclm = inclo;
            // DeepSecular may replace nm and mm outright when a resonance is active.
            if (deep) DeepSecular(t, ref em, ref argpm, ref inclm, ref mm, ref nodem, ref nm);

            // The negated comparison also flags a NaN mean motion as decayed.
            bool decayed = !(nm > 0);
            double am = Math.Pow(Xke / nm, X2o3) * tempa * tempa;
            // The mean motion is recomputed from the drag-shrunk semi-major axis so that the two
            // stay consistent.
            nm = Xke / Math.Pow(am, 1.5);
            em -= tempe;
            // Flags an eccentricity outside [-0.001, 1) or a semi-major axis under 0.95 Earth
            // radii; propagation still continues.
            if (em >= 1.0 || em < -0.001 || am < 0.95) decayed = true;
            // Negative or tiny eccentricities are raised to 1e-6 after the decay test.
            if (em < 1.0E-6) em = 1.0E-6;
            mm += no * templ;
            double xlm = mm + argpm + nodem;
            // The mean anomaly is rebuilt from the reduced mean longitude so that node, perigee
            // and anomaly stay consistent; C# % keeps signs, so these can be negative.
            nodem %= TwoPi;
            argpm %= TwoPi;
            xlm %= TwoPi;
            mm = (xlm - argpm - nodem) % TwoPi;

            // Lunar-solar periodics.
            double ep = em, xincp = inclm, argpp = argpm, nodep = nodem, mp = mm;
            // Copies of the near-Earth coefficients, which the deep path replaces with values from
            // the perturbed inclination.
            double sinip = Math.Sin(inclm), cosip = Math.Cos(inclm), lcof = xlcof, ycof = aycof;
            double c41 = con41, x1m = x1mth2, x7m = x7thm1;
            if (deep)
            {
                DeepPeriodic(t, ref ep, ref xincp, ref nodep, ref argpp, ref mp);
                // A negative inclination describes the same orbit as -i with the node turned by pi
                // and the perigee by -pi.
                if (xincp < 0.0)
                {
                    xincp = -xincp;
                    nodep += Math.PI;
                    argpp -= Math.PI;
                }
                if (ep < 0.0 || ep > 1.0) decayed = true;
                sinip = Math.Sin(xincp);
                cosip = Math.Cos(xincp);
                ycof = -0.5 * J3oJ2 * sinip;
                lcof = LCof(sinip, cosip);
                double cosisq = cosip * cosip;
                c41 = 3.0 * cosisq - 1.0;
                x1m = 1.0 - cosisq;
                x7m = 7.0 * cosisq - 1.0;
            }

            // Long-period terms and Kepler's equation in the equinoctial-like variables.
            double axnl = ep * Math.Cos(argpp), temp = 1.0 / (am * (1.0 - ep * ep));
            double aynl = ep * Math.Sin(argpp) + temp * ycof;
            double xl = mp + argpp + nodep + temp * lcof * axnl;
            // Newton iteration on Kepler's equation in these variables, at most 10 passes, each
            // step clamped to 0.95 rad; with zero eccentricity the first correction is zero and
            // eo1 stays u.
            double u = (xl - nodep) % TwoPi, eo1 = u, sineo1 = 0, coseo1 = 1, tem5 = 1.0;
            for (int k = 0; k < 10 && Math.Abs(tem5) >= 1.0E-12; k++)
            {
                sineo1 = Math.Sin(eo1);
                coseo1 = Math.Cos(eo1);
                tem5 = (u - aynl * coseo1 + axnl * sineo1 - eo1) / (1.0 - coseo1 * axnl - sineo1 * aynl);
                eo1 += Math.Max(-0.95, Math.Min(0.95, tem5));
            }

            // Short-period terms and the position and velocity vectors.
            double ecose = axnl * coseo1 + aynl * sineo1, esine = axnl * sineo1 - aynl * coseo1;
            double el2 = axnl * axnl + aynl * aynl, pl = am * (1.0 - el2);
            // A negative semi-latus rectum flags decay but the computation goes on.
            if (pl < 0.0) decayed = true;
            double rl = am * (1.0 - ecose), rdotl = Math.Sqrt(am) * esine / rl, rvdotl = Math.Sqrt(pl) / rl;
            double betal = Math.Sqrt(1.0 - el2), tb = esine / (1.0 + betal);
            double sinu = am / rl * (sineo1 - aynl - axnl * tb), cosu = am / rl * (coseo1 - axnl + aynl * tb);
            // The double-angle terms come from sinu and cosu without calling the trigonometric
            // functions again.
            double su = Math.Atan2(sinu, cosu), sin2u = 2.0 * cosu * sinu, cos2u = 1.0 - 2.0 * sinu * sinu;
            // tp1 and tp2 scale the J2 short-period corrections to radius, argument of latitude,
            // node, inclination and both velocity terms.
            double tp1 = 0.5 * J2 / pl, tp2 = tp1 / pl;
            double mrt = rl * (1.0 - 1.5 * tp2 * betal * c41) + 0.5 * tp1 * x1m * cos2u;
            su -= 0.25 * tp2 * x7m * sin2u;
            double xnode = nodep + 1.5 * tp2 * cosip * sin2u;
            double xinc = xincp + 1.5 * tp2 * cosip * sinip * cos2u;
            double mvt = rdotl - nm * tp1 * x1m * sin2u / Xke;
            double rvdot = rvdotl + nm * tp1 * (x1m * cos2u + 1.5 * c41) / Xke;
            // mrt is in Earth radii, so below 1 the position lies inside the equatorial radius.
            if (mrt < 1.0) decayed = true;

            double sinsu = Math.Sin(su), cossu = Math.Cos(su), snod = Math.Sin(xnode), cnod = Math.Cos(xnode);
            double sini = Math.Sin(xinc), cosi = Math.Cos(xinc), xmx = -snod * cosi, xmy = cnod * cosi;
            // u points along the position and v along the in-plane transverse direction; the
            // velocity is a mix of the two.
            double ux = xmx * sinsu + cnod * cossu, uy = xmy * sinsu + snod * cossu, uz = sini * sinsu;
            double vx = xmx * cossu - cnod * sinsu, vy = xmy * cossu - snod * sinsu, vz = sini * cossu;
            // Converts Earth radii per minute to km/s: 6378.135 * 0.07437 / 60 is about 7.905.
            double kmps = Globals.Re * Xke / 60.0, rk = mrt * Globals.Re;
            var r = new Vector3d(rk * ux, rk * uy, rk * uz);
            var v = new Vector3d((mvt * ux + rvdot * vx) * kmps, (mvt * uy + rvdot * vy) * kmps, (mvt * uz + rvdot * vz) * kmps);
            // Any NaN or infinity among the six components makes the sum non-finite, so both
            // vectors are zeroed and the state is flagged.
            if (!double.IsFinite(r.x + r.y + r.z + v.x + v.y + v.z))
            {
                r = v = new Vector3d();
                decayed = true;
            }
            // A decayed result still carries the computed vectors unless they were non-finite.
            return new EciTime(r, v, new Julian(utc), decayed);
        }

        // Lunar-solar secular rates, then the resonance terms integrated in 720-minute steps from
        // epoch (continuing from the last call when it lies between epoch and t).
        void DeepSecular(double t, ref double em, ref double argpm, ref double inclm, ref double mm, ref double nodem, ref double nm)
        {
            // Sidereal angle at t, used to convert the resonant longitude back to a mean anomaly.
            double theta = (gsto + t * Rptim) % TwoPi;
            em += dedt * t;
            inclm += didt * t;
            argpm += domdt * t;
            nodem += dnodt * t;
            mm += dmdt * t;
            if (irez == 0) return;

            // Restarts from epoch when there is no previous step, when t lies on the other side of
            // epoch, or when t is nearer epoch than the stored time.
            if (atime == 0.0 || t * atime <= 0.0 || Math.Abs(t) < Math.Abs(atime))
            {
                atime = 0.0;
                xni = no;
                xli = xlamo;
            }
            // Steps run away from epoch in whichever direction t lies.
            double delt = t > 0.0 ? 720.0 : -720.0, ft, xndt, xldot, xnddt;
            while (true)
            {
                if (irez == 1)
                {
                    xndt = del1 * Math.Sin(xli - 0.13130908) + del2 * Math.Sin(2.0 * (xli - 2.8843198)) + del3 * Math.Sin(3.0 * (xli - 0.37448087));
                    xnddt = del1 * Math.Cos(xli - 0.13130908) + 2.0 * del2 * Math.Cos(2.0 * (xli - 2.8843198)) + 3.0 * del3 * Math.Cos(3.0 * (xli - 0.37448087));
                }
                else
                {
                    double xomi = argpo + argpdot * atime, x2omi = 2.0 * xomi, x2li = 2.0 * xli;
                    const double g22 = 5.7686396, g32 = 0.95240898, g44 = 1.8014998, g52 = 1.0508330, g54 = 4.4108898;
                    xndt = d2201 * Math.Sin(x2omi + xli - g22) + d2211 * Math.Sin(xli - g22) + d3210 * Math.Sin(xomi + xli - g32)
                        + d3222 * Math.Sin(-xomi + xli - g32) + d4410 * Math.Sin(x2omi + x2li - g44) + d4422 * Math.Sin(x2li - g44)
                        + d5220 * Math.Sin(xomi + xli - g52) + d5232 * Math.Sin(-xomi + xli - g52)
                        + d5421 * Math.Sin(xomi + x2li - g54) + d5433 * Math.Sin(-xomi + x2li - g54);
                    xnddt = d2201 * Math.Cos(x2omi + xli - g22) + d2211 * Math.Cos(xli - g22) + d3210 * Math.Cos(xomi + xli - g32)
                        + d3222 * Math.Cos(-xomi + xli - g32) + d5220 * Math.Cos(xomi + xli - g52) + d5232 * Math.Cos(-xomi + xli - g52)
                        + 2.0 * (d4410 * Math.Cos(x2omi + x2li - g44) + d4422 * Math.Cos(x2li - g44)
                        + d5421 * Math.Cos(xomi + x2li - g54) + d5433 * Math.Cos(-xomi + x2li - g54));
                }
                xldot = xni + xfact;
                xnddt *= xldot;
                // The loop stops within one step of t: for t = 2000 it steps to 720 and 1440, then
                // ft = 560.
                if (Math.Abs(t - atime) < 720.0)
                {
                    ft = t - atime;
                    break;
                }
                // A second-order Taylor step; 259200 is 720^2/2.
                xli += xldot * delt + xndt * 259200.0;
                xni += xndt * delt + xnddt * 259200.0;
                atime += delt;
            }
            // The remaining ft minutes are covered by the same Taylor expansion without changing
            // the stored state.
            nm = xni + xndt * ft + xnddt * ft * ft * 0.5;
            double xl = xli + xldot * ft + xndt * ft * ft * 0.5;
            // Inverts the resonant longitude: 24 h uses M + node + perigee - theta, 12 h uses M +
            // 2 node - 2 theta.
            mm = irez == 1 ? xl - nodem - argpm + theta : xl - 2.0 * nodem + 2.0 * theta;
        }

        // Lunar-solar periodic terms; below 0.2 rad inclination the node and perigee terms are
        // applied in the Lyddane form.
        void DeepPeriodic(double t, ref double ep, ref double inclp, ref double nodep, ref double argpp, ref double mp)
        {
            double pe = 0, pinc = 0, pl = 0, pgh = 0, ph = 0;
            for (int b = 0; b < 2; b++)
            {
                double[] c = per[b];
                double zm = b == 0 ? zmos + Zns * t : zmol + Znl * t;
                // zf is the body's anomaly to first order in its eccentricity, M + 2e sin M.
                double zf = zm + 2.0 * (b == 0 ? Zes : Zel) * Math.Sin(zm), sinzf = Math.Sin(zf);
                double f2 = 0.5 * sinzf * sinzf - 0.25, f3 = -0.5 * sinzf * Math.Cos(zf);
                pe += c[0] * f2 + c[1] * f3;
                pinc += c[2] * f2 + c[3] * f3;
                pl += c[4] * f2 + c[5] * f3 + c[6] * sinzf;
                pgh += c[7] * f2 + c[8] * f3 + c[9] * sinzf;
                ph += c[10] * f2 + c[11] * f3;
            }
            inclp += pinc;
            ep += pe;
            double sinip = Math.Sin(inclp), cosip = Math.Cos(inclp);
            // From 0.2 rad upward the node correction is divided by sin i and applied directly;
            // below that the division would grow without bound.
            if (inclp >= 0.2)
            {
                ph /= sinip;
                argpp += pgh - cosip * ph;
                nodep += ph;
                mp += pl;
                return;
            }
            // Lyddane form: the perturbations are added to the components sin i sin node and sin i
            // cos node, and the node is recovered with atan2.
            double sinop = Math.Sin(nodep), cosop = Math.Cos(nodep);
            double alfdp = sinip * sinop + ph * cosop + pinc * cosip * sinop;
            double betdp = sinip * cosop - ph * sinop + pinc * cosip * cosop;
            nodep %= TwoPi;
            double xls = mp + argpp + cosip * nodep + pl + pgh - pinc * nodep * sinip;
            double xnoh = nodep;
            nodep = Math.Atan2(alfdp, betdp);
            // Keeps the new node within pi of the old: old 6.2 and atan2 result 0.1 differ by 6.1,
            // so 2pi is added, giving about 6.383.
            if (Math.Abs(xnoh - nodep) > Math.PI) nodep += nodep < xnoh ? TwoPi : -TwoPi;
            mp += pl;
            // Perigee is whatever remains of the total longitude xls after the mean anomaly and
            // the cos i weighted node.
            argpp = xls - mp - cosip * nodep;
        }
    }
}
