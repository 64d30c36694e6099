// Stand-in for the Facebook SDK for Unity (Facebook.Unity): the game imports its namespace and uses
// nothing of it. A namespace reaches another assembly only with a type in it.
namespace Facebook.Unity
{
    internal static class NamespaceMarker
    {
    }
}
