/*
 * Exposes one shared AppResources instance through an instance property, so that views can bind to
 * localized strings.
 */
namespace MyUnits
{
    public class LocalizedStrings
    {
        public LocalizedStrings()
        {
        }

        private static AppResources localizedResources = new AppResources();

        public AppResources LocalizedResources { get { return localizedResources; } }
    }
}
