// Stand-ins for namespaces the scripts import and use nothing from: Cinemachine and UnityEngine.Rendering
// (a namespace needs one type to exist in an assembly).
namespace Cinemachine { public static class imported { } }
namespace UnityEngine.Rendering { public static class imported { } }
