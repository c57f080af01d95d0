namespace Stub { internal static class PlaceholderPhoton { } }
