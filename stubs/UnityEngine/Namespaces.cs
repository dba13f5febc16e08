// Unity's UI, Events and Serialization namespaces, which some scripts import without using a type
// of them; each holds no more than its namespace.
namespace UnityEngine.UI { static class NamespaceMarker { } }
namespace UnityEngine.Events { static class NamespaceMarker { } }
namespace UnityEngine.Serialization { static class NamespaceMarker { } }
