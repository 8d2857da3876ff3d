/*
 * Represents one building storey as a Brep with its programme name, height, NFA and SFA ratios and
 * a residential flag, and computes its area and centroid from the geometry when constructed. It
 * also presents itself to Grasshopper as geometric goo with a minimal implementation: only the
 * bounding box and the loaded-geometry check use the Brep, while duplication, transformation,
 * morphing and loading return null or false.
 */
using GH_IO.Serialization;
using Grasshopper.Kernel.Types;
using System;
using Rhino;
using Rhino.Geometry;

namespace BrariLor.Models.Buildings
{
    /// <summary>
    /// Class to build Floors
    /// </summary>
    public class Floor : Entity, IGH_GeometricGoo
    {
        public Guid Footprint { get; private set; }
        public Brep Geometry { get; private set; }
        public String ProgrammeName { get; private set; }
        public double Height { get; private set; }
        public double RatioNFA { get; private set; }
        public double RatioSFA { get; private set; }
        public bool IsResidential { get; private set; }
        public double Area { get; private set; }
        public Point3d Centroid { get; private set; }

        public Floor() { }
        public Floor(Guid footprint, Brep geometry, String programmeName, double height, double ratioNFA = 1.0, double ratioSFA = 1.0, bool isResidential = false)
        {
            Footprint = footprint;
            Geometry = geometry;
            ProgrammeName = programmeName;
            Height = height;
            RatioNFA = ratioNFA;
            RatioSFA = ratioSFA;
            IsResidential = isResidential;
            Label = "UIM." + TypeString + ":" + ProgrammeName;
            SetAreaMassProperties();
        }

        /// <summary>
        /// Set AreaMassProperites
        /// </summary>
        private void SetAreaMassProperties()
        {
            // Compute returns null when Rhino cannot compute the area; the early return then
            // leaves Area at 0 and Centroid at the origin instead of failing.
            AreaMassProperties xAmp = AreaMassProperties.Compute(Geometry);
            if (xAmp == null) return;
            // Rounded to two decimals, so 123.456 becomes 123.46.
            Area = Math.Round(xAmp.Area, 2);
            Centroid = xAmp.Centroid;
        }

        #region [IGH_GeometricGoo]

        BoundingBox 
            IGH_GeometricGoo.Boundingbox
        { 
            get => GetBoundingBox(Transform.Identity); 
        }

        IGH_GeometricGoo 
            IGH_GeometricGoo.DuplicateGeometry() => null; 
        
        Guid 
            IGH_GeometricGoo.ReferenceID
        { 
            // Floors are never treated as referenced document objects: the ID reads as Guid.Empty
            // and assigning any other value throws.
            get => Guid.Empty; 
            set 
            { 
                if (value != Guid.Empty) 
                    throw new InvalidOperationException(); 
            }
        }

        bool 
            IGH_GeometricGoo.IsReferencedGeometry 
        { 
            get => false; 
        }

        bool 
            IGH_GeometricGoo.IsGeometryLoaded
        { 
            get => Geometry != null; 
        }

        /// <summary>
        /// Throws if Geometry is null, as it is after the parameterless constructor; the explicit
        /// Boundingbox property calls this with the identity transform.
        /// </summary>
        public BoundingBox 
            GetBoundingBox(Transform xform) => Geometry.GetBoundingBox(xform);

        IGH_GeometricGoo 
            IGH_GeometricGoo.Transform(Transform xform) => null;

        IGH_GeometricGoo 
            IGH_GeometricGoo.Morph(SpaceMorph xmorph) => null;

        bool 
            IGH_GeometricGoo.LoadGeometry() => false;

        bool 
            IGH_GeometricGoo.LoadGeometry(RhinoDoc doc) => false;

        void 
            IGH_GeometricGoo.ClearCaches() { }
        
        #endregion[IGH_GeometricGoo]
    }
}
