/*
 * Finds the minimum of a one-variable function on [lower, upper] by mixing golden-section steps
 * with parabolic fits, one step per call, while the caller evaluates the function between calls.
 * The constructor returns the first x; the caller passes f(x) to CompleteSetup. Each round then
 * calls UpdateU to get the next u, evaluates f(u) and calls UpdateXAndFx. The fields hold the
 * bracket a–b and the best three points x, w and v between calls.
 */
using System;

public class Minimiser {

    protected double a;
    protected double b;
    protected double c;
    protected double d;
    protected double e;
    protected double m;
    protected double p;
    protected double q;
    protected double r;
    protected double t2;
    protected double v;
    protected double w;
    protected double fv;
    protected double fw;


    public Minimiser(double TOL, double lower, double upper, out double x)
    {
        a = lower;
        b = upper;
        // Golden-section fraction, about 0.381966; for example, lower 0 and upper 1 give a first x
        // of 0.381966.
        c = (3.0 - Math.Sqrt(5.0)) / 2.0;
        v = a + c * (b - a);
        w = v;
        x = v;
        e = 0.0;
    }


    public void CompleteSetup(double fx)
    {
        fv = fx;
        fw = fx;
    }

    public void UpdateU(double TOL, double x, double fx, out double u)
    {
        m = 0.5 * (a + b);
        p = 0.0;
        q = 0.0;
        r = 0.0;
        t2 = 2.0 * TOL;
        //Fit parabola?
        if (Math.Abs(e) > TOL)
        {
            r = (x - w) * (fx - fv);
            q = (x - v) * (fx - fw);
            p = (x - v) * q - (x - w) * r;
            q = 2.0 * (q - r);
            // Flips signs so that q is non-negative and p/q keeps the direction of the parabola's
            // step.
            if (q > 0.0) p = -p; else q = -q;
            r = e;
            e = d;
        }
        // The parabola is used only if its step is under half the step before last and lands
        // strictly inside (a, b); otherwise a golden-section step is taken into the larger side.
        if (Math.Abs(p) < Math.Abs(0.5 * q * r) && p > q * (a - x) && p < q * (b - x))
        {
            //Do a parabola step
            d = p / q;
            u = x + d;
            //f must not be evaluated too close to ax or bx
            if (u - a < t2 || b - u < t2)
            {
                d = x < m ? TOL : -TOL;
            }
        }
        else
        {
            e = (x < m ? b : a) - x;
            d = c * e;
        }
        //f must not be evaluated too close to x
        u = x + (Math.Abs(d) > TOL ? d : (d > 0.0) ? TOL : -TOL);
    }


    public void UpdateXAndFx(double TOL, double u, ref double x, double fu, ref double fx)
    {
        if (fu < fx)
        {
            // The old best x becomes the bracket end on the side away from u.
            if (u < x) b = x; else a = x;
            v = w;
            fv = fw;
            w = x;
            fw = fx;
            x = u;
            fx = fu;
        }
        else
        {
            if (u < x) a = u; else b = u;
            if (fu < fw || Math.Abs(w - x) < TOL)
            {
                v = w;
                fv = fw;
                w = u;
                fw = fu;
            }
            else if (fu < fv || Math.Abs(v - x) < TOL || Math.Abs(v - w) < TOL)
            {
                v = u;
                fv = fu;
            }
        }

    }


    public void CheckCriterion(out bool finished, double x)
    {
        // Reads m and t2 as set by the last UpdateU call, so UpdateU must run before this check.
        if (Math.Abs(x - m) < t2 - 0.5 * (b - a)) finished = true;
        else finished = false;
    }
}
