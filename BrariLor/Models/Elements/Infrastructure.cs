/*
 * Infrastructure connection element. All four constructors pass straight to ConnectionEntity, and
 * the runtime class name makes its TypeString and label prefix "Infrastructure".
 */
using BrariLor.Models;
using Rhino.Geometry;
using Grasshopper;
using BrariLor.Models.Utilities;
using System;

namespace BrariLor.Models.Elements
{
    public class Infrastructure : ConnectionEntity
    {
        // Constructors
        public Infrastructure() : base() { }

        public Infrastructure(Guid uuid) : base(uuid) { }

        public Infrastructure(Properties prop) : base(prop) { }

        public Infrastructure(Guid uuid, GeometryBase geometry, string name, string type, double distance) : base(uuid, geometry, name, type, distance) { }
    }
}
