// Stand-in for the libraries that src names only in using lines and uses nothing from. A using line
// needs its namespace to exist, and a namespace in a referenced assembly exists only through the
// types declared in it, so each holds one internal placeholder type.

// GameActionManager.cs, LoginManager.cs.
namespace UnityEngine.UI
{
    internal static class UsingPlaceholder
    {
    }
}
