namespace Stub { internal static class PlaceholderPlayFab { } }
