/*
 * Holds one parcel's record: ID, name, legal and calculated areas, a stored point count, a
 * direction flag and an ordered list of points. Each point carries an ID, a name and a radius.
 * Points are appended through AddListParcel_Points, and their IDs and radii are read back by
 * index.
 */
using System.Collections.Generic;

namespace TalmeDex
{
   public class listLb_PARCEL
   {
      private string parcel_ID;
      /// <summary>
      /// Being private, this struct reaches callers only through the indexed accessors, not as
      /// whole entries.
      /// </summary>
      private struct structLb_PARCEL_POINT
      {
         public string Point_ID;
         public string Point_Name;
         public double Radius;
      }
      /// <summary>
      /// Starts at 1 until a caller assigns another value.
      /// </summary>
      private short direction = 1;
      private List<structLb_PARCEL_POINT> ListParcel_Points = new List<structLb_PARCEL_POINT>();


      /// <summary>
      /// Appends in call order, so index i matches the i-th call; duplicate IDs are accepted.
      /// </summary>
      public void AddListParcel_Points(string Point_ID, string Point_Name, double Radius)
      {
         structLb_PARCEL_POINT aPoint = new structLb_PARCEL_POINT();
         aPoint.Point_ID = Point_ID;
         aPoint.Point_Name = Point_Name;
         aPoint.Radius = Radius;
         ListParcel_Points.Add(aPoint);
      }
      /// <summary>
      /// i must lie in 0 to ListParcel_Points_Count minus 1, or the List indexer throws
      /// ArgumentOutOfRangeException.
      /// </summary>
      public string Point_ID(int i)
      {
         return ListParcel_Points[i].Point_ID;
      }
      public double Radius(int i)
      {
         return ListParcel_Points[i].Radius;
      }
      public int ListParcel_Points_Count
      {
         get { return ListParcel_Points.Count; }
      }
      public string Parcel_ID
      {
         set { parcel_ID = value; }
         get { return parcel_ID; }
      }
      public short Direction
      {
         set { direction = value; }
         get { return direction; }
      }

      private string parcel_Name;
      public string Parcel_Name
      {
         set { parcel_Name = value; }
         get { return parcel_Name; }
      }

      private double legal_Area;
      public double Legal_Area
      {
         set { legal_Area = value; }
         get { return legal_Area; }
      }

      private double calculated_Area;
      public double Calculated_Area
      {
         set { calculated_Area = value; }
         get { return calculated_Area; }
      }


      /// <summary>
      /// Kept separately from ListParcel_Points_Count; nothing here syncs the two.
      /// </summary>
      private short points_Count;
      public short Points_Count
      {
         set { points_Count = value; }
         get { return points_Count; }
      }

   }
}
