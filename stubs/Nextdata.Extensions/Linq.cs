// Stand-in for Nextdata.Extensions.Linq: the app's calls (ToHashSet) are served by System.Linq,
// so the namespace only has to exist for its using lines.
namespace Nextdata.Extensions.Linq
{
    internal static class Placeholder { }
}
