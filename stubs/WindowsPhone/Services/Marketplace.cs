// Stand-in for Microsoft.Phone.Marketplace.LicenseInformation: the app is unpaid (trial); only a test may say otherwise.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("MyUnits.Tests")]

namespace Microsoft.Phone.Marketplace
{
    public sealed partial class LicenseInformation
    {
        // Only a test's own call may set it.
        internal static bool Trial = true;

        public bool IsTrial() { return Trial; }
    }
}
