// In-memory stand-in for the MongoDB legacy driver and server: the MongoDB.Driver.Linq namespace.
// The project names this namespace only in using lines; nothing from it is called, so it holds no public member.
namespace MongoDB.Driver.Linq
{
    internal static class LinqNamespace
    {
    }
}
