/*
 * Landscape connection element. All four constructors pass straight to ConnectionEntity, and the
 * runtime class name makes its TypeString and label prefix "Landscape".
 */
using BrariLor.Models;
using Rhino.Geometry;
using Grasshopper;
using BrariLor.Models.Utilities;
using System;

namespace BrariLor.Models.Elements
{
    public class Landscape : ConnectionEntity
    {
        // Constructors
        public Landscape() : base() { }

        public Landscape(Guid uuid) : base(uuid) { }

        public Landscape(Properties prop) : base(prop) { }

        public Landscape(Guid uuid, GeometryBase geometry, string name, string type, double distance) : base(uuid, geometry, name, type, distance) { }
    }
}
