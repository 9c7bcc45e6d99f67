// Placeholder for the WorldTime web-service reference: the app imports the namespace, calls none of it.
namespace WorldTime
{
    internal class Reference
    {
    }
}
