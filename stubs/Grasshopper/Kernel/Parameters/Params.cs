// Stand-in for Grasshopper.Kernel.Parameters: the Param_* types the plug-in uses.
// Each converts incoming values to its goo type (see GH_Param<T>); Param_Geometry makes geometry goo
// (a Guid gives referenced goo) and Param_GenericObject wraps non-goo values in GH_ObjectWrapper.
using System;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public class Param_String : GH_Param<GH_String>
    {
        public Param_String() : base("Text", "Txt", "Contains a collection of text fragments", "Params", "Primitive", GH_ParamAccess.item) { }

        public override Guid ComponentGuid => new Guid("6f1c1e4a-3b2d-4c55-9a61-0a1b2c3d4e01");
    }

    public class Param_Boolean : GH_Param<GH_Boolean>
    {
        public Param_Boolean() : base("Boolean", "Bool", "Contains a collection of boolean values", "Params", "Primitive", GH_ParamAccess.item) { }

        public override Guid ComponentGuid => new Guid("6f1c1e4a-3b2d-4c55-9a61-0a1b2c3d4e02");
    }

    public class Param_Number : GH_Param<GH_Number>
    {
        public Param_Number() : base("Number", "Num", "Contains a collection of floating point numbers", "Params", "Primitive", GH_ParamAccess.item) { }

        public override Guid ComponentGuid => new Guid("6f1c1e4a-3b2d-4c55-9a61-0a1b2c3d4e03");
    }

    public class Param_Integer : GH_Param<GH_Integer>
    {
        public Param_Integer() : base("Integer", "Int", "Contains a collection of integer numbers", "Params", "Primitive", GH_ParamAccess.item) { }

        public override Guid ComponentGuid => new Guid("6f1c1e4a-3b2d-4c55-9a61-0a1b2c3d4e04");
    }

    public class Param_Colour : GH_Param<GH_Colour>
    {
        public Param_Colour() : base("Colour", "Col", "Contains a collection of colours", "Params", "Primitive", GH_ParamAccess.item) { }

        public override Guid ComponentGuid => new Guid("6f1c1e4a-3b2d-4c55-9a61-0a1b2c3d4e05");
    }

    public class Param_Point : GH_Param<GH_Point>
    {
        public Param_Point() : base("Point", "Pt", "Contains a collection of points", "Params", "Geometry", GH_ParamAccess.item) { }

        public override Guid ComponentGuid => new Guid("6f1c1e4a-3b2d-4c55-9a61-0a1b2c3d4e06");
    }

    public class Param_Vector : GH_Param<GH_Vector>
    {
        public Param_Vector() : base("Vector", "Vec", "Contains a collection of vectors", "Params", "Geometry", GH_ParamAccess.item) { }

        public override Guid ComponentGuid => new Guid("6f1c1e4a-3b2d-4c55-9a61-0a1b2c3d4e07");
    }

    public class Param_Rectangle : GH_Param<GH_Rectangle>
    {
        public Param_Rectangle() : base("Rectangle", "Rec", "Contains a collection of rectangles", "Params", "Geometry", GH_ParamAccess.item) { }

        public override Guid ComponentGuid => new Guid("6f1c1e4a-3b2d-4c55-9a61-0a1b2c3d4e08");
    }

    public class Param_Geometry : GH_Param<IGH_GeometricGoo>
    {
        public Param_Geometry() : base("Geometry", "Geo", "Contains a collection of generic geometry", "Params", "Geometry", GH_ParamAccess.item) { }

        public override Guid ComponentGuid => new Guid("6f1c1e4a-3b2d-4c55-9a61-0a1b2c3d4e09");

        protected override IGH_GeometricGoo CastValue(object value) => GH_Convert.ToGeometricGoo(value);
    }

    public class Param_GenericObject : GH_Param<IGH_Goo>
    {
        public Param_GenericObject() : base("Generic Data", "Data", "Contains a collection of generic data", "Params", "Primitive", GH_ParamAccess.item) { }

        public override Guid ComponentGuid => new Guid("6f1c1e4a-3b2d-4c55-9a61-0a1b2c3d4e0a");

        protected override IGH_Goo CastValue(object value) => value as IGH_Goo ?? new GH_ObjectWrapper(value);
    }
}
