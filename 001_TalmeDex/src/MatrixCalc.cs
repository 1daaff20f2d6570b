/*
 * Runs an iterative weighted least-squares adjustment of 2D point coordinates for callers that
 * pass data in as a LISP ResultBuffer. MatrixCalcMain drives everything. ReadLispParameters fills
 * the observation lists and the tuning fields. The Create* methods build the diagonal weight
 * matrix P and the starting coordinate vector X_0. MatrixCalculate then rebuilds the design matrix
 * A and the misclosure vector L around the current X_0 on each pass, solves the normal equations
 * for a correction, and repeats until the correction is small or the iteration limit is reached.
 * All state lives in instance fields that the steps share, so the calls must run in the order
 * MatrixCalcMain uses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics; // For Trace
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices; // Document
using System.Runtime.InteropServices; // Marshal
using Autodesk.AutoCAD.Geometry; // Point3d
using System.Windows; // MessageBox
using MathNet.Numerics.LinearAlgebra; // Matrix, Vector
using System.Threading.Tasks; // Task
using System.Threading; // time out, sleep

namespace TalmeDex
{
    /// <summary>
    /// Holds the parsed observations, the weight and design matrices, and the running coordinate
    /// estimate between the steps of one adjustment. It is not safe to share one instance between
    /// concurrent calls, because each step overwrites these fields.
    /// </summary>
    public class MatrixCalc
    {
        /// <summary>
        /// Returns one sublist per adjusted point, holding its adjusted coordinates and error
        /// figures, or an empty buffer when the adjustment could not run. pBar is updated once per
        /// solved iteration.
        /// </summary>
        public ResultBuffer MatrixCalcMain(ResultBuffer args, ProgressBarAdjustment pBar)
        {
            // All five lists are recreated on every call, so data from an earlier call on the same
            // instance never leaks into the parsed input.
            listLB_RN = new List<structLb_RN>();
            listLB_DIST = new List<structLb_DIST>();
            listX_ARRAGE = new List<structLb_POINT>();
            listINDEX_POINT_NAMES = new List<structLb_POINT>();
            listPARCELS = new List<listLb_PARCEL>(); // inicialisation
            ResultBuffer retbuff = new ResultBuffer();

            Trace.WriteLine("MatrixCalcMain - create", "Lanrerex");
            // Everything after this reads the lists and the tuning fields that the parser fills,
            // so it has to come first.
            ReadLispParameters(args);
            CreateP1();
            CreateP2();
            CreateP3();
            CreateP4();
            // CreateP copies the diagonals of P1–P3 and reads P4 and delta_S_max, so it must
            // follow CreateP1 to CreateP4.
            CreateP();
            CreateX_arrange();
            // X_0 is sized from listX_ARRAGE. Its row order matches X_arrange, which is built just
            // before it.
            CreateX_0();
            // These are starting values only. L4o and L4 are recomputed from coordinates inside
            // every iteration, and only L4b carries through.
            CreateL4o_L4b_L4();
            Trace.WriteLine("MatrixCalcMain - end create", "Lanrerex");

            MatrixCalculate(pBar);
            // Segma is assigned only when the degrees of freedom were positive, so a null here
            // means no covariance exists to report.
            if (Segma != null) // the adjustment has run
                retbuff = CreateOutputList();
            return retbuff;
        }

        #region Protected methods

        /// <summary>
        /// Counts the RTLE-terminated groups from position i to the end of the array. The inner
        /// loop stops at each RTLE, and the outer loop steps past it and adds one to k. When a
        /// string appears, the rest of that group up to its RTLE is skipped, so elements after a
        /// string do not end the group early.
        /// </summary>
        private int GetNumberRows(int i, TypedValue[] tvArr)
        {
            int k = 0;
            for (; i < tvArr.Length; i++, k++)
            {
                for (; i < tvArr.Length; i++)
                {
                    if (tvArr[i].TypeCode == RTLE)
                        break;
                    else if (tvArr[i].TypeCode == RTSTR)
                    {
                        // Jumps to the RTLE that closes the group holding the string, then steps
                        // one past it.
                        i++; // считываем долину линии
                        while (tvArr[i].TypeCode != RTLE)
                            i++;
                        i++;
                    }
                }
            }
            return k;
        }

        /// <summary>
        /// Walks the flat ResultBuffer as a sequence of top-level lists. The first is angle-line
        /// records, then distances, adjusted points, fixed points, the tuning values, and parcels.
        /// countLB counts closed top-level lists and picks which kind of record the following
        /// elements hold. Every value is read by an unboxing cast, so each element must arrive with
        /// exactly the expected type: a LISP integer where a real is expected throws
        /// InvalidCastException.
        /// </summary>
        protected void ReadLispParameters(ResultBuffer args)
        {
            TypedValue[] tvArr = args.AsArray();
            structLb_RN lb_RN;
            structLb_DIST lb_DIST;
            structLb_POINT x_ArrageStruct, index_pointStruct;
            listLb_PARCEL list_PARCEL;
            string point_Name;
            string parcel_Point_ID;

            double radius;
            bool inList = false;
            int countLB = 0;
            // inList is true between a top-level RTLB and its RTLE. Record sublists are consumed
            // by the branches below, so their RTLB and RTLE never reach the first two tests.
            for (int i = 0; i < tvArr.Length; i++)
            {
                // An RTLB seen while already inside a list falls through to the record branches
                // below, where it is the record's own opening marker.
                if (tvArr[i].TypeCode==RTLB && !inList) // первый открывающийся ={
                {
                    inList = true;
                }
                else if (tvArr[i].TypeCode == RTLE && inList) //первый закрывающийся =}
                {
                    inList = false;
                    countLB++;
                }
                else if (inList)
                {
                    // Here tvArr[i] is the record's opening RTLB. Each i++ moves to the next
                    // field: From, To, M, Ratz, Nitzav.
                    if (countLB == 0) // Список линий - расстояний и горизонтальных углов
                    {
                        i++;// считываем From
                        lb_RN.Point_From = tvArr[i].Value.ToString();
                        i++;// считываем To
                        lb_RN.Point_To = tvArr[i].Value.ToString();
                        i++;// считываем M
                        lb_RN.Point_M = tvArr[i].Value.ToString();
                        i++; // считываем Ratz
                        lb_RN.Ratz = (double)tvArr[i].Value;
                        i++; // считываем Nitzav
                        lb_RN.Nitzav = (double)tvArr[i].Value;
                        // This leaves i on the record's closing RTLE. The loop's own i++ then
                        // moves to the next record or to the section's closing RTLE.
                        i++;

                        listLB_RN.Add(lb_RN);
                    }
                    // A three-field record: From, To, Dist. The same step pattern leaves i on the
                    // record's RTLE.
                    if (countLB == 1) // Список линий - расстояний
                    {
                        i++; // считываем From
                        lb_DIST.Point_From = tvArr[i].Value.ToString();
                        i++; // считываем To
                        lb_DIST.Point_To = tvArr[i].Value.ToString();
                        i++; // считываем Dist
                        lb_DIST.Dist = (double)tvArr[i].Value;
                        i++;

                        listLB_DIST.Add(lb_DIST);
                    }
                    // Points read here become the unknowns of the adjustment. Y is read before X,
                    // and the output uses the same Y-then-X order.
                    if (countLB == 2) // Зиюстусы
                    {
                        i++; // считываем Point_ID
                        x_ArrageStruct.Point_ID = tvArr[i].Value.ToString();
                        i++; // считываем Point_Name
                        x_ArrageStruct.Point_Name = tvArr[i].Value.ToString();
                        i++; // считываем Y
                        x_ArrageStruct.Y = (double)tvArr[i].Value;
                        i++; // считываем X
                        x_ArrageStruct.X = (double)tvArr[i].Value;
                        i++;

                        listX_ARRAGE.Add(x_ArrageStruct);
                    }
                    // Points read here keep their coordinates throughout. They are looked up by
                    // Point_ID only when an observation refers to a point that is not in
                    // listX_ARRAGE.
                    if (countLB == 3) // Отдельно указанные Зиюстусы
                    {
                        i++;// считываем Point_ID
                        index_pointStruct.Point_ID = tvArr[i].Value.ToString();
                        i++; // считываем Point_Name
                        index_pointStruct.Point_Name = tvArr[i].Value.ToString();
                        i++; // считываем Y
                        index_pointStruct.Y = (double)tvArr[i].Value;
                        i++; // считываем X                        
                        index_pointStruct.X = (double)tvArr[i].Value;
                        i++;

                        listINDEX_POINT_NAMES.Add(index_pointStruct);
                    }
                    // A single record of fifteen values. Unlike the other sections there is no
                    // trailing i++, so the element right after Area_coff is tested by the loop
                    // itself: an RTLE there clears inList and advances countLB to the parcel
                    // section.
                    if (countLB == 4) // Переменные для работы с весами
                    {
                        i++; // считываем <const_1>
                        const_1 = (double)tvArr[i].Value;
                        i++; // считываем <const_2>
                        const_2 = (double)tvArr[i].Value;
                        i++; // считываем <const_3>
                        const_3 = (double)tvArr[i].Value;
                        i++; // считываем <relativeE_1>
                        relativeE_1 = (double)tvArr[i].Value;
                        i++; // считываем <relativeE_2>
                        relativeE_2 = (double)tvArr[i].Value;
                        i++; // считываем <relativeE_3>
                        relativeE_3 = (double)tvArr[i].Value;
                        i++; // считываем <delta_dX>
                        delta_DX = (double)tvArr[i].Value;
                        i++; // считываем <iterationsNumber>
                        // iterationsNumber and calc_option must arrive as shorts. All the other
                        // values in this record must be reals.
                        iterationsNumber = (short)tvArr[i].Value;
                        i++; // считываем <scalar1>
                        scalar1 = (double)tvArr[i].Value;
                        i++; // считываем <scalar2>
                        scalar2 = (double)tvArr[i].Value;
                        i++; // считываем <a1>
                        a1 = (double)tvArr[i].Value;
                        i++;// считываем <b1>
                        b1 = (double)tvArr[i].Value;
                        i++; // считываем <a2>
                        a2 = (double)tvArr[i].Value;
                        i++; // считываем <b2>
                        b2 = (double)tvArr[i].Value;
                        i++; // считываем <calc_option>
                        calc_option = (short)tvArr[i].Value;
                        i++; // считываем <Area_coff>
                        Area_coff = (double)tvArr[i].Value;
                    }
                    // A parcel record holds ID, name, legal area, computed area and point count,
                    // followed by a nested list of point sublists (Point_ID Point_Name Radius).
                    if (countLB == 5) // Список контуров с точками
                    {
                        list_PARCEL = new listLb_PARCEL();
                        i++; // считываем <Parcel_ID>
                        list_PARCEL.Parcel_ID = tvArr[i].Value.ToString();
                        i++; // считываем <Parcel_Name>
                        list_PARCEL.Parcel_Name = tvArr[i].Value.ToString();
                        i++; // считываем <LegalArea>
                        list_PARCEL.Legal_Area = (double)tvArr[i].Value;
                        i++; // считываем <Area>
                        list_PARCEL.Calculated_Area = (double)tvArr[i].Value;
                        i++; // считываем <countOfPoints>
                        list_PARCEL.Points_Count = (short)tvArr[i].Value;
                        i++;
                        // If no nested list follows, the parcel is still added, with no points.
                        if (tvArr[i].TypeCode == RTLB) // ( - круглая скобка - открывающаяся
                        {
                            i++; // пропускаем
                            // Each pass starts on a point sublist's RTLB. It reads three fields,
                            // then steps over that sublist's RTLE onto the next sublist or onto
                            // the RTLE that closes the point list.
                            while (tvArr[i].TypeCode != RTLE) // ) - закрывающаяся
                            {
                                i++; // считываем <Point_ID>
                                parcel_Point_ID = tvArr[i].Value.ToString();
                                i++; // считываем <Point_Name>
                                point_Name = tvArr[i].Value.ToString();
                                i++; // считываем <Radius>
                                radius = (double)tvArr[i].Value;
                                i++;
                                // Moves from the point sublist's RTLE to the next element, which
                                // the while condition then tests.
                                i++;

                                list_PARCEL.AddListParcel_Points(parcel_Point_ID, point_Name, radius);
                            }
                        }
                        // Points_Count is stored as read. The loop does not compare it with the
                        // number of points actually added.
                        listPARCELS.Add(list_PARCEL);
                        // Moves from the point-list RTLE onto the parcel record's RTLE, so the
                        // outer loop's increment lands on the next parcel.
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Distance weights: each diagonal entry is 1 / (const_1² + (relativeE_1·Dist)²). With
        /// const_1 = 0.01, relativeE_1 = 0.0001 and Dist = 100, the entry is 1 / (0.0001 + 0.0001)
        /// = 5000. If both constants are zero the division yields Infinity, not an exception.
        /// </summary>
        protected void CreateP1()
        {
            P1 = new double[listLB_DIST.Count, listLB_DIST.Count];
            for (int i = 0; i < listLB_DIST.Count; i++)
            {
                for (int j = 0; j < listLB_DIST.Count; j++)
                {
                    if (i == j)
                        P1[i, j] = 1 / (Math.Pow(const_1, 2) + Math.Pow(relativeE_1 * listLB_DIST[i].Dist, 2));
                    else
                        P1[i, j] = 0;
                }
            }
        }

        /// <summary>
        /// Same weight formula as CreateP1, using const_2, relativeE_2 and each record's Ratz
        /// value. One row per listLB_RN record.
        /// </summary>
        protected void CreateP2()
        {
            P2 = new double[listLB_RN.Count, listLB_RN.Count];
            for (int i = 0; i < listLB_RN.Count; i++)
            {
                for (int j = 0; j < listLB_RN.Count; j++)
                {
                    if (i == j)
                        P2[i, j] = 1 / (Math.Pow(const_2, 2) + Math.Pow(relativeE_2 * listLB_RN[i].Ratz, 2));
                    else
                        P2[i, j] = 0;
                }
            }
        }

        /// <summary>
        /// Same weight formula again, using const_3, relativeE_3 and Nitzav. These rows sit after
        /// the Ratz rows in P, A and L, so each listLB_RN record yields two observations.
        /// </summary>
        protected void CreateP3()
        {
            P3 = new double[listLB_RN.Count, listLB_RN.Count];
            for (int i = 0; i < listLB_RN.Count; i++)
            {
                for (int j = 0; j < listLB_RN.Count; j++)
                {
                    if (i == j)
                        P3[i, j] = 1 / (Math.Pow(const_3, 2) + Math.Pow(relativeE_3 * listLB_RN[i].Nitzav, 2));
                    else
                        P3[i, j] = 0;
                }
            }
        }

        /// <summary>
        /// Area weights: the tolerance for legal area S is the smaller of a1·√S + b1·S and a2·√S +
        /// b2·S, and the weight is scalar1 divided by it. With the default coefficients and S =
        /// 10000 the values are 80 + 20 = 100 and 30 + 50 = 80, so the tolerance is 80 and the
        /// weight is scalar1/80. A tolerance of zero divides by zero.
        /// </summary>
        protected void CreateP4()
        {
            double S;
            double deltaS_a;
            double deltaS_b;
            double deltaS;

            P4 = new double[listPARCELS.Count, listPARCELS.Count];
            for (int i = 0; i < listPARCELS.Count; i++)
            {
                for (int j = 0; j < listPARCELS.Count; j++)
                {
                    if (i == j)
                    {
                        S = listPARCELS[i].Legal_Area;
                        deltaS_a = a1 * Math.Sqrt(S) + b1 * S;
                        deltaS_b = a2 * Math.Sqrt(S) + b2 * S;
                        deltaS = Math.Min(deltaS_a, deltaS_b);

                        // delta_S_max ends up as the largest tolerance over all parcels. CreateP
                        // needs it to rescale the area weights.
                        if (i == 0)                            
                            delta_S_max = deltaS;
                        else
                            delta_S_max = Math.Max(deltaS, delta_S_max);
                        P4[i, j] = scalar1 / deltaS;
                    }
                    else // i != j
                    {
                        P4[i, j] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Assembles the block-diagonal weight matrix in a fixed row order: distances, Ratz,
        /// Nitzav, then parcel areas. CreateA and CreateL stack their rows in this same order.
        /// Changing the order in one place without the others pairs each weight with the wrong
        /// observation.
        /// </summary>
        protected void CreateP()
        {
            int numP1 = listLB_DIST.Count;
            int numP2 = listLB_RN.Count;
            int numP3 = listLB_RN.Count;
            int numP4 = listPARCELS.Count;

            double wt;
            double minP = 0;

            // totalP counts the coordinate-based observations. The parcel rows follow them.
            int totalP = numP1 + numP2 + numP3;
            int totalWithPolygons = totalP + numP4;

            P = new double[totalWithPolygons, totalWithPolygons];

            for (int i = 0; i < totalWithPolygons; i++)
            {
                for (int k = 0; k < totalWithPolygons; k++)
                {
                    P[i, k] = 0;
                }
            }
                       
            for (int i = 0; i < numP1; i++)
            {
                for (int j = 0; j < numP1; j++)
                {
                    if (i == j)
                        P[i, j] = P1[i, j];
                }
            }

            for (int i = 0; i < numP2; i++)
            {
                for (int j = 0; j < numP2; j++)
                {
                    if (i == j)
                        P[i + numP1, j + numP1] = P2[i, j];
                }
            }

            for (int i = 0; i < numP3; i++)
            {
                for (int j = 0; j < numP3; j++)
                {
                    if (i == j)
                        P[i + numP1 + numP2, j + numP1 + numP2] = P3[i, j];
                }
            }

            // minP is the smallest weight among the non-area observations. It stays 0 when there
            // are none, which the guard below checks through totalP.
            for (int i = 0; i < totalP; i++)
            {
                for (int j = 0; j < totalP; j++)
                {
                    if (i == j)
                    {
                        if (i == 0)
                            minP = P[i, j];
                        else
                            minP = Math.Min(minP, P[i, j]);
                    }
                }
            }

            for (int i = 0; i < numP4; i++)
            {
                for (int j = 0; j < numP4; j++)
                {
                    if (i == j)
                    {
                        wt = P4[i, j];
                        // With option 2, scalar1/wt recovers the parcel's tolerance, so wt becomes
                        // scalar2·minP·tolerance/delta_S_max. Example: minP = 5000, scalar2 = 1,
                        // tolerance 80, delta_S_max 100 gives 4000. Any other option keeps
                        // scalar1/tolerance.
                        if (calc_option == 2 && delta_S_max != 0 && totalP != 0)
                        {
                            wt = scalar2 * minP * (scalar1 / wt / delta_S_max);
                        }
                        P[i + numP1 + numP2 + numP3, j + numP1 + numP2 + numP3] = wt;
                    }
                }
            }
        }

        /// <summary>
        /// Position j in X_arrange maps the point ID to rows 2j and 2j+1 of X_0 and to the same
        /// columns of A. Every point lookup during the adjustment goes through this array.
        /// </summary>
        protected void CreateX_arrange() // инициализация массива для Зиюстуса
        {
            X_arrange = new string[listX_ARRAGE.Count];
            for (int i = 0; i < listX_ARRAGE.Count; i++)
            {
                X_arrange[i] = listX_ARRAGE[i].Point_ID;
            }
        }

        /// <summary>
        /// Builds a 2n×1 column in which point j contributes X at row 2j and Y at row 2j+1. Because
        /// the array has one column, X_0.Length equals the number of unknowns.
        /// </summary>
        protected void CreateX_0()
        {
            X_0 = new double[listX_ARRAGE.Count * 2, 1];
            for (int i = 0, j = 0; i < listX_ARRAGE.Count; i++)
            {
                X_0[j, 0] = listX_ARRAGE[i].X;
                j++;
                X_0[j, 0] = listX_ARRAGE[i].Y;
                j++;
            }
        }

        /// <summary>
        /// For each distance, builds the linearised row and the misclosure L1 = observed −
        /// computed. The coordinates come from X_0 for adjusted points and from the fixed-point
        /// list otherwise. A fixed end gets no columns, so it contributes only through the computed
        /// distance.
        /// </summary>
        protected void CreateA1_L1()
        {
            A1 = new double[listLB_DIST.Count, X_0.Length];
            L1 = new double[listLB_DIST.Count];
            string from;
            string to;
            double Dist_calc;
            double Dist;
            double Xa = 0, Ya = 0;
            double Xb = 0, Yb = 0;
            int a;
            int b;

            for (int i = 0; i < listLB_DIST.Count; i++)
            {
                from = listLB_DIST[i].Point_From;
                to = listLB_DIST[i].Point_To;
                // The search keeps the first match for each end, and stops early once both ends
                // are found.
                a = b = -1; // a - позиция начальной точки в списке для выравнивания
                for (int j = 0; j < X_arrange.Length; j++) // b - позиция конечной точки в списке для выравнивания
                {
                    if (a < 0 && X_arrange[j] == from) a = j;
                    if (b < 0 && X_arrange[j] == to) b = j;
                    if (a >= 0 && b >= 0) break;
                }

                // Xa and Ya are declared outside the record loop. If an ID is in neither list they
                // keep the values from the previous record, or 0 on the first one.
                if (a >= 0) // если начальная точка есть в списке для выравнивания
                {
                    // то начальные координаты берем из списка
                    Xa = X_0[a * 2, 0];
                    Ya = X_0[(a * 2) + 1, 0];
                }
                else
                {
                    // иначе координаты берут в списке координат
                    for (int j = 0; j < listINDEX_POINT_NAMES.Count; j++)
                        if (listINDEX_POINT_NAMES[j].Point_ID == from)
                        {
                            Xa = listINDEX_POINT_NAMES[j].X;
                            Ya = listINDEX_POINT_NAMES[j].Y;
                            break;
                        }
                }

                if (b >= 0) // если конечная точка есть в списке для выравнивания
                {
                    // то начальные координаты берем из списка
                    Xb = X_0[b * 2, 0];
                    Yb = X_0[(b * 2) + 1, 0];
                }
                else
                {
                    // иначе координаты берут в списке координат
                    for (int j = 0; j < listINDEX_POINT_NAMES.Count; j++)
                        if (listINDEX_POINT_NAMES[j].Point_ID == to)
                        {
                            Xb = listINDEX_POINT_NAMES[j].X;
                            Yb = listINDEX_POINT_NAMES[j].Y;
                            break;
                        }
                }

                // Coincident end points make Dist_calc zero, which turns the partial derivatives
                // below into non-finite values.
                Dist_calc = Math.Sqrt(Math.Pow(Xb - Xa, 2) + Math.Pow(Yb - Ya, 2));
                Dist = listLB_DIST[i].Dist - Dist_calc;
                L1[i] = Dist;

                // The partials of the distance are the unit vector from a to b, negated for the
                // start point. For a = (0,0) and b = (3,4), Dist_calc = 5, so the row holds −0.6,
                // −0.8 at a's columns and 0.6, 0.8 at b's columns.
                for (int k = 0; k < X_0.Length; k++)
                {
                    if (a >= 0 && k == a * 2)
                    {
                        A1[i, a * 2] = -1 * (Xb - Xa) / Dist_calc;
                        A1[i, a * 2 + 1] = -1 * (Yb - Ya) / Dist_calc;
                    }
                    if (b >= 0 && k == b * 2)
                    {
                        A1[i, b * 2] = (Xb - Xa) / Dist_calc;
                        A1[i, b * 2 + 1] = (Yb - Ya) / Dist_calc;
                    }
                }
            }
        }

        /// <summary>
        /// For each record, From→To is the baseline and M the measured point. Ratz is compared with
        /// M's projection onto the baseline, and Nitzav with M's signed perpendicular offset from
        /// it. A2/L2 and A3/L3 hold their partials and misclosures. The point lookup follows the
        /// same rules as CreateA1_L1.
        /// </summary>
        protected void CreateA23_L23()
        {
            A2 = new double[listLB_RN.Count, X_0.Length];
            A3 = new double[listLB_RN.Count, X_0.Length];
            L2 = new double[listLB_RN.Count];
            L3 = new double[listLB_RN.Count];
            double Ratz_calc;
            double Nitzav_calc;
            string from;
            string to;
            string m;
            int a;
            int b;
            int c;
            double Xa = 0, Ya = 0;
            double Xb = 0, Yb = 0;
            double Xc = 0, Yc = 0;

            for (int i = 0; i < listLB_RN.Count; i++)
            {
                from = listLB_RN[i].Point_From;
                to = listLB_RN[i].Point_To;
                m = listLB_RN[i].Point_M;
                a = b = c = -1; // a - позиция начальной точки в списке для выравнивания
                for (int j = 0; j < X_arrange.Length; j++) // b - позиция конечной точки в списке для выравнивания
                {                                          // c - позиция средней точки(с) в списке для выравнивания
                    if (a < 0 && X_arrange[j] == from) a = j;
                    if (b < 0 && X_arrange[j] == to) b = j;
                    if (c < 0 && X_arrange[j] == m) c = j;

                    if (a >= 0 && b >= 0 && c >= 0) break;
                }

                if (a >= 0) // если начальная точка есть в списке для выравнивания
                {
                    // то начальные координаты берем из списка
                    Xa = X_0[a * 2, 0];
                    Ya = X_0[(a * 2) + 1, 0];
                }
                else
                {
                    // иначе координаты берут в списке координат
                    for (int j = 0; j < listINDEX_POINT_NAMES.Count; j++)
                        if (listINDEX_POINT_NAMES[j].Point_ID == from)
                        {
                            Xa = listINDEX_POINT_NAMES[j].X;
                            Ya = listINDEX_POINT_NAMES[j].Y;
                            break;
                        }
                }

                if (b >= 0) // если конечная точка есть в списке для выравнивания
                {
                    // то начальные координаты берем из списка
                    Xb = X_0[b * 2, 0];
                    Yb = X_0[(b * 2) + 1, 0];
                }
                else
                {
                    // иначе координаты берут в списке координат
                    for (int j = 0; j < listINDEX_POINT_NAMES.Count; j++)
                    {
                        if (listINDEX_POINT_NAMES[j].Point_ID == to)
                        {
                            Xb = listINDEX_POINT_NAMES[j].X;
                            Yb = listINDEX_POINT_NAMES[j].Y;
                            break;
                        }
                    }
                }

                if (c >= 0)
                {
                    Xc = X_0[c * 2, 0];
                    Yc = X_0[(c * 2) + 1, 0];
                }
                else
                {
                    for (int j = 0; j < listINDEX_POINT_NAMES.Count; j++)
                        if (listINDEX_POINT_NAMES[j].Point_ID == m)
                        {
                            Xc = listINDEX_POINT_NAMES[j].X;
                            Yc = listINDEX_POINT_NAMES[j].Y;
                            break;
                        }
                }

                // Dot product and cross product divided by the baseline length. For A = (0,0), B =
                // (10,0) and C = (4,3), Ratz_calc = 40/10 = 4 and Nitzav_calc = 30/10 = 3. From
                // and To at the same position give a zero denominator.
                Ratz_calc = ((Xc - Xa) * (Xb - Xa) + (Yc - Ya) * (Yb - Ya)) / Math.Sqrt(Math.Pow(Xb - Xa, 2) + Math.Pow(Yb - Ya, 2));
                Nitzav_calc = ((Xb - Xa) * (Yc - Ya) - (Yb - Ya) * (Xc - Xa)) / Math.Sqrt(Math.Pow(Xb - Xa, 2) + Math.Pow(Yb - Ya, 2));
                L2[i] = listLB_RN[i].Ratz - Ratz_calc;
                L3[i] = listLB_RN[i].Nitzav - Nitzav_calc;

                for (int k = 0; k < X_0.Length; k++)
                {
                    if (a >= 0 && k == a * 2)
                    {
                        // The entries for From and To use the quotient rule: the derivative of the
                        // numerator over |AB|, minus 0.5·numerator·|AB|⁻³ times the derivative of
                        // |AB|² with respect to that coordinate.
                        A2[i, a * 2] = (-Xb + 2 * Xa - Xc) / Math.Sqrt(Math.Pow(Xb - Xa, 2) + Math.Pow(Yb - Ya, 2)) - 0.5 * ((Xc - Xa) * (Xb - Xa) + (Yc - Ya) * (Yb - Ya)) / Math.Pow(Math.Pow(Xb - Xa, 2) + Math.Pow(Yb - Ya, 2), 1.5) * (-2 * Xb + 2 * Xa);
                        A2[i, a * 2 + 1] = (-Yb + 2 * Ya - Yc) / Math.Sqrt(Math.Pow(Xb - Xa, 2) + Math.Pow(Yb - Ya, 2)) - 0.5 * ((Xc - Xa) * (Xb - Xa) + (Yc - Ya) * (Yb - Ya)) / Math.Pow(Math.Pow(Xb - Xa, 2) + Math.Pow(Yb - Ya, 2), 1.5) * (-2 * Yb + 2 * Ya);

                        A3[i, a * 2] = (-Yc + Yb) / Math.Sqrt(Math.Pow(Xb - Xa, 2) + Math.Pow(Yb - Ya, 2)) - 0.5 * ((Xb - Xa) * (Yc - Ya) - (Yb - Ya) * (Xc - Xa)) / Math.Pow(Math.Pow(Xb - Xa, 2) + Math.Pow(Yb - Ya, 2), 1.5) * (-2 * Xb + 2 * Xa);
                        A3[i, a * 2 + 1] = (-Xb + Xc) / Math.Sqrt(Math.Pow(Xb - Xa, 2) + Math.Pow(Yb - Ya, 2)) - 0.5 * ((Xb - Xa) * (Yc - Ya) - (Yb - Ya) * (Xc - Xa)) / Math.Pow(Math.Pow(Xb - Xa, 2) + Math.Pow(Yb - Ya, 2), 1.5) * (-2 * Yb + 2 * Ya);
                    }
                    if (b >= 0 && k == b * 2)
                    {
                        A2[i, b * 2] = (Xc - Xa) / Math.Sqrt(Math.Pow(Xb - Xa, 2) + Math.Pow(Yb - Ya, 2)) - 0.5 * ((Xc - Xa) * (Xb - Xa) + (Yc - Ya) * (Yb - Ya)) / Math.Pow(Math.Pow(Xb - Xa, 2) + Math.Pow(Yb - Ya, 2), 1.5) * (2 * Xb - 2 * Xa);
                        A2[i, b * 2 + 1] = (Yc - Ya) / Math.Sqrt(Math.Pow(Xb - Xa, 2) + Math.Pow(Yb - Ya, 2)) - 0.5 * ((Xc - Xa) * (Xb - Xa) + (Yc - Ya) * (Yb - Ya)) / Math.Pow(Math.Pow(Xb - Xa, 2) + Math.Pow(Yb - Ya, 2), 1.5) * (2 * Yb - 2 * Ya);

                        A3[i, b * 2] = (Yc - Ya) / Math.Sqrt(Math.Pow(Xb - Xa, 2) + Math.Pow(Yb - Ya, 2)) - 0.5 * ((Xb - Xa) * (Yc - Ya) - (Yb - Ya) * (Xc - Xa)) / Math.Pow(Math.Pow(Xb - Xa, 2) + Math.Pow(Yb - Ya, 2), 1.5) * (2 * Xb - 2 * Xa);
                        A3[i, b * 2 + 1] = (-Xc + Xa) / Math.Sqrt(Math.Pow(Xb - Xa, 2) + Math.Pow(Yb - Ya, 2)) - 0.5 * ((Xb - Xa) * (Yc - Ya) - (Yb - Ya) * (Xc - Xa)) / Math.Pow(Math.Pow(Xb - Xa, 2) + Math.Pow(Yb - Ya, 2), 1.5) * (2 * Yb - 2 * Ya);
                    }
                    if (c >= 0 && k == c * 2)
                    {
                        // M does not appear in |AB|, so its partials are just the baseline's unit
                        // vector (for Ratz) and that vector turned left (for Nitzav). With A =
                        // (0,0) and B = (10,0) they are (1,0) and (0,1).
                        A2[i, c * 2] = (Xb - Xa) / Math.Sqrt(Math.Pow(Xb - Xa, 2) + Math.Pow(Yb - Ya, 2));
                        A2[i, c * 2 + 1] = (Yb - Ya) / Math.Sqrt(Math.Pow(Xb - Xa, 2) + Math.Pow(Yb - Ya, 2));

                        A3[i, c * 2] = (-Yb + Ya) / Math.Sqrt(Math.Pow(Xb - Xa, 2) + Math.Pow(Yb - Ya, 2));
                        A3[i, c * 2 + 1] = (Xb - Xa) / Math.Sqrt(Math.Pow(Xb - Xa, 2) + Math.Pow(Yb - Ya, 2));
                    }
                }
            }
        }

        /// <summary>
        /// Fills one row per parcel with the partial derivatives of its area with respect to each
        /// adjusted vertex. The area is the polygon part plus any arc segments. It reads Direction,
        /// which ReCalculate_L4o_L4 sets, so that method must run first in each iteration. Vertices
        /// that are not adjusted, or whose neighbours have no coordinates, leave zeros in the row.
        /// </summary>
        protected void CreateA4()
        {
            A4 = new double[listPARCELS.Count, X_0.Length];

            string point_ID;
            string previousPoint_ID;
            string nextPoint_ID;

            double Xa = 0, Ya = 0;
            double Xb = 0, Yb = 0;
            double Xc = 0, Yc = 0;
            double previousPointR;
            double dS_X = 0;
            double dS_Y = 0;
            double currentPointR;

            for (int i = 0; i < listPARCELS.Count; i++) // цикл по участкам
            {
                for (int j = 0; j < listPARCELS[i].ListParcel_Points_Count; j++) // цикл по точкам участка
                {
                    point_ID = listPARCELS[i].Point_ID(j);
                    currentPointR = listPARCELS[i].Radius(j);
                    // The vertex list is cyclic: the first point's predecessor is the last point,
                    // and the last point's successor is the first.
                    if (j - 1 < 0)
                    {
                        previousPoint_ID = listPARCELS[i].Point_ID(listPARCELS[i].ListParcel_Points_Count - 1);
                        previousPointR = listPARCELS[i].Radius(listPARCELS[i].ListParcel_Points_Count - 1);
                    }
                    else
                    {
                        previousPoint_ID = listPARCELS[i].Point_ID(j - 1);
                        previousPointR = listPARCELS[i].Radius(j - 1);
                    }
                    if (j + 1 >= listPARCELS[i].ListParcel_Points_Count)
                    {
                        nextPoint_ID = listPARCELS[i].Point_ID(0);                        
                    }
                    else
                    {
                        nextPoint_ID = listPARCELS[i].Point_ID(j + 1);
                    }

                    int a = -1, b = -1, c = -1;
                    for (int k = 0; k < X_arrange.Length; k++) // вычисленные точки
                    {
                        if (a < 0 && X_arrange[k] == point_ID) a = k;
                        if (b < 0 && X_arrange[k] == previousPoint_ID) b = k;
                        if (c < 0 && X_arrange[k] == nextPoint_ID) c = k;
                        if (a >= 0 && b >= 0 && c >= 0) break;
                    }

                    // Because && short-circuits, the neighbour coordinates are fetched only for
                    // adjusted vertices. A neighbour found in neither list skips the vertex.
                    if (a >= 0 && GetPointXY(previousPoint_ID, b, out Xb, out Yb) && GetPointXY(nextPoint_ID, c, out Xc, out Yc))
                    {
                        Xa = X_0[a * 2, 0];
                        Ya = X_0[(a * 2) + 1, 0];

                        // The polygon part is the shoelace derivative ±(Yprev − Ynext)/2.
                        // Direction flips its sign so that it matches the absolute area used in
                        // L4o. The two arc terms are derivatives with respect to this vertex: as
                        // the first end of the chord to the next point (with this point's radius)
                        // and as the second end of the chord from the previous point (with the
                        // previous point's radius).
                        dS_X = listPARCELS[i].Direction * (Yb - Yc) / 2 + Calculate_dS_XA(Xa, Xc, Ya, Yc, currentPointR) + Calculate_dS_XB(Xb, Xa, Yb, Ya, previousPointR);
                        dS_Y = listPARCELS[i].Direction * (Xc - Xb) / 2 + Calculate_dS_YA(Xa, Xc, Ya, Yc, currentPointR) + Calculate_dS_YB(Xb, Xa, Yb, Ya, previousPointR);

                        A4[i, a * 2] = dS_X;
                        A4[i, a * 2 + 1] = dS_Y;
                    }
                }
            }
        }

        /// <summary>
        /// Partial derivative of the circular-segment area R²/2·acos((2R²−c²)/(2R²)) −
        /// c/4·√(4R²−c²) with respect to x of the chord's first end (x_a,y_a). Here c² = osn, the
        /// squared chord length.
        /// </summary>
        protected double Calculate_dS_XA(double x_a, double x_b, double y_a, double y_b, double R)
        {
            double result = 0;
            double osn = Math.Pow(x_b - x_a, 2) + Math.Pow(y_b - y_a, 2);
            
            // A zero radius means a straight edge, so the arc adds nothing. A chord longer than
            // 2|R| makes the square roots NaN.
            if (R != 0)
                    result = -0.5 * (2 * x_b - 2 * x_a) / Math.Sqrt(4 - Math.Pow(2 * Math.Pow(R, 2) - osn, 2) / Math.Pow(R, 4))
                            - 0.125 / Math.Sqrt(osn) * Math.Sqrt(4 * Math.Pow(R, 2) - osn) * (-2 * x_b + 2 * x_a)
                            - 0.125 * Math.Sqrt(osn) / Math.Sqrt(4 * Math.Pow(R, 2) - osn) * (2 * x_b - 2 * x_a);
            
            return result;
        }

        /// <summary>
        /// The same segment derivative taken with respect to y of the chord's first end.
        /// </summary>
        protected double Calculate_dS_YA(double x_a, double x_b, double y_a, double y_b, double R)
        {
            double result = 0;
            double osn = Math.Pow(x_b - x_a, 2) + Math.Pow(y_b - y_a, 2);
            
            if (R != 0)
                    result = -0.5 * (2 * y_b - 2 * y_a) / Math.Sqrt(4 - Math.Pow(2 * Math.Pow(R, 2) - osn, 2) / Math.Pow(R, 4))
                            - 0.125 / Math.Sqrt(osn) * Math.Sqrt(4 * Math.Pow(R, 2) - osn) * (-2 * y_b + 2 * y_a)
                            - 0.125 * Math.Sqrt(osn) / Math.Sqrt(4 * Math.Pow(R, 2) - osn) * (2 * y_b - 2 * y_a);
            return result;
        }

        /// <summary>
        /// The signs are mirrored from Calculate_dS_XA, which makes this the derivative with
        /// respect to x of the chord's second end (x_b).
        /// </summary>
        protected double Calculate_dS_XB(double x_a, double x_b, double y_a, double y_b, double R)
        {
            double result = 0;
            double osn = Math.Pow(x_b - x_a, 2) + Math.Pow(y_b - y_a, 2);
            
            if (R != 0)
                    result = -0.5 * (-2 * x_b + 2 * x_a) / Math.Sqrt(4 - Math.Pow(2 * Math.Pow(R, 2) - osn, 2) / Math.Pow(R, 4))
                            - 0.125 / Math.Sqrt(osn) * Math.Sqrt(4 * Math.Pow(R, 2) - osn) * (2 * x_b - 2 * x_a)
                            - 0.125 * Math.Sqrt(osn) / Math.Sqrt(4 * Math.Pow(R, 2) - osn) * (-2 * x_b + 2 * x_a);

            return result;
        }

        /// <summary>
        /// The derivative with respect to y of the chord's second end, mirroring Calculate_dS_YA.
        /// </summary>
        protected double Calculate_dS_YB(double x_a, double x_b, double y_a, double y_b, double R)
        {
            double result = 0;
            double osn = Math.Pow(x_b - x_a, 2) + Math.Pow(y_b - y_a, 2);
            
            if (R != 0)
                    result = -0.5 * (-2 * y_b + 2 * y_a) / Math.Sqrt(4 - Math.Pow(2 * Math.Pow(R, 2) - osn, 2) / Math.Pow(R, 4))
                            - 0.125 / Math.Sqrt(osn) * Math.Sqrt(4 * Math.Pow(R, 2) - osn) * (2 * y_b - 2 * y_a)
                            - 0.125 * Math.Sqrt(osn) / Math.Sqrt(4 * Math.Pow(R, 2) - osn) * (-2 * y_b + 2 * y_a);
            return result;
        }

        // Coordinates of a parcel point: from X_0 at its index among the adjusted points, else from the fixed points.
        private bool GetPointXY(string point_ID, int index, out double X, out double Y)
        {
            X = Y = 0;
            if (index >= 0)
            {
                X = X_0[index * 2, 0];
                Y = X_0[index * 2 + 1, 0];
                return true;
            }
            for (int j = 0; j < listINDEX_POINT_NAMES.Count; j++)
                if (listINDEX_POINT_NAMES[j].Point_ID == point_ID)
                {
                    X = listINDEX_POINT_NAMES[j].X;
                    Y = listINDEX_POINT_NAMES[j].Y;
                    return true;
                }
            return false;
        }

        /// <summary>
        /// Recomputes each parcel's area from the current coordinates with the shoelace sum plus
        /// circular-segment areas. It sets the orientation sign used by CreateA4 and refreshes L4 =
        /// L4b − L4o. A4 is reset here, and CreateA4 fills it again right after.
        /// </summary>
        protected void ReCalculate_L4o_L4()
        {
            A4 = new double[listPARCELS.Count, X_0.Length];

            string point_ID;
            string nextPoint_ID;

            double Xa = 0, Ya = 0;
            double Xb = 0, Yb = 0;
            double itemX, itemY;
            double radius;
            double chord;
            double segment_sum;

            double net_upSum;

            int a = 0, c = 0;
            
            for (int i = 0; i < listPARCELS.Count; i++) // цикл по участкам
            {
                // The sums restart for every parcel. Vertices without coordinates drop out of the
                // sums and are not reported.
                itemX = itemY = segment_sum = 0;
                for (int j = 0; j < listPARCELS[i].ListParcel_Points_Count; j++) // цикл по точкам участка
                {
                    point_ID = listPARCELS[i].Point_ID(j);
                    radius = listPARCELS[i].Radius(j);

                    if (j + 1 >= listPARCELS[i].ListParcel_Points_Count)
                    {
                        nextPoint_ID = listPARCELS[i].Point_ID(0);
                    }
                    else
                    {
                        nextPoint_ID = listPARCELS[i].Point_ID(j + 1);
                    }

                    a = c = -1;
                    for (int k = 0; k < X_arrange.Length; k++) // вычисленные точки
                    {
                        if (a < 0 && X_arrange[k] == point_ID) a = k;
                        if (c < 0 && X_arrange[k] == nextPoint_ID) c = k;
                        if (a >= 0 && c >= 0) break;
                    }

                    if (GetPointXY(point_ID, a, out Xa, out Ya) && GetPointXY(nextPoint_ID, c, out Xb, out Yb))
                    {
                        itemX = itemX + Xa * Yb;
                        itemY = itemY + Ya * Xb;
                        // Segment area for radius 10 and chord 10√2: acos(0) = π/2, giving 50·π/2
                        // − 3.536·14.142 ≈ 78.54 − 50 = 28.54. The sign of the radius does not
                        // change the result, because only R² is used.
                        if (radius != 0)
                        {
                            chord = Math.Sqrt(Math.Pow(Xb - Xa, 2) + Math.Pow(Yb - Ya, 2));
                            segment_sum = segment_sum + Math.Pow(radius, 2) * 0.5 * Math.Acos((2 * Math.Pow(radius, 2) - Math.Pow(chord, 2)) / (2 * Math.Pow(radius, 2)))
                                - chord * 0.25 * Math.Sqrt(4 * Math.Pow(radius, 2) - Math.Pow(chord, 2));
                        }
                    }
                }
                // For the square (0,0), (10,0), (10,10), (0,10), itemX = 200 and itemY = 0, so
                // net_upSum = 200: the area is 100 and Direction is −1. A zero sum falls into the
                // else branch.
                net_upSum = itemX - itemY;
                if (Math.Sign(net_upSum) == 1)
                {
                    listPARCELS[i].Direction = -1; // по часовой стрелке
                }
                else
                {
                    listPARCELS[i].Direction = 1; // против часовой стрелки
                }

                // Arc segments are always added to the polygon area, whichever way the vertices
                // run.
                L4o[i] = Math.Abs(net_upSum) * 0.5 + segment_sum;
                L4[i] = L4b[i] - L4o[i];
            }
        }

        /// <summary>
        /// Stacks A1–A4 row-wise in the same order as P. The column count comes from A1, and all
        /// four blocks were created with X_0.Length columns.
        /// </summary>
        protected void CreateA()
        {
            int e1 = A1.GetLength(0);
            int e2 = A2.GetLength(0);
            int e3 = A3.GetLength(0);
            int e4 = A4.GetLength(0);
            int total = e1 + e2 + e3 + e4;
            int indexes = A1.GetLength(1);
            A = new double[total, indexes];

            for (int i = 0; i < total; i++)
                for (int k = 0; k < indexes; k++)
                    A[i, k] = 0;

            for (int i = 0; i < e1; i++)
                for (int k = 0; k < indexes; k++)
                    A[i, k] = A1[i, k];

            for (int i = 0; i < e2; i++)
                for (int k = 0; k < indexes; k++)
                    A[i + e1, k] = A2[i, k];

            for (int i = 0; i < e3; i++)
                for (int k = 0; k < indexes; k++)
                    A[i + e1 + e2, k] = A3[i, k];

            for (int i = 0; i < e4; i++)
                for (int k = 0; k < indexes; k++)
                    A[i + e1 + e2 + e3, k] = A4[i, k];
        }

        /// <summary>
        /// Builds the misclosure column in the same row order as A and P. Every entry is observed
        /// minus computed.
        /// </summary>
        protected void CreateL()
        {
            int e1 = L1.GetLength(0);
            int e2 = L2.GetLength(0);
            int e3 = L3.GetLength(0);
            int e4 = L4.GetLength(0);
            int total = e1 + e2 + e3 + e4;
            L = new double[total, 1];

            for (int i = 0; i < total; i++)
                L[i, 0] = 0;

            for (int i = 0; i < e1; i++)
                L[i, 0] = L1[i];

            for (int i = 0; i < e2; i++)
                L[i + e1, 0] = L2[i];

            for (int i = 0; i < e3; i++)
                L[i + e1 + e2, 0] = L3[i];

            for (int i = 0; i < e4; i++)
                L[i + e1 + e2 + e3, 0] = L4[i];
        }

        /// <summary>
        /// Scales both areas by Area_coff. With the default 1000, a legal area of 2.5 becomes 2500.
        /// </summary>
        protected void CreateL4o_L4b_L4()
        {
            L4o = new double[listPARCELS.Count];
            L4b = new double[listPARCELS.Count];
            L4 = new double[listPARCELS.Count];
            for (int i = 0; i < listPARCELS.Count; i++)
            {
                L4b[i] = listPARCELS[i].Legal_Area * Area_coff;
                L4o[i] = listPARCELS[i].Calculated_Area * Area_coff;
                L4[i] = L4b[i] - L4o[i];
            }
        }

        /// <summary>
        /// Gauss–Newton iterations. Each pass relinearises around X_0, solves N·dX = U with N =
        /// AᵀPA and U = AᵀPL, and adds dX to X_0. After the loop, the last pass's residuals give
        /// the a-posteriori variance factor, and Segma is set to that factor times N⁻¹. With
        /// iterationsNumber 0 the loop never runs and Segma is left unset.
        /// </summary>
        protected void MatrixCalculate(ProgressBarAdjustment pBar)
        {
            bool isRun = true;
            pBar.LabelText = "Iteration number: 0";
            pBar.ProgressBarMaximum = iterationsNumber;
            Matrix matA = null;
            Matrix matP = null;
            Matrix matL = null;
            Matrix matX_0 = null;

            Matrix matAtrans = null; // transpose matA

            Matrix matP_A = null;
            Matrix matN = null;

            Matrix matNinverse = null;

            Matrix matP_L = null;
            Matrix matU = null;

            Matrix matDX = null;

            Matrix matV = null;
            Matrix matVtrans = null;
            Matrix matVtransP = null;
            Matrix matVtransPV = null;
            Matrix matSegma;

            int deg_of_fred = 0;
            short iterationsCount = 0;
            // The loop stops when the limit is reached, when a pass converges, or when the system
            // has no redundancy.
            for (; iterationsCount < iterationsNumber && isRun; iterationsCount++)
            {
                Trace.WriteLine("iteration - create", "Lanrerex");
                CreateA1_L1();
                CreateA23_L23();
                ReCalculate_L4o_L4();
                CreateA4();
                CreateA();
                CreateL();
                Trace.WriteLine("iteration - end create", "Lanrerex");

                // Degrees of freedom are observations minus unknowns. For example, 12 observations
                // and 5 adjusted points (10 unknowns) give 2.
                deg_of_fred = A.GetLength(0) - A.GetLength(1);
                if (deg_of_fred > 0)
                {
                    pBar.ProgressBarValue++;
                    pBar.LabelText = "Iteration number: " + (iterationsCount + 1);

                    Trace.WriteLine("Create a", "Lanrerex");
                    matA = Matrix.Create(A);
                    Trace.WriteLine("create p", "Lanrerex");
                    matP = Matrix.Create(P);
                    Trace.WriteLine("create l", "Lanrerex");
                    matL = Matrix.Create(L);
                    Trace.WriteLine("create x_0", "Lanrerex");
                    matX_0 = Matrix.Create(X_0);

                    Trace.WriteLine("transpose mata", "Lanrerex");
                    matAtrans = Matrix.Transpose(matA);

                    // The two tasks write different locals and only read matP, matA and matAtrans,
                    // so they can run side by side. matN⁻¹ fails or is meaningless if N is
                    // singular, for example when a point has too few observations.
                    Task taskN = Task.Factory.StartNew(() =>
                    {

                        Trace.WriteLine("Multiply(matA)", "Lanrerex");
                        matP_A = matP.Multiply(matA);
                        Trace.WriteLine("Multiply(matP_A)", "Lanrerex");
                        matN = matAtrans.Multiply(matP_A);
                        Trace.WriteLine("Inverse()", "Lanrerex");
                        matNinverse = matN.Inverse();
                    }
                    );
                    Task taskU = Task.Factory.StartNew(() =>
                    {
                        Trace.WriteLine("Multiply(matL)", "Lanrerex");
                        matP_L = matP.Multiply(matL);
                        Trace.WriteLine("Multiply(matP_L)", "Lanrerex");
                        matU = matAtrans.Multiply(matP_L);
                    }
                    );
                    // Both results are needed for the correction, so the calculation waits for
                    // both tasks.
                    Task.WaitAll(new Task[] { taskN, taskU });

                    Trace.WriteLine("Multiply(matU)", "Lanrerex");
                    matDX = matNinverse.Multiply(matU);
                    Trace.WriteLine("Add(matDX)", "Lanrerex");
                    // X_0 is then overwritten from matX_0, so the next pass builds A and L around
                    // the updated coordinates.
                    matX_0.Add(matDX);
                    Trace.WriteLine("matX_a.CopyToArray()", "Lanrerex");
                    X_0 = matX_0.CopyToArray();

                    // Convergence means every component of dX is at most delta_DX in absolute
                    // value. A single larger component keeps the loop running.
                    isRun = false;
                    for (int i = 0; i < matDX.RowCount; i++)
                    {
                        if (Math.Abs(matDX[i, 0]) > delta_DX)
                        {
                            isRun = true;
                            break;
                        }
                    }
                }
                else // deg_of_fred <=0
                {
                    // Too few observations: no correction is computed and Segma stays unset.
                    isRun = false;
                    MessageBox.Show("Unfortunately it is impossible to run the adjustment process", "Adjustment error");
                }
            }
            // isRun is still true only when the last permitted pass did not converge, so a run
            // that converges on its final pass shows no warning.
            if (iterationsCount >= iterationsNumber && isRun)
                MessageBox.Show("Current number of iterations: " + iterationsCount + "\n" +
                    "Maximum number of iterations: " + iterationsNumber + "\n\n" + 
                    "You have to run an adjustment process" +
                    "\n" + "with the greate number of max. iterations.");

            if (deg_of_fred > 0)
            {
                // Residuals V = A·dX − L, taken from the final pass's A, L and dX.
                matV = matA.Multiply(matDX);
                matV.Subtract(matL);

                matVtrans = Matrix.Transpose(matV);
                matVtransP = matP.Multiply(matV);
                matVtransPV = matVtrans.Multiply(matVtransP);

                // The variance factor VᵀPV / dof scales the inverse normal matrix into the
                // covariance of the unknowns. CreateOutputList reads its 2×2 diagonal blocks.
                matSegma = 1.0 / deg_of_fred * matVtransPV[0, 0] * matNinverse;
                
                Segma = matSegma.CopyToArray();
            }
        }
        /// <summary>
        /// The same algorithm as MatrixCalculate, with N⁻¹ and U computed one after the other on
        /// the calling thread.
        /// </summary>
        protected void MatrixCalculate_OLD(ProgressBarAdjustment pBar)
        {
            bool isRun = true;
            pBar.LabelText = "Iteration number: 0";
            pBar.ProgressBarMaximum = iterationsNumber;
            Matrix matA = null;
            Matrix matP = null;
            Matrix matL = null;
            Matrix matX_0 = null;

            Matrix matAtrans = null; // transpose matA

            Matrix matP_A = null;
            Matrix matN = null;

            Matrix matNinverse = null;

            Matrix matP_L = null;
            Matrix matU = null;

            Matrix matDX = null;

            Matrix matV = null;
            Matrix matVtrans = null;
            Matrix matVtransP = null;
            Matrix matVtransPV = null;
            Matrix matSegma;

            int deg_of_fred = 0;
            short iterationsCount = 0;

            for (; iterationsCount < iterationsNumber && isRun; iterationsCount++)
            {
                Trace.WriteLine("iteration - create", "Lanrerex");
                CreateA1_L1();
                CreateA23_L23();
                ReCalculate_L4o_L4();
                CreateA4();
                CreateA();
                CreateL();
                Trace.WriteLine("iteration - end create", "Lanrerex");

                deg_of_fred = A.GetLength(0) - A.GetLength(1);
                if (deg_of_fred > 0)
                {
                    pBar.ProgressBarValue++;
                    pBar.LabelText = "Iteration number: " + (iterationsCount + 1);

                    Trace.WriteLine("Create a", "Lanrerex");
                    matA = Matrix.Create(A);
                    Trace.WriteLine("create p", "Lanrerex");
                    matP = Matrix.Create(P);
                    Trace.WriteLine("create l", "Lanrerex");
                    matL = Matrix.Create(L);
                    Trace.WriteLine("create x_0", "Lanrerex");
                    matX_0 = Matrix.Create(X_0);

                    Trace.WriteLine("transpose mata", "Lanrerex");
                    matAtrans = Matrix.Transpose(matA);

                    Trace.WriteLine("Multiply(matA)", "Lanrerex");
                    matP_A = matP.Multiply(matA);
                    Trace.WriteLine("Multiply(matP_A)", "Lanrerex");
                    matN = matAtrans.Multiply(matP_A);
                    Trace.WriteLine("Inverse()", "Lanrerex");
                    matNinverse = matN.Inverse();

                    Trace.WriteLine("Multiply(matL)", "Lanrerex");
                    matP_L = matP.Multiply(matL);
                    Trace.WriteLine("Multiply(matP_L)", "Lanrerex");
                    matU = matAtrans.Multiply(matP_L);

                    Trace.WriteLine("Multiply(matU)", "Lanrerex");
                    matDX = matNinverse.Multiply(matU);
                    Trace.WriteLine("Add(matDX)", "Lanrerex");
                    matX_0.Add(matDX);
                    Trace.WriteLine("matX_a.CopyToArray()", "Lanrerex");
                    X_0 = matX_0.CopyToArray();

                    isRun = false;
                    for (int i = 0; i < matDX.RowCount; i++)
                    {
                        if (Math.Abs(matDX[i, 0]) > delta_DX)
                        {
                            isRun = true;
                            break;
                        }
                    }
                }
                else // deg_of_fred <=0
                {
                    isRun = false;
                    MessageBox.Show("Unfortunately it is impossible to run the adjustment process", "Adjustment error");
                }
            }
            // Unlike MatrixCalculate, this condition checks only the count, so the message also
            // appears when the final permitted pass converged.
            if (iterationsCount >= iterationsNumber)
                MessageBox.Show("Current number of iterations: " + iterationsCount + "\n" +
                    "Maximum number of iterations: " + iterationsNumber + "\n\n" +
                    "You have to run an adjustment process" +
                    "\n" + "with the greate number of max. iterations.");

            if (deg_of_fred > 0) 
            {
                matV = matA.Multiply(matDX);
                matV.Subtract(matL);

                matVtrans = Matrix.Transpose(matV);
                matVtransP = matP.Multiply(matV);
                matVtransPV = matVtrans.Multiply(matVtransP);

                matSegma = 1.0 / deg_of_fred * matVtransPV[0, 0] * matNinverse;
                
                Segma = matSegma.CopyToArray();
            }
        }

        /// <summary>
        /// Times two inversions and shows each duration in a message box. The first is a random
        /// 1000×1000 matrix.
        /// </summary>
        protected void TestInverse()
        {
            int row = 1000;
            int col = 1000;
            double[,] testMat = new double[row, col];
            Random rnd = new Random();
            for (int i = 0; i < row; i++)
            {
                for (int k = 0; k < col; k++)
                    testMat[i, k] = 1000 * rnd.NextDouble();
            }
            Matrix matrix = Matrix.Create(testMat);
            DateTime start = DateTime.Now;
            string startMes = "Start: " + start.ToString() + "\n";
            Matrix matr = matrix.Inverse();
            DateTime stop = DateTime.Now;
            string stopMes = "Stop: " + stop.ToString() + "\n";
            string deltaTime = "Delta: " + (stop - start).ToString();
            MessageBox.Show(startMes +  stopMes + deltaTime, "Working time");

            // The second uses A1 as left by the last CreateA1_L1 call. A1 is usually not square.
            Matrix newMat = Matrix.Create(A1);
            DateTime start_1 = DateTime.Now;
            string startMes_1 = "Start: " + start_1.ToString() + "\n";
            Matrix mat1 = newMat.Inverse();
            DateTime stop_1 = DateTime.Now;
            string stopMes_1 = "Stop: " + stop_1.ToString() + "\n";
            string deltaTime_1 = "Delta: " + (stop_1 - start_1).ToString();
            MessageBox.Show(startMes_1 + stopMes_1 + deltaTime_1, "Working time");
        }

        /// <summary>
        /// For each adjusted point, reads the adjusted X and Y, their variances and their
        /// covariance from Segma. It derives the error-ellipse semi-axes and orientation plus the
        /// standard deviations of X and Y, and adds one LISP sublist per point.
        /// </summary>
        protected ResultBuffer CreateOutputList()
        {
            ResultBuffer args = new ResultBuffer();
            double Y;
            double X;
            double Segma_X;
            double Segma_Y;
            double Segma_XY;
            double A;
            double B;
            double F;
            int row = 0;

            // row advances twice per point (once in the body, once in the header), keeping it on
            // 2i for X and 2i+1 for Y.
            for (int i = 0; i < listX_ARRAGE.Count; i++, row++)
            {
                X = X_0[row, 0];
                Segma_X = Segma[row, row];
                // Segma is symmetric, so [row+1,row] is the X–Y covariance.
                Segma_XY = Segma[row + 1, row];
                row++;
                Y = X_0[row, 0];
                Segma_Y = Segma[row, row];



                // The semi-axes are the square roots of the covariance block's eigenvalues. With
                // variances 4 and 1 and zero covariance, A = √(2.5 + 1.5) = 2 and B = 1.
                A = Math.Sqrt((Segma_X + Segma_Y) / 2 + Math.Sqrt(Math.Pow((Segma_X - Segma_Y), 2) + 4 * Math.Pow(Segma_XY, 2)) / 2);
                B = Math.Sqrt((Segma_X + Segma_Y) / 2 - Math.Sqrt(Math.Pow((Segma_X - Segma_Y), 2) + 4 * Math.Pow(Segma_XY, 2)) / 2);
                // F is in radians. Equal variances with a non-zero covariance give an infinite
                // ratio and F = ±π/4. Equal variances with a zero covariance give 0/0, so F is
                // NaN.
                F = Math.Atan(2 * Segma_XY / (Segma_X - Segma_Y)) / 2;

                double Segma_pKX = Math.Sqrt(Segma_X);
                double Segma_pKY = Math.Sqrt(Segma_Y);

                // Each point is returned as (Point_ID Y X A B F σX σY), with Y before X as in the
                // input.
                args.Add(new TypedValue((int)LispDataType.ListBegin, -1)); // (

                args.Add(new TypedValue((int)LispDataType.Text, listX_ARRAGE[i].Point_ID));
                args.Add(new TypedValue((int)LispDataType.Real, Y));
                args.Add(new TypedValue((int)LispDataType.Real, X));
                args.Add(new TypedValue((int)LispDataType.Real, A));
                args.Add(new TypedValue((int)LispDataType.Real, B));
                args.Add(new TypedValue((int)LispDataType.Real, F));
                args.Add(new TypedValue((int)LispDataType.Real, Segma_pKX));
                args.Add(new TypedValue((int)LispDataType.Real, Segma_pKY));
                args.Add(new TypedValue((int)LispDataType.ListEnd, -1)); // )
            }
            return args;
        }
        #endregion
        /// <summary>
        /// These defaults apply only until ReadLispParameters reads the tuning section, which
        /// overwrites all of them.
        /// </summary>
        double scalar1 = 1, scalar2 = 1;
        int calc_option = 2;
        double Area_coff = 1000;
        double a1 = 0.8, b1 = 0.002, a2 = 0.3, b2 = 0.005;
        /// <summary>
        /// Written by CreateP4 and read by CreateP when it rescales area weights.
        /// </summary>
        double delta_S_max = 0;
        #region Structs

        /// <summary>
        /// One angle-line record: From→To is the baseline, M the measured point, and Ratz and
        /// Nitzav the values compared with M's projection onto the baseline and its offset from it.
        /// </summary>
        struct structLb_RN
        {
            public string Point_From;
            public string Point_To;
            public string Point_M;
            public double Ratz;
            public double Nitzav;
        };
        /// <summary>
        /// One measured distance between two point IDs.
        /// </summary>
        struct structLb_DIST
        {
            public string Point_From;
            public string Point_To;
            public double Dist;
        };
        /// <summary>
        /// A point with its ID, name and coordinates. It is used both for adjusted points and for
        /// fixed points.
        /// </summary>
        struct structLb_POINT
        {
            public string Point_ID;
            public string Point_Name;
            public double X;
            public double Y;
        };
        #endregion

        #region LIST LB
        /// <summary>
        /// listX_ARRAGE holds the adjusted points whose coordinates form X_0. listINDEX_POINT_NAMES
        /// holds the fixed points that are only looked up.
        /// </summary>
        List<structLb_RN> listLB_RN;
        List<structLb_DIST> listLB_DIST;
        List<structLb_POINT> listX_ARRAGE;
        List<structLb_POINT> listINDEX_POINT_NAMES;
        List<listLb_PARCEL> listPARCELS;
        #endregion

        #region Variables
        /// <summary>
        /// Each const_n is the constant term and each relativeE_n the proportional term in the
        /// weight formulas of CreateP1 to CreateP3.
        /// </summary>
        double const_1;
        double const_2;
        double const_3;
        double relativeE_1;
        double relativeE_2;
        double relativeE_3;
        /// <summary>
        /// The convergence threshold, compared with each component of the correction vector.
        /// </summary>
        double delta_DX;
        short iterationsNumber;
        /// <summary>
        /// P1–P4 are the per-group weight blocks. P holds them combined, with one diagonal entry
        /// per observation row.
        /// </summary>
        double[,] P1;
        double[,] P2;
        double[,] P3;
        double[,] P4;
        double[,] P;
        /// <summary>
        /// X_arrange and X_0 share the same point order. A's columns follow that order too.
        /// </summary>
        string[] X_arrange;
        double[,] X_0;
        double[,] A1;
        double[] L1;
        double[,] A2;
        double[] L2;
        double[,] A3;
        double[] L3;
        double[,] A4;
        /// <summary>
        /// L4o holds the current computed areas, L4b the scaled legal areas, and L4 their
        /// difference, used as the area misclosure.
        /// </summary>
        double[] L4o;
        double[] L4b;
        double[] L4;
        /// <summary>
        /// A and L are rebuilt on every iteration from the current X_0.
        /// </summary>
        double[,] A;
        double[,] L;
        /// <summary>
        /// Covariance matrix of the unknowns. It is null until an adjustment with positive degrees
        /// of freedom finishes.
        /// </summary>
        double[,] Segma;
        #endregion

        #region Consts
        /// <summary>
        /// ReadLispParameters and GetNumberRows compare TypeCode against RTLB, RTLE and RTSTR from
        /// this set.
        /// </summary>
        private const int RTNONE = 5000; // No result
        private const int RTREAL = 5001; // Real number
        private const int RTPOINT = 5002; // 2D point
        private const int RTSHORT = 5003; // Integer (short)
        private const int RTANG = 5004; // Angle or earc
        private const int RTSTR = 5005; // String
        private const int RTENAME = 5006; // Entity name
        private const int RTPICKS = 5007; // Selection set
        private const int RTORINT = 5008; // Unsigned integer
        private const int RT3DPOINT = 5009; // 3D point
        private const int RTLONG = 5010; // Long Integer
        private const int RTVOID = 5014; // Void 
        private const int RTLB = 5016; // Special type to mark beginning of a list '('
        private const int RTLE = 5017; // Special type to mark end of a list ')'
        private const int RTDOTE = 5018; // Special type to mark an end of dotted pair in a list
        private const int RTNIL = 5019; // nil found 
        private const int RTDXF0 = 5020; // Special type representing <entity name reference>
        private const int RTT = 5021; // T found
        private const int RTRESBUF = 5023; // Result buffer resulting from a subr (returned value only)
        private const int RTMODELESS = 5027;
        #endregion
    }
}
