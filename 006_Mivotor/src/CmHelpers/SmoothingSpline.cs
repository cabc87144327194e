using System;

namespace CmHelpers
{
  /// <summary>
  /// Cubic smoothing spline over points at the wavelengths of a lookup table (in hundredths of a
  /// nanometre), each with a weight (the variance allowed at that point: 0 interpolates). The
  /// spline minimises sum((y - g)^2 / weight) + integral(g''^2) (Reinsch) and is then sampled on an
  /// even grid; outside the table it stays at the end values.
  /// </summary>
  public class SmoothingSpline
  {
    private readonly int m_n;
    private readonly double[] m_x;
    private readonly double[] m_w;

    public SmoothingSpline(int numberOfPoints)
    {
      m_n = numberOfPoints;
      m_x = new double[numberOfPoints];
      m_w = new double[numberOfPoints];
    }

    /// <summary>Wavelengths of the points, increasing; entries past the point count are ignored.</summary>
    public void setLambdaLUT(uint[] lambda)
    {
      for (int i = 0; i < m_n; ++i) m_x[i] = lambda[i];
    }

    public void setWeightsLUT(double[] weights)
    {
      Array.Copy(weights, m_w, m_n);
    }

    /// <summary>Fits y and writes the spline at start + k*step, k = 0..count, to output.</summary>
    public void cubSplineSmooth(double[] y, int start, int step, int count, double[] output)
    {
      int n = m_n;
      double[] g = new double[n];
      double[] gamma = new double[n];   // second derivatives; 0 at both ends (natural spline)
      Array.Copy(y, g, n);
      if (n >= 3)
      {
        int m = n - 2;
        double[] h = new double[n - 1];
        for (int i = 0; i < n - 1; ++i) h[i] = m_x[i + 1] - m_x[i];
        // Column j of Q (j = 0..m-1, for knot j+1) has q[j] = 1/h[j], q[j+1] = -1/h[j]-1/h[j+1], q[j+2] = 1/h[j+1].
        Func<int, int, double> q = (row, j) =>
          row == j ? 1 / h[j] : row == j + 1 ? -1 / h[j] - 1 / h[j + 1] : row == j + 2 ? 1 / h[j + 1] : 0;
        // A = R + Q' W Q is symmetric with bandwidth 2: a0 diagonal, a1 and a2 the off-diagonals.
        double[] a0 = new double[m], a1 = new double[m], a2 = new double[m], b = new double[m];
        for (int j = 0; j < m; ++j)
        {
          a0[j] = (h[j] + h[j + 1]) / 3;
          if (j + 1 < m) a1[j] = h[j + 1] / 6;
          for (int r = j; r <= j + 2; ++r)
          {
            a0[j] += q(r, j) * m_w[r] * q(r, j);
            if (j + 1 < m) a1[j] += q(r, j) * m_w[r] * q(r, j + 1);
            if (j + 2 < m) a2[j] += q(r, j) * m_w[r] * q(r, j + 2);
          }
          b[j] = q(j, j) * y[j] + q(j + 1, j) * y[j + 1] + q(j + 2, j) * y[j + 2];
        }
        // Banded LDL' factorisation and solve.
        double[] d = new double[m], l1 = new double[m], l2 = new double[m];
        for (int j = 0; j < m; ++j)
        {
          d[j] = a0[j] - (j >= 1 ? l1[j - 1] * l1[j - 1] * d[j - 1] : 0) - (j >= 2 ? l2[j - 2] * l2[j - 2] * d[j - 2] : 0);
          if (j + 1 < m) l1[j] = (a1[j] - (j >= 1 ? l1[j - 1] * l2[j - 1] * d[j - 1] : 0)) / d[j];
          if (j + 2 < m) l2[j] = a2[j] / d[j];
        }
        double[] z = new double[m];
        for (int j = 0; j < m; ++j)
          z[j] = b[j] - (j >= 1 ? l1[j - 1] * z[j - 1] : 0) - (j >= 2 ? l2[j - 2] * z[j - 2] : 0);
        for (int j = m - 1; j >= 0; --j)
        {
          double v = z[j] / d[j] - (j + 1 < m ? l1[j] * gamma[j + 2] : 0) - (j + 2 < m ? l2[j] * gamma[j + 3] : 0);
          gamma[j + 1] = v;
        }
        // g = y - W Q gamma
        for (int r = 0; r < n; ++r)
        {
          double qg = 0;
          for (int j = Math.Max(0, r - 2); j <= Math.Min(m - 1, r); ++j) qg += q(r, j) * gamma[j + 1];
          g[r] = y[r] - m_w[r] * qg;
        }
      }
      for (int k = 0; k <= count; ++k)
        output[k] = Evaluate(g, gamma, start + (double)k * step);
    }

    private double Evaluate(double[] g, double[] gamma, double x)
    {
      int n = m_n;
      if (n == 0) return 0;
      if (n == 1 || x <= m_x[0]) return g[0];
      if (x >= m_x[n - 1]) return g[n - 1];
      int i = 0;
      while (x > m_x[i + 1]) ++i;
      double h = m_x[i + 1] - m_x[i], a = x - m_x[i], c = m_x[i + 1] - x;
      return (a * g[i + 1] + c * g[i]) / h
             - a * c / 6 * ((1 + a / h) * gamma[i + 1] + (1 + c / h) * gamma[i]);
    }
  }
}
