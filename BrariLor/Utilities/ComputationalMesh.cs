/*
 * Converts geometry to a mesh while enforcing closure. ConvertToClosedMesh accepts only solids,
 * and ConvertToOpenMesh accepts only non-solid surfaces and closed curves; both throw
 * RuntimeException otherwise. Breps and extrusions are meshed with default MeshingParameters and
 * appended into a new mesh, while Mesh input is returned as the same instance. The guarded case
 * for each type must stay above its unguarded one, or the guard would never be reached.
 */
using System.Linq;
using Rhino.Geometry;
using BrariLor.Validations;

namespace BrariLor.Utilities
{
    public static class ComputationalMesh
    {
        public static Mesh ConvertToClosedMesh(GeometryBase geometry)
        {
            Mesh mesh = new Mesh();

            switch (geometry)
            {
                case Brep brep when brep.IsSolid:
                    mesh.Append(Mesh.CreateFromBrep(brep, new MeshingParameters()));
                    break;
                case Brep brep:
                    throw new RuntimeException("Invalid brep: all brep need to be solid.");
                case Mesh meshRhino when meshRhino.IsSolid:
                    // Returns the caller's own mesh, not a copy, so later edits would change the
                    // input; ProjectAndGetCurve duplicates it before transforming.
                    mesh = meshRhino;
                    break;
                case Mesh meshRhino:
                    throw new RuntimeException("Invalid mesh: all meshes need to be solid.");
                case Extrusion extrusion:
                    // Solidity is checked on the brep form because an Extrusion is tested only
                    // after conversion.
                    var brepExtrusion = extrusion.ToBrep(true);
                    if (!brepExtrusion.IsSolid)
                        throw new RuntimeException("Invalid extrusion: all extrusion need to be solid.");
                    mesh.Append(Mesh.CreateFromBrep(brepExtrusion, new MeshingParameters()));
                    break;
                default:
                    throw new RuntimeException("Geometry type not supported. Please, provide Surface, Brep, Mesh.");
            }
            return mesh;
        }

        public static Mesh ConvertToOpenMesh(GeometryBase geometry)
        {
            Mesh mesh = new Mesh();

            switch (geometry)
            {
                // The rules are inverted from ConvertToClosedMesh: solids are rejected here.
                case Brep brep when brep.IsSolid:
                    throw new RuntimeException("Invalid brep: all brep need to be opened.");
                case Brep brep:
                    mesh.Append(Mesh.CreateFromBrep(brep, new MeshingParameters()));
                    break;
                case Mesh meshRhino when meshRhino.IsSolid:
                    throw new RuntimeException("Invalid mesh: all meshes need to be opened.");
                case Mesh meshRhino:
                    mesh = meshRhino;
                    break;
                case Extrusion extrusion:
                    var brepExtrusion = extrusion.ToBrep(true);
                    if (brepExtrusion.IsSolid)
                        throw new RuntimeException("Invalid extrusion: all extrusion need to be opened.");
                    mesh.Append(Mesh.CreateFromBrep(brepExtrusion, new MeshingParameters()));
                    break;
                case Curve curve when curve.IsClosed:
                    // A closed curve is filled as a planar region mesh.
                    mesh.Append(Mesh.CreateFromPlanarBoundary(curve, new MeshingParameters()));
                    break;
                case Curve curve:
                    throw new RuntimeException("Invalid mesh: all curves need to be closed.");
                default:
                    throw new RuntimeException("Geometry type not supported. Please, provide Surface, Brep, Mesh.");
            }
            return mesh;
        }
    }
}
