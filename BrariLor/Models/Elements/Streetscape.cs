/*
 * Streetscape connection element. Every constructor passes straight to ConnectionEntity, and the
 * class name sets TypeString and the label prefix to "Streetscape".
 */
using BrariLor.Models;
using Rhino.Geometry;
using Grasshopper;
using System;

namespace BrariLor.Models.Elements
{
    public class Streetscape : ConnectionEntity
    {
        // Constructors
        public Streetscape() : base() { }

        public Streetscape(Guid uuid) : base(uuid) { }

        public Streetscape(Properties prop) : base(prop) { }

        public Streetscape(Guid uuid, GeometryBase geometry, string name, string type, double distance) : base(uuid, geometry, name, type, distance) { }
    }
}
