using System;
using System.Collections.Generic;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// Natural cubic splines (zero second derivative at both ends).
	/// </summary>
	public static class CubicSpline
	{
		/// <summary>
		/// Fits a smooth curve through the points (x[i], y[i]) in order and samples it at
		/// nOutputPoints points. The parameter is the cumulative chord length, and x and y each get
		/// their own natural spline over it; the samples are evenly spaced in the parameter, the
		/// first and last being the end points. A point equal to the one before it is skipped.
		/// </summary>
		public static void FitParametric(float[] x, float[] y, int nOutputPoints, out float[] xs, out float[] ys)
		{
			var t = new List<double> { 0 };
			var px = new List<double> { x[0] };
			var py = new List<double> { y[0] };
			for (int i = 1; i < x.Length; i++)
			{
				var d = Math.Sqrt((x[i] - px[px.Count - 1]) * (x[i] - px[px.Count - 1]) + (y[i] - py[py.Count - 1]) * (y[i] - py[py.Count - 1]));
				if (d > 0)
				{
					t.Add(t[t.Count - 1] + d);
					px.Add(x[i]);
					py.Add(y[i]);
				}
			}

			xs = new float[nOutputPoints];
			ys = new float[nOutputPoints];
			var mx = SecondDerivatives(t, px);
			var my = SecondDerivatives(t, py);
			var length = t[t.Count - 1];
			for (int i = 0; i < nOutputPoints; i++)
			{
				var s = nOutputPoints > 1 ? length * i / (nOutputPoints - 1) : 0;
				xs[i] = (float)Evaluate(t, px, mx, s);
				ys[i] = (float)Evaluate(t, py, my, s);
			}
		}

		/// <summary>
		/// Solves the tridiagonal system of a natural spline for the second derivative at each
		/// knot (Thomas algorithm).
		/// </summary>
		static double[] SecondDerivatives(List<double> t, List<double> v)
		{
			int n = t.Count;
			var m = new double[n];
			if (n < 3)
			{
				return m;
			}
			var c = new double[n];
			var r = new double[n];
			for (int i = 1; i < n - 1; i++)
			{
				double h0 = t[i] - t[i - 1], h1 = t[i + 1] - t[i];
				double rhs = 6 * ((v[i + 1] - v[i]) / h1 - (v[i] - v[i - 1]) / h0);
				double diag = 2 * (h0 + h1) - h0 * c[i - 1];
				c[i] = h1 / diag;
				r[i] = (rhs - h0 * r[i - 1]) / diag;
			}
			for (int i = n - 2; i > 0; i--)
			{
				m[i] = r[i] - c[i] * m[i + 1];
			}
			return m;
		}

		static double Evaluate(List<double> t, List<double> v, double[] m, double s)
		{
			if (t.Count == 1)
			{
				return v[0];
			}
			int k = 0;
			while (k < t.Count - 2 && s > t[k + 1])
			{
				k++;
			}
			double h = t[k + 1] - t[k], a = t[k + 1] - s, b = s - t[k];
			return (m[k] * a * a * a + m[k + 1] * b * b * b) / (6 * h)
				+ (v[k] / h - m[k] * h / 6) * a
				+ (v[k + 1] / h - m[k + 1] * h / 6) * b;
		}
	}
}
