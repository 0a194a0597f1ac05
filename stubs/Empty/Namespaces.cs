// Stand-in for namespaces that src imports but never uses (Spine, Mesh Baker, SkyInspector); a namespace needs a type to exist.
namespace Spine.Unity
{
    internal static class Placeholder
    {
    }
}

namespace DigitalOpus.MB.Core
{
    internal static class Placeholder
    {
    }
}

namespace SkyInspector
{
    internal static class Placeholder
    {
    }
}
