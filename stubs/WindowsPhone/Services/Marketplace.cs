// Stand-in for Microsoft.Phone.Marketplace.LicenseInformation: the app is unpaid (trial).
namespace Microsoft.Phone.Marketplace
{
    public sealed partial class LicenseInformation
    {
        public bool IsTrial() { return true; }
    }
}
