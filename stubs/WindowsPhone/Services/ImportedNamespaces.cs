// Stand-in for phone namespaces the code imports but takes nothing from.
namespace System.Windows.Ink { internal static class ImportedNamespace { } }
namespace System.Windows.Documents { internal static class ImportedNamespace { } }
namespace System.Windows.Automation { internal static class ImportedNamespace { } }
namespace Microsoft.Phone.Info { internal static class ImportedNamespace { } }
namespace Microsoft.Phone.UserData { internal static class ImportedNamespace { } }
namespace Microsoft.Phone.Net.NetworkInformation { internal static class ImportedNamespace { } }
