namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.ClassicCM6
{
   using Mivotor.Chromeleon.RawData;
   using System;

   /// <summary>
   /// the class SmoothSpline implements a smooth modulated spline to smooth raw data
   /// </summary>
   internal class SmoothSpline
   {
      /// <summary enum="SplineModeEN">
      /// Spline mode defines the calculation mode of the smooth splines.
      /// </summary>
      public enum SplineModeEN
      {
         /// <summary>
         /// compute full spline curve
         /// </summary>
         splineFull,

         /// <summary>
         /// compute spline values directly as needed
         /// </summary>
         splineFast,
      }

      private int m_nPoints = 0;
      private int m_nEqu = 0;
      private double[] m_X = null;
      private double[] m_Y = null;
      private double[] m_weights = null;
      private double[] m_A = null;
      private double[] m_B = null;
      private double[] m_C = null;
      private double[] m_D = null;
      private double m_weight = 5e-07;  // parameters with which the curve is smoothed
      private double m_lowWeight = 5e-10; // same as above
      private double m_highWeight = 0.0005; // same as above
      private bool m_curveWeightsFL = false;
      private SplineModeEN m_mode = SplineModeEN.splineFast; // indicates, if full spline or fast mode is calculated
      private double signalFactor;
      private double timeFactor = 6000.0;

      /// <summary>
      /// default constructor 
      /// </summary>
      public SmoothSpline()
      {
      }

      private void InitSplineData()
      {
         // reset all data to its intital values
         m_nPoints = m_nEqu = 0;
         m_X = m_Y = null;
         m_weight = 5e-07;  // parameters with which the curve is smoothed
         m_lowWeight = 5e-10; // same as above
         m_highWeight = 0.0005; // same as above
         m_weights = m_A = m_B = m_C = m_D = null;
      }

      /// <summary>
      /// Sets spline mode.
      /// </summary>
      /// <param name="splMode"></param>
      public void SetMode(SplineModeEN splMode)
      {
         // Switching to full mode after data is loaded allocates B, C and D here, because
         // SetRawDataPoints only allocates them in full mode.
         m_mode = splMode;
         // allocate memory needed in full spline calculation
         if ( m_mode == SplineModeEN.splineFull && m_nPoints > 0 )
         {
            m_B = new double[m_nPoints - 1];
            m_C = new double[m_nPoints - 1];
            m_D = new double[m_nPoints - 1];
         }
      }

      /// <summary>
      /// Copies raw data points from another data container.
      /// </summary>
      /// <param name="sr"></param>
      /// <param name="startIdx"></param>
      /// <param name="nPoints"></param>
      public void SetRawDataPoints(ISignalReader sr, int startIdx, int nPoints)
      {
         // Arrays are only rebuilt when the point count changes. Rebuilding also resets all
         // weights, including per-point weights and the smoothing weight.
         if (m_nPoints != nPoints)
         {
            InitSplineData();

            m_nPoints = nPoints;
            // Interior points form the equations, so at least three points are needed for a
            // solvable system.
            m_nEqu = nPoints - 2;

            m_X = new double[nPoints];
            m_Y = new double[nPoints];
            m_A = new double[m_nPoints - 1];

            if (m_mode == SplineModeEN.splineFull)
            {
               m_B = new double[m_nPoints - 1];
               m_C = new double[m_nPoints - 1];
               m_D = new double[m_nPoints - 1];
            }
         }

         // The signal is scaled so that the detector's full range maps to 8388607 (2^23 - 1). The
         // weight defaults are tuned to that scale and to timeFactor 6000.
         signalFactor = 8388607.0 / sr.LegacyDetectorRangeMax;

         for ( var i = 0; i < nPoints; ++i )
         {
            DataPoint rawDataPoint = sr[i + startIdx];

            this.m_X[i] = rawDataPoint.X * this.timeFactor;
            this.m_Y[i] = rawDataPoint.Y * this.signalFactor;
         }
      }

      /// <summary>
      /// Copies raw data points from another data container.
      /// </summary>
      /// <param name="sr"></param>
      /// <param name="startIdx"></param>
      /// <param name="nPoints"></param>
      /// <param name="signalFactor"></param>
      /// <param name="timeFactor"></param>
      public void SetRawDataPoints( IDataPointList sr, int startIdx, int nPoints, double signalFactor, double timeFactor )
      {
         if (m_nPoints != nPoints)
         {
            InitSplineData();

            m_nPoints = nPoints;
            m_nEqu = nPoints - 2;

            m_X = new double[nPoints];
            m_Y = new double[nPoints];
            m_A = new double[m_nPoints - 1];

            if (m_mode == SplineModeEN.splineFull)
            {
               m_B = new double[m_nPoints - 1];
               m_C = new double[m_nPoints - 1];
               m_D = new double[m_nPoints - 1];
            }
         }

         // copy data
         this.signalFactor = signalFactor;
         this.timeFactor = timeFactor;

         for ( var i = 0; i < nPoints; ++i )
         {
            var rawDataPoint = sr[i + startIdx];
            this.m_X[i] = rawDataPoint.X * timeFactor;
            this.m_Y[i] = rawDataPoint.Y * signalFactor;
         }
      }

      /// <summary>
      /// Spline::setWeight
      /// set weighting for spline
      /// </summary>
      /// <param name="weight">
      /// factor used in the computation of the spline. zero weight means minimal distance between fit points (sloppy fit line)
      /// </param>
      public void SetWeight(double weight)
      {
         m_weight = weight;
      }

      /// <summary>
      /// Spline::SetWeight
      /// set weighting for spline
      /// </summary>
      /// <param name="weights">
      /// array ofn weight factore. These factors can be used to (de)weight individual points.
      /// </param>
      public void SetWeight(int nWeights, double[] weights)
      {
         // Per-point weights are silently ignored unless their count matches the loaded points, so
         // data must be set first.
         if (m_nPoints != nWeights)
         {
            return;
         }

         m_weights = new double[m_nPoints];

         for ( var i = 0; i < m_nPoints; i++ )
            m_weights[i] = weights[i];
      }

      /// <summary>
      /// Spline::setWeight
      /// set weighting for spline
      /// </summary>
      /// <param name="lowWeight">Low bound used in the computation of the spline.</param>
      /// <param name="highWeight">High bound used in the computation of the spline.
      /// </param>
      public void SetWeight(double lowWeight, double highWeight)
      {
         m_lowWeight = lowWeight;
         m_highWeight = highWeight;
         m_curveWeightsFL = true;
      }

      /// <summary>
      /// Spline::computeCoefficients
      /// computes pentadiagonal matrix containing curvature
      /// </summary>
      /// <param name="h">
      /// array to store h
      /// </param>
      /// <param name="diag">
      /// diagonal of pentadiagonal matrix
      /// </param>
      /// <param name="sdiag">
      /// one diagonal to the right of diagonal of pentadiagonal matrix
      /// </param>
      /// <param name="ssdiag">
      /// two diagonal to the right of diagonal of pentadiagonal matrix
      /// </param>
      private void computeCoefficients( double[] h, double[] diag, double[] sdiag, double[] ssdiag )
      {
         if (m_X == null)
         {
            return;
         }

         if (m_nPoints <= 0 || m_nEqu <= 0)
         {
            return;
         }

         // The matrix is (R + Q'WQ) with R from the interval lengths h and Q from the reciprocals
         // r. A smaller weight makes the data-distance terms dominate, so the fit moves further
         // from the points and becomes smoother.
         var r = new double[m_nEqu + 2];
         var @ref = 0.0;

         for ( var i = 0; i < m_nEqu + 1; i++ )
         {
            h[i] = m_X[i + 1] - m_X[i];
            r[i] = 1.0 / h[i];
         }

         // The sentinel interval past the last point makes r[m_nEqu + 1] zero, so ssdiag for the
         // last equation reads a zero term instead of running past the data.
         h[m_nEqu + 1] = double.MaxValue;
         r[m_nEqu + 1] = 0.0;

         // calculate curvature at each point
         for ( var i = 0; i < m_nEqu; i++ )
         {
            @ref = r[i] + r[i + 1];

            if (m_weights == null)
            {
               diag[i] =
                   ( h[i] + h[i + 1] ) / 3.0
                   + ( r[i] * r[i] + @ref * @ref + r[i + 1] * r[i + 1] ) / m_weight;
               sdiag[i] =
                   h[i + 1] / 6.0
                   - r[i + 1] * ( @ref + r[i + 1] + r[i + 2] ) / m_weight;
               ssdiag[i] = r[i + 1] * r[i + 2] / m_weight;
            }
            else
            {
               // Per-point weights replace the single m_weight, so m_weights must hold m_nPoints
               // entries. A zero entry divides to infinity.
               diag[i] =
                   ( h[i] + h[i + 1] ) / 3.0
                   + ( r[i] * r[i] / m_weights[i]
                   + @ref * @ref / m_weights[i + 1]
                   + r[i + 1] * r[i + 1] / m_weights[i + 2] );
               sdiag[i] =
                   h[i + 1] / 6.0
                   - r[i + 1] * ( @ref / m_weights[i + 1]
                   + ( r[i + 1] + r[i + 2] ) / m_weights[i + 2] );
               ssdiag[i] = r[i + 1] * r[i + 2] / m_weights[i + 2];
            }
         }
      }

      /// <summary>
      /// Spline::pentaDiagSolve
      /// solve pentadiagonal matrix
      /// </summary>
      /// <param name="y">
      /// input data for solver
      /// </param>
      /// <param name="diag">
      /// diagonal of pentadiagonal matrix
      /// </param>
      /// <param name="sdiag">
      /// one diagonal to the right of diagonal of pentadiagonal matrix
      /// </param>
      /// <param name="ssdiag">
      /// two diagonal to the right of diagonal of pentadiagonal matrix
      /// </param>
      private void pentaDiagSolve( double[] y, double[] diag, double[] sdiag, double[] ssdiag )
      {
         var i = 0;

         var v1 = new double[m_nEqu];
         var v2 = new double[m_nEqu];
         double c;
         double e;
         double g2;
         double g;
         double h;
         double i2;
         double l;
         double m;
         double p;
         double q;
         double uu = 0.0;

         p = 0.0;
         m = 0.0;
         l = uu;
         i2 = c = uu;
         h = g2 = c;
         g = e = c;
         q = c;
         c = 0.0;
         e = 0.0;

         // The forward sweep eliminates the two sub-diagonals, using symmetry (the sub-diagonals
         // equal sdiag and ssdiag). v1 and v2 keep the normalised upper bands for the back
         // substitution.
         for ( i = 0; i < m_nEqu; i++ )
         {
            q = diag[i] - g2 * e - p * l;
            i2 = e;
            e = ( sdiag[i] - g2 * c ) / q;
            v1[i] = e;
            l = c;
            c = ssdiag[i] / q;
            v2[i] = c;
            y[i] = ( y[i] - m * p - g * g2 ) / q;
            m = g;
            g = y[i];
            g2 = sdiag[i] - h * i2;
            p = h;
            h = ssdiag[i];
         }

         c = 0.0;
         // The back substitution writes its result one slot to the right, so y[k + 1] holds the
         // solution for equation k. This leaves y[0] free for the zero end condition that
         // ComputeSpline sets afterwards.
         y[m_nEqu] = e = y[m_nEqu - 1];
         for ( i = m_nEqu - 2; i >= 0; i-- )
         {
            y[i + 1] = y[i] - v1[i] * e - v2[i] * c;
            c = e;
            e = y[i + 1];
         }
      }

      /// <summary>
      /// Spline::computeSpline
      /// calculate coefficients of actual spline
      /// </summary>
      public void ComputeSpline()
      {
         var h = new double[m_nEqu + 2];
         var diag = new double[m_nEqu];
         var sdiag = new double[m_nEqu];
         var ssdiag = new double[m_nEqu];
         double yp, fkp, yval;
         double fkp1;

         var p = new double[m_nEqu + 3];
         var first_loop = true;

         // loop to calculate curve-depending weight
         while (true)
         {
            // Calculate curvature at each time point
            computeCoefficients( h, diag, sdiag, ssdiag );

            // Calculate slopes
            fkp1 = ( m_Y[1] - m_Y[0] ) / h[0];
            for ( var i = 1; i <= m_nEqu; i++ )
            {
               fkp = ( m_Y[i + 1] - m_Y[i] ) / h[i];
               p[i - 1] = fkp - fkp1;
               fkp1 = fkp;
            }

            // Solve for coefficients
            pentaDiagSolve( p, diag, sdiag, ssdiag );

            // The pentadiagonal solve fills p[1..m_nEqu], so the ends are set to zero to give a
            // natural spline (zero second derivative at both ends). The extra slot past m_nEqu+1
            // lets the loop below read p[i + 2] for the last interval.
            p[0] = p[m_nEqu + 2] = p[m_nEqu + 1] = 0.0;

            // The second pass only runs when SetWeight(low, high) was called. It scales each
            // point's weight linearly with the first-pass |curvature|, from m_lowWeight at zero
            // curvature to m_highWeight at the maximum. For example, with low 5e-10, high 5e-4 and
            // a point at half the maximum curvature, the weight is about 2.5e-4.
            if (first_loop && m_curveWeightsFL)
            {
               first_loop = false;
               // prepare weighting with respect to curvature
               if (m_weights == null)
                  m_weights = new double[m_nPoints];

               var maxcurv = 0.0;
               for ( var i = 0; i < m_nPoints; i++ )
               {
                  var curv = Math.Abs( p[i] );
                  if (curv > maxcurv)
                     maxcurv = curv;
               }

               // On a perfectly straight line all curvatures are zero and fact would divide by
               // zero. The weights are dropped instead, and the first solution is kept.
               if (maxcurv <= 0.0)
               {
                  m_weights = null;
                  break;
               }

               var fact = ( m_highWeight - m_lowWeight ) / maxcurv;
               for ( var i = 0; i < m_nPoints; i++ )
                  m_weights[i] = m_lowWeight + fact * Math.Abs( p[i] );
               continue; // repeat loop
            }
            else
            {
               break;  // loop is completed
            }
         }

         // Calculate first coefficients (independant of splineMode)
         yp = ( p[1] - p[0] ) / h[0];

         // A is the fitted value: the raw y minus the third-derivative jump divided by the weight.
         // With no weights set, m_weight applies to every point.
         fkp1 = ( m_weights == null ) ? m_Y[0] - yp / m_weight : m_Y[0] - yp / m_weights[0];

         for ( var i = 0; i < m_nPoints - 1; i++ )
         {
            if (m_mode == SplineModeEN.splineFull)
            {
               m_D[i] = yp / 6.0;
               m_C[i] = p[i] / 2.0;
            }

            // m_A is filled in both modes. Only B, C and D depend on splineFull, so GetSlope and
            // GetCurve return 0 in fast mode.
            m_A[i] = yval = fkp1;

            fkp = yp;

            yp = ( p[i + 2] - p[i + 1] ) / h[i + 1];

            fkp1 = ( m_weights == null ) ? m_Y[i + 1] - ( yp - fkp ) / m_weight : m_Y[i + 1] - ( yp - fkp ) / m_weights[i + 1];

            if (m_mode == SplineModeEN.splineFull)
               m_B[i] = ( fkp1 - yval ) / h[i] - h[i] * ( p[i + 1] + 2.0 * p[i] ) / 6.0;
         }
      }

      /// <summary>
      /// Gets a specific value out of spline control points.
      /// </summary>
      /// <param name="idx"></param>
      /// <returns>y-value </returns>
      public double GetValue( int idx )
      {
         // Compute spline value at index, and
         //    normalize to volts (as assumed by caller).
         var result = idx < m_nPoints - 1 ? m_A[idx] : m_A[m_nPoints - 2];
         return result / signalFactor;
      }

      /// <summary>
      /// Gets the gradient of a specific control point
      /// </summary>
      /// <param name="idx"></param>
      /// <returns>gradient in 1/timeFactor</returns>
      public double GetSlope( int idx )
      {
         if (m_mode == SplineModeEN.splineFast)
            return 0.0;

         var result = idx < m_nPoints - 1 ? m_B[idx] : m_B[m_nPoints - 2];
         return result * timeFactor / signalFactor;
      }

      /// <summary>
      /// Gets curvature at a specific position.
      /// </summary>
      /// <param name="idx"></param>
      /// <returns> curvature in 1/timeFactor</returns>
      public double GetCurve( int idx )
      {
         if (m_mode == SplineModeEN.splineFast)
            return 0.0;

         // C stores half the second derivative, so it is doubled here. Dividing by the scale
         // factors turns the result back into original units.
         var result = idx < m_nPoints - 1 ? 2.0 * m_C[idx] : 2.0 * m_C[m_nPoints - 2];
         return result * timeFactor * timeFactor / signalFactor;
      }

      private void GetSmoothPoints( double xStart, double xInc, int nValues, double[] y )
      {
         if (m_mode == SplineModeEN.splineFast)
            return;

         var sidx = 0;
         int i;
         for ( i = 0; i < nValues; ++i )
         {
            var xval = xStart + i * xInc;
            // sidx starts at 1 so that sidx - 1 is a valid interval. X values outside the data
            // extrapolate the first or last cubic.
            while ( ( sidx < m_nPoints - 1 && xval > m_X[sidx] ) || sidx == 0 )
               sidx++;

            double t = xval - m_X[sidx - 1];
            y[i] = m_A[sidx - 1] + t * ( m_B[sidx - 1] + t * ( m_C[sidx - 1] + t * m_D[sidx - 1] ) );
            y[i] /= signalFactor;
         }
      }

      public double GetX( int idx )
      {
         if (idx < 0 || idx >= m_nPoints)
            return 0.0;

         return m_X[idx] / timeFactor;
      }

      public double GetY( int idx )
      {
         if (idx < 0 || idx >= m_nPoints)
            return 0.0;

         return m_Y[idx] / signalFactor;
      }

      public int GetNPoints()
      {
         return m_nPoints;
      }

      /// <summary>
      /// Fits a spline to given data points using an iterative approach.
      /// </summary>
      /// <param name="points">full data set of data points </param>
      /// <param name="startIndex">start index (in given points set) of data to fit </param>
      /// <param name="endIndex">end index (in given points set) of data to fit (inclusive last point) </param>
      /// <param name="threshold">fit is continued as long as maximum difference of given points and fitted spline is larger than threshold </param>
      /// <returns>fitted spline</returns>
      public static SmoothSpline FitSpline( IDataPointList points, int startIndex, int endIndex, double threshold )
      {
         if (points == null)
            throw new ArgumentNullException( "points" );

         var spline = new SmoothSpline();
         // Scale factors of 1.0 keep GetY and GetValue in the input's own units, so threshold is
         // in those units.
         spline.SetRawDataPoints( points, startIndex, endIndex - startIndex + 1, 1.0, 1.0 );
         spline.SetMode( SmoothSpline.SplineModeEN.splineFull );

         var tolerance = 1e-10;

         var maxDiff = 0.0;
         do
         {
            // The weight doubles each pass, tightening the fit, until every point lies within
            // threshold or the weight reaches 1e6. The spline is returned in either case.
            tolerance *= 2.0;
            spline.SetWeight( tolerance );
            spline.ComputeSpline();

            maxDiff = 0.0;
            // This checks endIndex - startIndex points and skips the last point of the range.
            for ( var j = 0; j < endIndex - startIndex; ++j )
            {
               var diff = System.Math.Abs( spline.GetY( j ) - spline.GetValue( j ) );
               if (diff > maxDiff)
               {
                  maxDiff = diff;
                  if (maxDiff > threshold) // stop computing rest of data if threshold is already exceeded
                     break;
               }
            }
         } while ( maxDiff > threshold && tolerance < 1000000 );

         return spline;
      }
   }
}
