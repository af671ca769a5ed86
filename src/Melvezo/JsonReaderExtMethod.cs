/*
 * Reads Unity Vector2, Vector3, Vector4 and Quaternion values, and lists of strings, from a
 * Newtonsoft JsonTextReader that the caller has already positioned. Each type has a strict path,
 * which throws when the property or its fields are not where expected, and a path taking a default
 * value, which logs a warning and falls back instead. ReadProperty checks that the reader sits on
 * the named property, steps onto its value and passes control to ReadObject. ReadObject pulls the
 * fields in a fixed order through the single-value helpers on JsonTextReaderExtMethod.
 * ScanProperty and ScanArray call FindProperty with the key first and run the matching read only
 * when it returns true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Melvezo
{
    /// <summary>
    /// The ReadProperty and ReadArray overloads here look only at the current token and never
    /// search or rewind, so callers must ask for properties in the order they appear in the JSON.
    /// </summary>
    public static class JsonReaderExtMethod
    {
        #region JsonReader for Vector2

        //	"{ x: ?, y: ? }" 오브젝트 읽기
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReadObject( this JsonTextReader r, out Vector2 v )
        {
			// The result starts as the zero vector, and the helpers then write x and y straight
			// into its fields.
			v = new Vector2();
            try
            {
                // The object is consumed from start to end, with x and y requested in that fixed
                // order; whatever a helper throws on a mismatch is caught below.
                JsonTextReaderExtMethod.ReadStartObject( r );
                JsonTextReaderExtMethod.ReadProperty( r, "x", out v.x );
                JsonTextReaderExtMethod.ReadProperty( r, "y", out v.y );
                JsonTextReaderExtMethod.ReadEndObject( r );
            }
            catch( Exception e )
            {
                // Every failure, whatever its type, is rethrown as ArgumentOutOfRangeException
                // with the original as InnerException, so a caller catches one type and inspects
                // the inner exception for the cause.
                throw new ArgumentOutOfRangeException( "fail to read Vector2 object.", e );
            }
        }

		//	key : {x, y}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void ReadProperty( this JsonTextReader r, string key, out Vector2 v )
		{
			// The loop runs at most once because every path either returns or breaks to the throw
			// below, so it acts as a block that can be left early.
			while( true )
			{
				v = new Vector2();
				// A token that is not a property name, such as EndObject, is treated the same as a
				// wrong name.
				if ( r.TokenType != JsonToken.PropertyName ) break;
				// Value holds the property name and is compared with an exact, case-sensitive
				// string match. Read steps from the name onto its value, which ReadObject expects
				// to be the object's start; if Read reaches end of input, the property is reported
				// as missing.
				if ( r.Value.Equals( key ) && r.Read() )
				{
					ReadObject( r, out v ); 
					return; 
				}
				break; 
			}
			throw new Exception( "JsonTextReaderExtMethod.ReadProperty(): No such property: " + key + " / "
															   + r.LineNumber + " / " + r.LinePosition );
		}
		
		//	"{ x: ?, y: ? }" 오브젝트 읽기 
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void ReadObject( this JsonTextReader r, out Vector2 v, Vector2 defaultValue )
        {
            // The default is assigned up front, so the early return below already yields it.
            v = defaultValue;
            // A value that is not an object, such as null or a number, is stepped over with a
            // single Read and the default is kept.
            if( r.TokenType != JsonToken.StartObject )
            {
				r.Read();
                return;
            }
            // This steps past StartObject directly instead of calling ReadStartObject, so the
            // field reads begin on the first property.
            r.Read();
            try
            {
                JsonTextReaderExtMethod.ReadProperty( r, "x", out v.x );
                JsonTextReaderExtMethod.ReadProperty( r, "y", out v.y );
            }
            catch( Exception e )
            {
                // x may already be written when y fails, so resetting the whole vector makes the
                // result all-or-nothing: a good x of 5 with a bad y gives the default, not (5,
                // default.y).
                v = defaultValue;
                UnityEngine.Debug.LogWarning( "fail to read Vector2 object (default value is used): " + e );
            }
            // This runs on both the success path and the failure path, so ScanEndObject takes the
            // reader from wherever the field reads stopped.
            JsonTextReaderExtMethod.ScanEndObject( r );
            return;
        }

	    //	key : {x, y}, 에러검증코드 없음	( 이패턴이 주로 사용됨 )
	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void ReadProperty( this JsonTextReader r, string key, out Vector2 v, Vector2 defaultValue )
        {
	        // The conditions short-circuit. On a different name or token the reader is not
	        // advanced, so the caller can test the same position against its next key. Only a
	        // matching name followed by a successful Read moves on to the value.
	        if (r.TokenType == JsonToken.PropertyName && r.Value.Equals(key) && r.Read())
	        {
		        ReadObject( r, out v, defaultValue ); 
		        return; 
	        }
	        // A missing or mismatched key yields the default silently, with no log and no
	        // exception.
	        v = defaultValue;
        }

        //	key : {x, y}
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool ScanProperty( this JsonTextReader r, string key, out Vector2 v )
        {
            // The strict ReadProperty that follows throws unless the reader then rests on this
            // key's name token.
            if ( JsonTextReaderExtMethod.FindProperty( r, key ) )
            {
                ReadProperty( r, key, out v );
                // True only means the key was found; any failure after that is thrown by
                // ReadProperty rather than reported here.
                return true;
            }
            // When the key is not found, the result is the zero vector and false.
            v = new Vector2();
            return false;
        }

        //	key : {x, y}
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool ScanProperty( this JsonTextReader r, string key, out Vector2 v, Vector2 defaultValue )
        {
            if ( JsonTextReaderExtMethod.FindProperty( r, key ) )
            {
                ReadProperty( r, key, out v, defaultValue );
                // True is returned once the key is found, even if the read then fell back to the
                // default, so true does not mean the JSON value was used.
                return true;
            }
            v = defaultValue;
            return false;
        }

        #endregion
        #region JsonReader for Vector3
        //	"{ x: ?, y: ?, z: ? }" 오브젝트 읽기
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReadObject( this JsonTextReader r, out Vector3 v )
        {
			// This follows the same pattern as the Vector2 reader, with z requested after y; the
			// strict and defaulted overloads throw or fall back exactly as they do there.
			v = new Vector3();
            try
            {
                JsonTextReaderExtMethod.ReadStartObject( r );
                JsonTextReaderExtMethod.ReadProperty( r, "x", out v.x );
                JsonTextReaderExtMethod.ReadProperty( r, "y", out v.y );
                JsonTextReaderExtMethod.ReadProperty( r, "z", out v.z );
                JsonTextReaderExtMethod.ReadEndObject( r );
            }
            catch( Exception e )
            {
                throw new ArgumentOutOfRangeException( "fail to read Vector3 object.", e );
            }
        }

		//	key : {x, y, z}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void ReadProperty( this JsonTextReader r, string key, out Vector3 v )
		{
			while( true )
			{
				// Zeroed on the single pass, so the throw below is reached with v already
				// assigned.
				v = new Vector3();
				if ( r.TokenType != JsonToken.PropertyName ) break;
				if ( r.Value.Equals( key ) && r.Read() )
				{
					ReadObject( r, out v ); 
					return; 
				}
				break;
			}
			throw new Exception( "JsonTextReaderExtMethod.ReadProperty(): No such property: " + key + " / "
			                                                   + r.LineNumber + " / " + r.LinePosition );
		}
		//	"{ x: ?, y: ?, z: ? }" 오브젝트 읽기
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void ReadObject( this JsonTextReader r, out Vector3 v, Vector3 defaultValue )
        {
            v = defaultValue;
            // A non-object value is skipped with one Read and keeps the default.
            if( r.TokenType != JsonToken.StartObject )
            {
				r.Read();
                return;
            }
            r.Read();
            try
            {
                JsonTextReaderExtMethod.ReadProperty( r, "x", out v.x );
                JsonTextReaderExtMethod.ReadProperty( r, "y", out v.y );
                JsonTextReaderExtMethod.ReadProperty( r, "z", out v.z );
            }
            catch( Exception e )
            {
                // All three components are reset, discarding any x or y that was already read.
                v = defaultValue;
                UnityEngine.Debug.LogWarning( "fail to read Vector3 object (default value is used): " + e );
            }
            JsonTextReaderExtMethod.ScanEndObject( r );
            return;
        }

	    //	key : {x, y, z}, 에러검증코드 없음	( 이패턴이 주로 사용됨 )
	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	    public static void ReadProperty( this JsonTextReader r, string key, out Vector3 v, Vector3 defaultValue )
        {
	        // A non-matching name leaves the reader where it is and returns the default.
	        if (r.TokenType == JsonToken.PropertyName && r.Value.Equals(key) && r.Read())
	        {
		        ReadObject( r, out v, defaultValue ); 
		        return; 
	        }
	        v = defaultValue; 
        }

        //	key : {x, y, z}
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool ScanProperty( this JsonTextReader r, string key, out Vector3 v )
        {
            if ( JsonTextReaderExtMethod.FindProperty( r, key ) )
            {
                ReadProperty( r, key, out v );
                return true;
            }
			v = new Vector3();
            return false;
        }
        //	key : {x, y, z}
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool ScanProperty( this JsonTextReader r, string key, out Vector3 v, Vector3 defaultValue )
        {
            if ( JsonTextReaderExtMethod.FindProperty( r, key ) )
            {
                ReadProperty( r, key, out v, defaultValue );
                // True means found, not that the value parsed.
                return true;
            }
            v = defaultValue;
            return false;
        }

        #endregion
        #region JsonReader for Vector4
        //	"{ x: ?, y: ?, z: ?, w: ? }" 오브젝트 읽기
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReadObject( this JsonTextReader r, out Vector4 v )
        {
			// Four fields are read in the order x, y, z, w, between the object's start and end.
			v = new Vector4();
            try
            {
                JsonTextReaderExtMethod.ReadStartObject( r );
                JsonTextReaderExtMethod.ReadProperty( r, "x", out v.x );
                JsonTextReaderExtMethod.ReadProperty( r, "y", out v.y );
                JsonTextReaderExtMethod.ReadProperty( r, "z", out v.z );
                JsonTextReaderExtMethod.ReadProperty( r, "w", out v.w );
                JsonTextReaderExtMethod.ReadEndObject( r );
            }
            catch( Exception e )
            {
                throw new ArgumentOutOfRangeException( "fail to read Vector4 object.", e );
            }
        }

	    //	key : {x, y, z, w}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void ReadProperty( this JsonTextReader r, string key, out Vector4 v )
		{
			while( true )
			{
				v = new Vector4();
				if ( r.TokenType != JsonToken.PropertyName ) break;
				if ( r.Value.Equals( key ) && r.Read() )
				{
					ReadObject( r, out v ); 
					return; 
				}
				break; 
			}
			throw new Exception( "JsonTextReaderExtMethod.ReadProperty(): No such property: " + key + " / "
			                                                   + r.LineNumber + " / " + r.LinePosition );
		}
		//	"{ x: ?, y: ?, z: ?, w: ? }" 오브젝트 읽기
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void ReadObject( this JsonTextReader r, out Vector4 v, Vector4 defaultValue )
        {
            v = defaultValue;
            if( r.TokenType != JsonToken.StartObject )
            {
				r.Read();
                return;
            }
            r.Read();
            try
            {
                JsonTextReaderExtMethod.ReadProperty( r, "x", out v.x );
                JsonTextReaderExtMethod.ReadProperty( r, "y", out v.y );
                JsonTextReaderExtMethod.ReadProperty( r, "z", out v.z );
                JsonTextReaderExtMethod.ReadProperty( r, "w", out v.w );
            }
            catch( Exception e )
            {
                // Resetting discards any of x, y or z that was already read before the failing
                // field.
                v = defaultValue;
                UnityEngine.Debug.LogWarning( "fail to read Vector4 object (default value is used): " + e );
            }
            JsonTextReaderExtMethod.ScanEndObject( r );
            return;
        }

	    //	key : {x, y, z, w}, 에러검증코드 없음	( 이패턴이 주로 사용됨 )
	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	    public static void ReadProperty( this JsonTextReader r, string key, out Vector4 v, Vector4 defaultValue )
        {
	        // The reader advances only when the key matches and Read succeeds.
	        if (r.TokenType == JsonToken.PropertyName && r.Value.Equals(key) && r.Read())
	        {
		        ReadObject( r, out v, defaultValue ); 
		        return; 
	        }
	        v = defaultValue; 
	    }

	    //	key : {x, y, z, w}
	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool ScanProperty( this JsonTextReader r, string key, out Vector4 v )
        {
            if ( JsonTextReaderExtMethod.FindProperty( r, key ) )
            {
                ReadProperty( r, key, out v );
                return true;
            }
            v = new Vector4();
            return false;
        }

        //	key : {x, y, z, w}
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool ScanProperty( this JsonTextReader r, string key, out Vector4 v, Vector4 defaultValue )
        {
            if ( JsonTextReaderExtMethod.FindProperty( r, key ) )
            {
                // The result may still be the default if the object failed to parse.
                ReadProperty( r, key, out v, defaultValue );
                return true;
            }
            v = defaultValue;
            return false;
        }

        #endregion
        #region JsonReader for Quaternion
        //	"{ x: ?, y: ?, z: ?, w: ? }" 오브젝트 읽기
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReadObject( this JsonTextReader r, out Quaternion v )
        {
			// new Quaternion() is all zeros, not Quaternion.identity (0, 0, 0, 1).
			v = new Quaternion();
            try
            {
                JsonTextReaderExtMethod.ReadStartObject( r );
                // Components are read in x, y, z, w order and stored as given; nothing in this
                // method normalizes the rotation.
                JsonTextReaderExtMethod.ReadProperty( r, "x", out v.x );
                JsonTextReaderExtMethod.ReadProperty( r, "y", out v.y );
                JsonTextReaderExtMethod.ReadProperty( r, "z", out v.z );
                JsonTextReaderExtMethod.ReadProperty( r, "w", out v.w );
                JsonTextReaderExtMethod.ReadEndObject( r );
            }
            catch( Exception e )
            {
                throw new ArgumentOutOfRangeException( "fail to read Quaternion object.", e );
            }
        }

	    //	key : {x, y, z, w}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void ReadProperty( this JsonTextReader r, string key, out Quaternion v )
		{
			while ( true )
			{
				v = new Quaternion();
				if ( r.TokenType != JsonToken.PropertyName ) break;
				if ( r.Value.Equals( key ) && r.Read() )
				{
					ReadObject( r, out v ); 
					return; 
				}
				break;
			}
			throw new Exception( "JsonTextReaderExtMethod.ReadProperty(): No such property: " + key + " / "
											+ r.LineNumber + " / " + r.LinePosition );		
		}

		//	"{ x: ?, y: ?, z: ?, w: ? }" 오브젝트 읽기
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void ReadObject( this JsonTextReader r, out Quaternion v, Quaternion defaultValue )
        {
            v = defaultValue;
            if( r.TokenType != JsonToken.StartObject )
            {
				r.Read();
                return;
            }
            r.Read();
            try
            {
                JsonTextReaderExtMethod.ReadProperty( r, "x", out v.x );
                JsonTextReaderExtMethod.ReadProperty( r, "y", out v.y );
                JsonTextReaderExtMethod.ReadProperty( r, "z", out v.z );
                JsonTextReaderExtMethod.ReadProperty( r, "w", out v.w );
            }
            catch( Exception e )
            {
                // The whole quaternion reverts to the default, so a partly read rotation is never
                // returned.
                v = defaultValue;
                UnityEngine.Debug.LogWarning( "fail to read Quaternion object (default value is used): " + e );
            }
            // The end scan runs whether or not the fields were read, as in the vector readers.
            JsonTextReaderExtMethod.ScanEndObject( r );
        }

	    //	key : {x, y, z, w}, 에러검증코드 없음	( 이패턴이 주로 사용됨 )
	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	    public static void ReadProperty( this JsonTextReader r, string key, out Quaternion v, Quaternion defaultValue )
        {
	        // On a mismatch the reader stays on the same token for the caller's next check.
	        if (r.TokenType == JsonToken.PropertyName && r.Value.Equals(key) && r.Read())
	        {
		        ReadObject( r, out v, defaultValue ); 
		        return; 
	        }
            v = defaultValue;
        }

        //	key : {x, y, z, w}
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool ScanProperty( this JsonTextReader r, string key, out Quaternion v )
        {
            if ( JsonTextReaderExtMethod.FindProperty( r, key ) )
            {
                ReadProperty( r, key, out v );
                return true;
            }
            // When the key is not found, the result is the all-zero quaternion rather than
            // identity; the defaulted overload lets a caller supply identity instead.
            v = new Quaternion();
            return false;
        }
        //	key : {x, y, z, w}
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool ScanProperty( this JsonTextReader r, string key, out Quaternion v, Quaternion defaultValue )
        {
            if ( JsonTextReaderExtMethod.FindProperty( r, key ) )
            {
                ReadProperty( r, key, out v, defaultValue );
                return true;
            }
            // The caller's default is kept unchanged when FindProperty returns false.
            v = defaultValue;
            return false;
        }

	    #endregion
		#region JsonReader for string list
		
		/// <summary>
		/// Reads a string array stored under key at the current position. The list is created
		/// before any check, so a mismatched name, a non-property token or end of input returns an
		/// empty list without throwing, unlike the strict vector reads.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void ReadArray( this JsonTextReader r, string key, out List<string> v )
		{
			v = new List<string>();
			if ( r.TokenType != JsonToken.PropertyName || !r.Value.Equals(key) || !r.Read() )
				return;
			try
			{
				// BeginArray and EndArray bracket the loop. Each element's Value is turned into
				// text, so ["a", 3] yields "a" and "3", and the explicit Read moves to the next
				// element before EndArray is checked again.
				JsonTextReaderExtMethod.BeginArray(r);
				while (!JsonTextReaderExtMethod.EndArray(r))
				{
					// A JSON null element has a null Value, so ToString throws and the whole read
					// is rethrown below.
					v.Add(r.Value.ToString());
					r.Read();
				}
			}
			catch (Exception e)
			{
				// As in the vector readers, any failure becomes ArgumentOutOfRangeException
				// carrying the original exception as InnerException.
				throw new ArgumentOutOfRangeException( "fail to read string list.", e );
			}
		}

		/// <summary>
		/// Returns true once FindProperty finds the key, even if ReadArray then returns an empty
		/// list.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool ScanArray( this JsonTextReader r, string key, out List<string> v )
		{
			if ( JsonTextReaderExtMethod.FindProperty( r, key ) )
			{
				ReadArray( r, key, out v );
				return true;
			}
			// When the key is not found, the list is empty rather than null, so callers can
			// iterate it without a check.
			v = new List<string>();
			return false;
		}

		#endregion
    }
}
