// Placeholder for the ExchangeRateService web-service reference: the app imports the namespace, calls none of it.
namespace ExchangeRateService
{
    internal class Reference
    {
    }
}
