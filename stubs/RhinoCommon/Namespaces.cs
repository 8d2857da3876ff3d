// Stand-in for RhinoCommon: namespaces that the project only imports (nothing from them is used).
namespace Rhino.Runtime.InteropWrappers
{
    internal static class NamespaceMarker { }
}

namespace Rhino.Render
{
    internal static class NamespaceMarker { }
}
