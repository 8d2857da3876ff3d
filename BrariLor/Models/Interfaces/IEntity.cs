/*
 * Declares one contract for entities with id and naming fields, and another for entities carrying
 * geometry and Properties.
 */
using Rhino.Geometry;
using BrariLor.Utilities;
using System;

namespace BrariLor.Models.Interfaces
{
  internal interface IEntity
  {
    Guid Uuid { get; set; }
    string Name { get; set; }
    string Label { get; set; }
    string TypeString { get; set; }
  }

  internal interface IGeoEntity
  {
    GeometryBase Geometry { get; set; }
    Properties Properties { get; set; }
  }
}
