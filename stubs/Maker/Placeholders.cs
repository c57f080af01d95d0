// Replacement for the maker's libraries (SkyVu.Common.Schema, Chimera.*, Labyrinth.Services, Data.Serializers, Common.*): namespaces that src imports but takes nothing from.
namespace SkyVu.Common.Schema { internal static class NamespacePlaceholder { } }
namespace Chimera.Enums { internal static class NamespacePlaceholder { } }
namespace Chimera.Logging { internal static class NamespacePlaceholder { } }
namespace Chimera.Newtonsoft.Json.Linq { internal static class NamespacePlaceholder { } }
namespace Labyrinth.Services { internal static class NamespacePlaceholder { } }
namespace Data.Serializers { internal static class NamespacePlaceholder { } }
namespace Common.Helpers { internal static class NamespacePlaceholder { } }
namespace Common.ExtensionMethods { internal static class NamespacePlaceholder { } }
