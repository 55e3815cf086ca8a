// Stand-ins for TextMesh Pro (TMPro) and Dispatch: the game imports these namespaces and calls nothing
// in them, so each holds only a marker type that lets the imports compile.
namespace TMPro
{
    internal static class NamespaceMarker { }
}

namespace Dispatch
{
    internal static class NamespaceMarker { }
}
