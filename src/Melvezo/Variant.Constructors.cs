using System;

namespace Melvezo
{
	public partial class Variant
	{
		public Variant( bool value ) { Type = typeof (bool); boolValue = value; }

		public Variant( int value ) { Type = typeof (int); intValue = value; }

		public Variant( float value ) { Type = typeof (float); floatValue = value; }

		public Variant( string value ) { Type = typeof (string); stringValue = value; }

		/// <summary>
		/// An enum value of enumType (value is the enum or its underlying number).
		/// </summary>
		public Variant( Type enumType, object value )
		{
			Type = enumType;
			enumValue = value == null ? Activator.CreateInstance( enumType ) : Enum.ToObject( enumType, value );
		}
	}
}
