// Stand-in for the CAD host's API (Autodesk.AutoCAD.*), which is not served and not rebuilt here:
// only the members that TalmeDex and its example call, enough for the plug-in's code to run.
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>The Lisp value types, with the values of the host's RT* codes.</summary>
    public enum LispDataType
    {
        Real = 5001,
        Int16 = 5003,
        Text = 5005,
        ListBegin = 5016,
        ListEnd = 5017
    }

    /// <summary>One value of a result buffer: its type code and the value itself.</summary>
    public struct TypedValue
    {
        public TypedValue(int typeCode, object value)
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; }

        public object Value { get; }
    }

    /// <summary>The list of typed values that the host passes to a Lisp function and takes back.</summary>
    public class ResultBuffer
    {
        private readonly List<TypedValue> values = new List<TypedValue>();

        public void Add(TypedValue value)
        {
            values.Add(value);
        }

        public TypedValue[] AsArray()
        {
            return values.ToArray();
        }
    }
}
