// Stand-in for UI Extensions' ScrollRectEx: a ScrollRect, which is all that src uses of it.
namespace UnityEngine.UI.Extensions
{
    public class ScrollRectEx : ScrollRect
    {
    }
}
