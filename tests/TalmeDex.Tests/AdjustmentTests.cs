/*
 * Calls Commands.hwList on a small survey network and checks its answers against math done here.
 * Add turns nested object arrays into the typed values the host would send. Run passes the six
 * argument lists and collects what the MessageBox stub writes to standard error. Adjust reads each
 * adjusted point's Y and X back out. WeightedSquares and Area recompute the least-squares sum and
 * the parcel areas from those coordinates, so the tests can check that the result is a minimum,
 * that a parcel pulls its area toward the legal one, and that failed runs are reported.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using TalmeDex;
using Xunit;

namespace TalmeDex.Tests
{
    // Every test calls the Lisp function as the host does; the dialog needs a display (Xvfb).
    public class AdjustmentTests
    {
        // Fixed points F1..F4 and adjusted points P1..P4 (a 40 m square), coordinates Y X.
        static readonly object[] Fixed =
        {
            new object[] { "F1", "F1", 1000.0, 2000.0 }, new object[] { "F2", "F2", 1100.0, 2000.0 },
            new object[] { "F3", "F3", 1100.0, 2100.0 }, new object[] { "F4", "F4", 1000.0, 2100.0 }
        };
        /// <summary>
        /// The starting coordinates lie within about 0.3 of the corners (1030, 2030), (1070, 2030),
        /// (1070, 2070) and (1030, 2070). At assumes the result keeps this order, with P1 at index
        /// 0.
        /// </summary>
        static readonly object[] Approximate =
        {
            new object[] { "P1", "P1", 1029.73, 2029.86 }, new object[] { "P2", "P2", 1070.09, 2029.99 },
            new object[] { "P3", "P3", 1070.16, 2069.81 }, new object[] { "P4", "P4", 1030.09, 2070.12 }
        };
        // Measured with a few millimetres of noise; each offset's To point is adjusted.
        static readonly object[] Distances =
        {
            new object[] { "F1", "P1", 42.425 }, new object[] { "F2", "P2", 42.429 }, new object[] { "F3", "P3", 42.425 },
            new object[] { "F4", "P4", 42.425 }, new object[] { "P1", "P2", 39.994 }, new object[] { "P2", "P3", 39.999 },
            new object[] { "P3", "P4", 40.007 }, new object[] { "P4", "P1", 40.003 }, new object[] { "F1", "P4", 76.164 },
            new object[] { "F2", "P3", 76.159 }
        };
        /// <summary>
        /// Each entry holds the line start A, the line end B, the measured point M, the distance
        /// along A→B and the signed distance across it, in the order WeightedSquares reads them.
        /// </summary>
        static readonly object[] Offsets =
        {
            new object[] { "F1", "P2", "P1", 39.394, -15.756 }, new object[] { "F2", "P3", "P2", 39.382, -15.752 },
            new object[] { "F4", "P1", "P4", 39.395, -15.754 }, new object[] { "F3", "P4", "P3", 39.382, -15.767 }
        };
        /// <summary>
        /// A weight is 1/(Constant² + (Relative·L)²). For L = 40 that is 1/(0.0001 + 0.000016),
        /// about 8621.
        /// </summary>
        const double Constant = 0.01, Relative = 0.0001;

        /// <summary>
        /// Add tags a value by its runtime type, so the iteration count and the 2 must be short to
        /// reach the function as Int16 and not Real.
        /// </summary>
        static object[] Controls(short iterations)
        {
            return new object[] { new object[] { Constant, Constant, Constant, Relative, Relative, Relative, 1e-9, iterations,
                1.0, 1.0, 0.8, 0.002, 0.3, 0.005, (short)2, 1.0 } };
        }

        static readonly string[] Square = { "P1", "P2", "P3", "P4" };
        /// <summary>
        /// F1 replaces P1, so one corner of this parcel cannot move.
        /// </summary>
        static readonly string[] FixedCorner = { "F1", "P2", "P3", "P4" };

        /// <summary>One parcel on the given points; a radius other than 0 makes its first edge an arc.</summary>
        static object[] Parcel(string[] corners, double legalArea, double drawnArea, double radius)
        {
            // Only the first vertex carries the radius, which makes the edge from the first vertex
            // to the second the arc, the same edge Area measures the segment on.
            object[] vertices = corners.Select((id, i) => (object)new object[] { id, id, i == 0 ? radius : 0.0 }).ToArray();
            // The extra outer array is there because the parcels argument is a list of parcels.
            return new object[] { new object[] { "G1", "G1", legalArea, drawnArea, (short)4, vertices } };
        }

        static void Add(ResultBuffer buffer, object value)
        {
            // A nested array becomes ListBegin, its items and ListEnd, recursively, so the nesting
            // here matches the list structure the host sends.
            if (value is object[] list)
            {
                buffer.Add(new TypedValue((int)LispDataType.ListBegin, -1));
                foreach (object item in list)
                    Add(buffer, item);
                buffer.Add(new TypedValue((int)LispDataType.ListEnd, -1));
            }
            else
                buffer.Add(new TypedValue((int)(value is string ? LispDataType.Text : value is short ? LispDataType.Int16 : LispDataType.Real), value));
        }

        /// <summary>Calls the Lisp function; returns the list that comes back and the messages shown.</summary>
        static TypedValue[] Run(object[] offsets, object[] distances, object[] parcels, short iterations, out string messages)
        {
            ResultBuffer args = new ResultBuffer();
            // The order of the six lists is the order in which hwList receives its arguments.
            foreach (object list in new object[] { offsets, distances, Approximate, Fixed, Controls(iterations), parcels })
                Add(args, list);
            // The error stream is restored in finally, so a throwing call does not leave later
            // tests writing into this StringWriter.
            TextWriter standardError = Console.Error;
            StringWriter shown = new StringWriter();
            Console.SetError(shown);
            try
            {
                return new Commands().hwList(args).AsArray();
            }
            finally
            {
                Console.SetError(standardError);
                messages = shown.ToString();
            }
        }

        /// <summary>Runs the adjustment; returns each point's (Y, X) in list order.</summary>
        static double[][] Adjust(object[] parcels, short iterations = 20)
        {
            TypedValue[] result = Run(Offsets, Distances, parcels, iterations, out _);
            // The test takes ten typed values per point for four points, with Y and X at offsets 2
            // and 3 of each block.
            Assert.Equal(4 * 10, result.Length);
            return Enumerable.Range(0, 4).Select(i => new[] { (double)result[i * 10 + 2].Value, (double)result[i * 10 + 3].Value }).ToArray();
        }

        /// <summary>The (Y, X) of an adjusted point P1..P4 or a fixed point F1..F4.</summary>
        static double[] At(double[][] points, string id)
        {
            // The id's digit picks the index, so "P3" gives points[2] and "F3" gives Fixed[2]
            // without its two name entries. Only one-digit ids work.
            return id[0] == 'P' ? points[id[1] - '1'] : ((object[])Fixed[id[1] - '1']).Skip(2).Cast<double>().ToArray();
        }

        /// <summary>The weighted sum of squared residuals of the distances, the offsets and a parcel's area,
        /// the area weighed as the smallest weight of the others (calc_option 2, one parcel).</summary>
        static double WeightedSquares(double[][] points, string[] parcel = null, double legalArea = 0)
        {
            Func<string, double[]> at = id => At(points, id);
            double sum = 0, smallestWeight = double.MaxValue;
            Action<double, double> add = (residual, observed) =>
            {
                // smallestWeight ends as the lowest weight over all distance and offset
                // observations, and the area term below uses it.
                double weight = 1 / (Constant * Constant + Math.Pow(Relative * observed, 2));
                smallestWeight = Math.Min(smallestWeight, weight);
                sum += residual * residual * weight;
            };
            foreach (object[] d in Distances)
            {
                double[] a = at((string)d[0]), b = at((string)d[1]);
                add((double)d[2] - Math.Sqrt(Math.Pow(b[0] - a[0], 2) + Math.Pow(b[1] - a[1], 2)), (double)d[2]);
            }
            foreach (object[] o in Offsets)
            {
                double[] a = at((string)o[0]), b = at((string)o[1]), m = at((string)o[2]);
                double length = Math.Sqrt(Math.Pow(b[0] - a[0], 2) + Math.Pow(b[1] - a[1], 2));
                // Projection and cross product over the length. For F1→P2 with M = P1, B−A = (70,
                // 30) and M−A = (30, 30), so along = 3000/76.16 ≈ 39.39 and across = (900 −
                // 2100)/76.16 ≈ −15.76, as in Offsets.
                double along = ((m[1] - a[1]) * (b[1] - a[1]) + (m[0] - a[0]) * (b[0] - a[0])) / length;
                double across = ((b[1] - a[1]) * (m[0] - a[0]) - (b[0] - a[0]) * (m[1] - a[1])) / length;
                add((double)o[3] - along, (double)o[3]);
                add((double)o[4] - across, (double)o[4]);
            }
            if (parcel != null)
                sum += Math.Pow(legalArea - Area(parcel.Select(at).ToArray(), 0), 2) * smallestWeight;
            return sum;
        }

        /// <summary>
        /// The shoelace area of the (Y, X) polygon, plus a circular segment on the first edge. With
        /// chord 40 and radius 30, θ = acos(1 − 1600/1800) ≈ 1.46 rad, so the segment is 450·1.46 −
        /// 20·√500 ≈ 657 − 447 ≈ 210. The segment is always added.
        /// </summary>
        static double Area(double[][] points, double radius)
        {
            double twice = 0;
            for (int i = 0; i < points.Length; i++)
            {
                double[] p = points[i], q = points[(i + 1) % points.Length];
                twice += p[1] * q[0] - p[0] * q[1];
            }
            double chord = Math.Sqrt(Math.Pow(points[1][0] - points[0][0], 2) + Math.Pow(points[1][1] - points[0][1], 2));
            double segment = radius == 0 ? 0 : radius * radius / 2 * Math.Acos(1 - chord * chord / (2 * radius * radius))
                - chord / 2 * Math.Sqrt(radius * radius - chord * chord / 4);
            // Abs makes the vertex direction irrelevant.
            return Math.Abs(twice) / 2 + segment;
        }

        // The second case: a parcel with a fixed corner, whose edges and neighbours' derivatives count too.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AdjustedCoordinatesSitAtTheWeightedLeastSquaresMinimum(bool withFixedCornerParcel)
        {
            const double legalArea = 2810.0;
            string[] parcel = withFixedCornerParcel ? FixedCorner : null;
            double[][] points = Adjust(withFixedCornerParcel ? Parcel(FixedCorner, legalArea, 2800.5, 0) : new object[0]);
            Func<double> weightedSquares = () => WeightedSquares(points, parcel, legalArea);
            // This adds no tolerance: the sum at the returned coordinates must be no higher than
            // after any 0.1 mm nudge, so the adjustment has to have converged.
            double minimum = weightedSquares();
            foreach (double[] point in points)
                for (int k = 0; k < 2; k++)
                    foreach (double nudge in new[] { -0.0001, 0.0001 })
                    {
                        // Each point array is changed in place, which the weightedSquares closure
                        // reads, and is put back before the next nudge. Fixed points come from
                        // Fixed and are never nudged.
                        point[k] += nudge;
                        Assert.True(weightedSquares() >= minimum, "a nudge of " + nudge + " lowers the sum");
                        point[k] -= nudge;
                    }
        }

        [Theory]
        [InlineData(0.0, 1610.23, 1620.0)]
        [InlineData(30.0, 1826.30, 1840.0)]
        public void ParcelAreaMovesTowardItsLegalArea(double radius, double drawnArea, double legalArea)
        {
            double withoutParcel = Area(Adjust(new object[0]), radius);
            double withParcel = Area(Adjust(Parcel(Square, legalArea, drawnArea, radius)), radius);
            // With radius 0 the adjusted square's area must rise by at least 1 over the run
            // without a parcel and stay at or below 1620.
            Assert.InRange(withParcel, withoutParcel + 1, legalArea);
        }

        [Fact]
        public void TooFewIterationsAreReportedAndTheListStillComesBack()
        {
            // A single iteration cannot converge; the test expects a report and still all 40
            // values.
            Assert.Equal(4 * 10, Run(Offsets, Distances, new object[0], 1, out string messages).Length);
            Assert.Contains("Maximum number of iterations: 1", messages);
        }

        [Fact]
        public void FewerObservationsThanUnknownsAreReportedAndAnEmptyListComesBack()
        {
            // Four distances and no offsets give 4 observations against 8 unknowns (four points,
            // two coordinates each).
            Assert.Empty(Run(new object[0], Distances.Take(4).ToArray(), new object[0], 20, out string messages));
            Assert.Contains("impossible to run the adjustment process", messages);
        }
    }
}
