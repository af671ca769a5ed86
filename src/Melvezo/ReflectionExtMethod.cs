namespace Melvezo
{
	/// <summary>
	/// Extension-method forms of Reflection.Get/Set: a field or property of an object by name.
	/// </summary>
	public static class ReflectionExtMethod
	{
		public static object Get(this object obj, string memberName) => Reflection.Get(obj, memberName);

		public static T Get<T>(this object obj, string memberName) => Reflection.Get<T>(obj, memberName);

		public static void Set(this object obj, string memberName, object value) => Reflection.Set(obj, memberName, value);
	}
}
