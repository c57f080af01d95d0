namespace Stub { internal static class PlaceholderUnityEngineUI { } }
