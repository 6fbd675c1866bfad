// Stand-in for the com.ootii.Messages, Prime31 and prime31.tween libraries: GameLogic.cs names them in using lines and calls nothing from them.
// A namespace reaches another assembly only through a type in it, so each holds one that nothing uses.
namespace com.ootii.Messages { internal class NamespaceMarker { } }

namespace Prime31 { internal class NamespaceMarker { } }

namespace prime31.tween { internal class NamespaceMarker { } }
