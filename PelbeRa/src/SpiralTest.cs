/*
 * Start and Update are empty, and neither calls Spiral. For each MDOT entry, Spiral finds a root
 * angle by the secant method, then derives a pitch angle in degrees from that angle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SpiralTest : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void Spiral()
	{
		
		double radius1 = 29.7859; //N.m
		double radius2 = 24.1309; //N.m
		
		//MDot in kg/s
		//Specific Impulse = N*s/kg
		//DV in km/s
		
		List<double> MDOT = new List<double>();
		MDOT.Add(0.05);
		MDOT.Add(0.1);
		MDOT.Add(0.125);
		MDOT.Add(0.15);
		MDOT.Add(0.2);
		MDOT.Add(0.3);
		
		
		
		//SPI seconds
		double ISP = 0.9;
		for (int i = 1; i < MDOT.Count; i ++)
		{
			double DV = 9.12*ISP/(1.53/MDOT[i]);
			//Secant Method
			double ERR = 10.0;
			// POS and Temp are the two latest guesses in degrees. Each pass replaces the older
			// guess with the zero of the line through f at both guesses. The loop stops once
			// successive guesses differ by at most 1e-8. If f1 equals f2, FD is zero and the
			// result becomes infinite or NaN, which also ends the loop.
			double POS = 30.0;
			double Temp = 40.0;
			//abs(x(k+1)-x(k)) < tol
			double FDD = 0.0;
			
			while (ERR > 1E-8)
			{
				double f1 = MDOT[i]-(2/Math.Cos(POS*Mathf.Deg2Rad))*((1-(2*Math.Pow(Math.Tan(POS*Mathf.Deg2Rad),2)))/(2-(Math.Pow(Math.Tan(POS*Mathf.Deg2Rad),2))));
				double f2 = MDOT[i]-(2/Math.Cos(Temp*Mathf.Deg2Rad))*((1-(2*Math.Pow(Math.Tan(Temp*Mathf.Deg2Rad),2)))/(2-(Math.Pow(Math.Tan(Temp*Mathf.Deg2Rad),2))));
				double FD = (f2-f1)/(Temp-POS);
				FDD = Temp + ((0-f2)/FD);
				ERR = Math.Abs(FDD - Temp);
				POS = Temp;
				Temp = FDD;
			}

			double theta = FDD;
			double rtheta = theta * Mathf.Deg2Rad;
			// The pitch is computed from the converged angle, first converted to radians, and the
			// result is converted back to degrees.
			double pitch = Math.Atan((2 * MDOT[i] * Math.Pow(Math.Cos(rtheta), 2) * Math.Sin(rtheta))/(1-(MDOT[i] * Math.Pow(Math.Cos(rtheta), 3))));
			double pitchd = pitch*Mathf.Rad2Deg;
		}
	}
}
