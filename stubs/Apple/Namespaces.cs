// Stand-in for Apple's CoreImage, CoreFoundation and AVFoundation: the program imports
// these namespaces but calls nothing from them, so they only need to exist.
namespace CoreImage { internal static class NamespaceMarker { } }
namespace CoreFoundation { internal static class NamespaceMarker { } }
namespace AVFoundation { internal static class NamespaceMarker { } }
