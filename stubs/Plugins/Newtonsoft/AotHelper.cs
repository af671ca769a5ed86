// Stands in for Newtonsoft.Json.Utilities.AotHelper of Unity's Json.NET fork: hints for ahead-of-time compilers; here nothing needs them, so the members do nothing.
namespace Newtonsoft.Json.Utilities
{
    public static class AotHelper
    {
        public static void Ensure(System.Action action) { }
        public static void EnsureType<T>() where T : new() { }
        public static void EnsureList<T>() { }
        public static void EnsureDictionary<TKey, TValue>() { }
    }
}
