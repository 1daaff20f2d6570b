// Stand-in for the CAD host's API (Autodesk.AutoCAD.*): see DatabaseServices.cs.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>Marks a method that the host calls as the Lisp function of the given name.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class LispFunctionAttribute : Attribute
    {
        public LispFunctionAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>Declared only so that the plug-in's import of this namespace resolves.</summary>
    public class Document
    {
    }
}

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>Declared only so that the plug-in's import of this namespace resolves.</summary>
    public struct Point3d
    {
    }
}
