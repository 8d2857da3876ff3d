/*
 * Mobility connection element whose constructors pass straight to ConnectionEntity; here the
 * buffer distance defaults to 0, which keeps the clash check from flagging any area.
 */
using BrariLor.Models;
using Rhino.Geometry;
using Grasshopper;
using BrariLor.Models.Utilities;
using System;

namespace BrariLor.Models.Elements
{
    public class Mobility : ConnectionEntity
    {
        // Constructors
        public Mobility() : base() { }

        public Mobility(Guid uuid) : base(uuid) { }

        public Mobility(Properties prop) : base(prop) { }

        public Mobility(Guid uuid, GeometryBase geometry, string name, string type, double minDistance = 0) : base(uuid, geometry, name, type, minDistance) { }
    }
}
