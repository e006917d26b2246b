// Part of the Unity engine stand-in: the namespaces UnityEngine.Networking and UnityEngine.Rendering, imported by HomeController and empty here.
namespace UnityEngine.Networking
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.Rendering
{
    internal static class NamespaceMarker { }
}
