// Stand-in for Grasshopper.Kernel.Types.IGH_GeometricGoo and the geometry goo types
// (GH_Curve, GH_Brep, GH_Mesh, GH_Extrusion, GH_Point).
// A goo made from a document object's id references it: ReferenceID is the id, IsReferencedGeometry
// is true and the geometry is (re)loaded from the document's object table. A transformed copy is no
// longer referenced. Simplifications: Morph moves points and curve vertices only (other kinds give
// null); surfaces arrive as breps (no GH_Surface).
using System;
using System.Linq;
using Rhino;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_GeometricGoo : IGH_Goo
    {
        BoundingBox Boundingbox { get; }
        Guid ReferenceID { get; set; }
        bool IsReferencedGeometry { get; }
        bool IsGeometryLoaded { get; }

        BoundingBox GetBoundingBox(Transform xform);

        IGH_GeometricGoo DuplicateGeometry();

        IGH_GeometricGoo Transform(Transform xform);

        IGH_GeometricGoo Morph(SpaceMorph xmorph);

        bool LoadGeometry();

        bool LoadGeometry(RhinoDoc doc);

        void ClearCaches();
    }

    public abstract class GH_GeometricGoo<T> : GH_Goo<T>, IGH_GeometricGoo
    {
        private bool loaded;

        protected GH_GeometricGoo()
        {
        }

        protected GH_GeometricGoo(T value) : base(value)
        {
            loaded = true;
        }

        public override T Value
        {
            get
            {
                if (!loaded && IsReferencedGeometry)
                    LoadGeometry();
                return m_value;
            }
            set
            {
                m_value = value;
                loaded = true;
            }
        }

        public Guid ReferenceID { get; set; }
        public bool IsReferencedGeometry => ReferenceID != Guid.Empty;
        public bool IsGeometryLoaded => loaded;
        public override bool IsValid => Geometry != null;
        public BoundingBox Boundingbox => GetBoundingBox(Rhino.Geometry.Transform.Identity);

        // The value as Rhino geometry.
        internal abstract GeometryBase Geometry { get; }

        // Takes geometry of this goo's kind; false for another kind.
        internal abstract bool SetGeometry(GeometryBase geometry);

        public BoundingBox GetBoundingBox(Transform xform) => Geometry?.GetBoundingBox(xform) ?? default;

        public IGH_GeometricGoo DuplicateGeometry()
        {
            IGH_GeometricGoo copy = GH_Convert.ToGeometricGoo(Geometry?.Duplicate());
            if (copy != null)
                copy.ReferenceID = ReferenceID;
            return copy;
        }

        public override IGH_Goo Duplicate() => DuplicateGeometry();

        public IGH_GeometricGoo Transform(Transform xform)
        {
            GeometryBase copy = Geometry?.Duplicate();
            if (copy == null || !copy.Transform(xform))
                return null;
            return GH_Convert.ToGeometricGoo(copy);
        }

        public IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            switch (Geometry)
            {
                case Point point:
                    return new GH_Point(xmorph.MorphPoint(point.Location));
                case Curve curve:
                    // Here a curve becomes a degree-1 curve through its morphed control points, so
                    // weights and the smooth shape between those points are lost. Grasshopper's
                    // own curve goo morphs the curve itself.
                    return new GH_Curve(new Polyline(curve.ToNurbsCurve().Points.Select(p => xmorph.MorphPoint(p.Location))).ToNurbsCurve());
            }
            // Breps, meshes and extrusions reach this line and give null in this stub.
            // Grasshopper's brep and mesh goo return morphed geometry instead.
            return null;
        }

        public bool LoadGeometry() => LoadGeometry(RhinoDoc.ActiveDoc);

        public bool LoadGeometry(RhinoDoc doc)
        {
            GeometryBase geometry = IsReferencedGeometry ? doc?.Objects.Find(ReferenceID)?.Geometry : null;
            return geometry != null && SetGeometry(geometry.Duplicate());
        }

        public void ClearCaches()
        {
            if (!IsReferencedGeometry)
                return;
            m_value = default;
            loaded = false;
        }

        public override bool CastFrom(object source) => source != null && Accept(source);

        protected override bool Accept(object source)
        {
            if (!(GH_Convert.ToGeometricGoo(source) is GH_GeometricGoo<T> goo))
                return false;
            Value = goo.Value;
            ReferenceID = goo.ReferenceID;
            return true;
        }

        public override bool CastTo<Q>(out Q target)
        {
            if (base.CastTo(out target))
                return true;
            if (Geometry is Q geometry)
            {
                target = geometry;
                return true;
            }
            if (IsReferencedGeometry && ReferenceID is Q id)
            {
                target = id;
                return true;
            }
            return false;
        }

        public override string ToString() => (IsReferencedGeometry ? "Referenced " : "") + TypeName;
    }

    public abstract class GH_GeometryGoo<T> : GH_GeometricGoo<T> where T : GeometryBase
    {
        protected GH_GeometryGoo()
        {
        }

        protected GH_GeometryGoo(T value) : base(value)
        {
        }

        internal override GeometryBase Geometry => Value;

        internal override bool SetGeometry(GeometryBase geometry)
        {
            if (!(geometry is T value))
                return false;
            Value = value;
            return true;
        }
    }

    public class GH_Curve : GH_GeometryGoo<Curve>
    {
        public GH_Curve()
        {
        }

        public GH_Curve(Curve curve) : base(curve)
        {
        }

        public override string TypeName => "Curve";
    }

    public class GH_Brep : GH_GeometryGoo<Brep>
    {
        public GH_Brep()
        {
        }

        public GH_Brep(Brep brep) : base(brep)
        {
        }

        public override string TypeName => "Brep";
    }

    public class GH_Mesh : GH_GeometryGoo<Mesh>
    {
        public GH_Mesh()
        {
        }

        public GH_Mesh(Mesh mesh) : base(mesh)
        {
        }

        public override string TypeName => "Mesh";
    }

    public class GH_Extrusion : GH_GeometryGoo<Extrusion>
    {
        public GH_Extrusion()
        {
        }

        public GH_Extrusion(Extrusion extrusion) : base(extrusion)
        {
        }

        public override string TypeName => "Extrusion";
    }

    public class GH_Point : GH_GeometricGoo<Point3d>
    {
        public GH_Point()
        {
        }

        public GH_Point(Point3d point) : base(point)
        {
        }

        public override string TypeName => "Point";

        internal override GeometryBase Geometry => IsGeometryLoaded || LoadGeometry() ? new Point(Value) : null;

        internal override bool SetGeometry(GeometryBase geometry)
        {
            if (!(geometry is Point point))
                return false;
            Value = point.Location;
            return true;
        }
    }
}
