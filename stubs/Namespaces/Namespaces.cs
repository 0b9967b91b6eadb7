// Stand-in for the libraries that src names only in using lines and uses nothing from. A using line
// needs its namespace to exist, and a namespace in a referenced assembly exists only through the
// types declared in it, so each holds one internal placeholder type.

// UICoolingComponent.cs, UIFeedbackWindow.cs, UIGameTableUser.cs, UIInputParentIdWindow.cs,
// UIPlaySoundTrigger.cs.
namespace Net.Helpers
{
    internal static class UsingPlaceholder
    {
    }
}

// UILoginSceneViewModel.cs.
namespace Gamnet
{
    internal static class UsingPlaceholder
    {
    }
}

// UIPokerTypeButtonController.cs.
namespace Protocol.Data
{
    internal static class UsingPlaceholder
    {
    }
}

// GameActionManager.cs, LoginManager.cs.
namespace UnityEngine.UI
{
    internal static class UsingPlaceholder
    {
    }
}
