/*
 * Builds a per-message-type registry of binary serializers from static methods found by
 * reflection, then routes serialize, deserialize and request/reply merge calls to them by the
 * message's exact runtime type. Parse scans one type's static methods and groups them by name and
 * by the type of their second parameter. CreateSerializer binds each group into typed delegates
 * held by a Serializer<T>, stored in typeToSerializer. The public Serialize and Deserialize
 * families only look up that dictionary, so Parse must run on the type holding the routines before
 * any message of that kind is handled. Initialize and Cleanup both empty the registry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public class MessageSerializer
	{
		public const string DEFAULT_SERIALIZER_NAME = "DefaultSerializeRoutine";

		/// <summary>
		/// Lets the non-generic registry hold a Serializer&lt;T&gt; of any T and call it with
		/// base-typed messages; Initialize takes the delegates as object because their exact types
		/// are only known through reflection.
		/// </summary>
		interface ISerializer
		{
			Type SupportType { get; }
			void Initialize(object seriFunc, object seriReqFunc, object seriRepFunc, object deseriFunc, object deseriReqFunc, object deseriRepFunc, object mergeFunc);

			void Serialize(BinaryWriter writer, MessageCore msg);
			void SerializeReq(BinaryWriter writer, RequestBase req);
			void SerializeRep(BinaryWriter writer, RequestBase req);

			MessageCore Deserialize(BinaryReader reader);
			RequestBase DeserializeReq(BinaryReader reader);
			RequestBase DeserializeRep(BinaryReader reader);
			void MergeRequestReply(RequestBase req, RequestBase rep);
		}
		/// <summary>
		/// Holds typed delegates for one message type T and casts each incoming message to T with
		/// as, so a message of another type reaches the delegate as null.
		/// </summary>
		class Serializer<T> : ISerializer where T : MessageCore
		{
			Action<BinaryWriter, T>			serializeFunc;
			Action<BinaryWriter, T>			serializeReqFunc;
			Action<BinaryWriter, T>			serializeRepFunc;
			Func<BinaryReader, T, MessageCore>	deserializeFunc;
			Func<BinaryReader, T, RequestBase>	deserializeReqFunc;
			Func<BinaryReader, T, RequestBase>	deserializeRepFunc;
			Action<T, T>						mergeReqRepFunc;
			Type type = typeof(T);

			public Type	SupportType => type;

			/// <summary>
			/// Casts each argument to its exact delegate type; null arguments stay null, which is
			/// how absent Req, Rep and merge routines are stored, while a delegate of any other
			/// type throws InvalidCastException.
			/// </summary>
			public void Initialize(object seriFunc, object seriReqFunc, object seriRepFunc, object deseriFunc, object deseriReqFunc, object deseriRepFunc, object mergeFunc)
			{
				serializeFunc 		= (Action<BinaryWriter, T>) seriFunc;
				serializeReqFunc	= (Action<BinaryWriter, T>) seriReqFunc;
				serializeRepFunc	= (Action<BinaryWriter, T>) seriRepFunc;
				deserializeFunc	= (Func<BinaryReader, T, MessageCore>) deseriFunc;
				deserializeReqFunc	= (Func<BinaryReader, T, RequestBase>) deseriReqFunc;
				deserializeRepFunc	= (Func<BinaryReader, T, RequestBase>) deseriRepFunc;
				mergeReqRepFunc	= (Action<T, T>) mergeFunc;
			}

			public void Serialize(BinaryWriter writer, MessageCore msg)
			{
				serializeFunc(writer, msg as T);
			}
			public void SerializeReq(BinaryWriter writer, RequestBase req)
			{
				serializeReqFunc(writer, req as T);
			}
			public void SerializeRep(BinaryWriter writer, RequestBase req)
			{
				serializeRepFunc(writer, req as T);
			}

			public MessageCore	Deserialize(BinaryReader reader)
			{
				try
				{
					// default(T) is null because T is a reference type; the second argument
					// carries no data and only selects the static overload for T.
					return deserializeFunc(reader, default(T));
				}
				catch (Exception)
				{	// it's a critical error
					return null;
				}
			}
			public RequestBase	DeserializeReq(BinaryReader reader)
			{
				try
				{
					return deserializeReqFunc(reader, default(T));
				}
				catch (Exception)
				{	// it's a critical error
					return null;
				}
			}
			public RequestBase	DeserializeRep(BinaryReader reader)
			{
				try
				{
					return deserializeRepFunc(reader, default(T));
				}
				catch (Exception)
				{	// it's a critical error
					return null;
				}
			}
			public void			MergeRequestReply(RequestBase req, RequestBase rep)
			{
				mergeReqRepFunc(req as T, rep as T);
			}
		}
		/// <summary>
		/// Keyed by exact message type, so a subclass of a registered type that has no routines of
		/// its own is not found.
		/// </summary>
		Dictionary<Type, ISerializer> typeToSerializer = new Dictionary<Type, ISerializer>();


		public int	TypeCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return typeToSerializer.Count; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Initialize()
		{
			typeToSerializer.Clear();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Parse<T>()
		{
			Parse(typeof(T));
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Parse(Type type)
		{
			var serializeMethods		= new Dictionary<Type, MethodInfo>();
			var serializeReqMethods		= new Dictionary<Type, MethodInfo>();
			var serializeRepMethods		= new Dictionary<Type, MethodInfo>();
			var deserializeMethods		= new Dictionary<Type, MethodInfo>();
			var deserializeReqMethods	= new Dictionary<Type, MethodInfo>();
			var deserializeRepMethods	= new Dictionary<Type, MethodInfo>();
			var mergeReqRepMethods		= new Dictionary<Type, MethodInfo>();

			// Without FlattenHierarchy only static methods declared on type itself are returned,
			// public or not.
			var methods = type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			for (int i = 0 ; i < methods.Length ; ++i)
			{
				var method			= methods[i];
				var param	= method.GetParameters();
				// The second parameter names the message type; IsSubclassOf is strict, so a method
				// taking MessageCore itself is skipped, as are methods with fewer than two
				// parameters.
				if (param.Length < 2 ||
					param[1].ParameterType.IsSubclassOf(typeof(MessageCore)) == false)
					continue;

				var paramType		= param[1].ParameterType;
				// Names outside these seven are ignored; two overloads with the same name and the
				// same second-parameter type make Add throw ArgumentException.
				switch (method.Name)
				{
					case "Serialize":		serializeMethods.Add(paramType, method);		break;
					case "SerializeReq":	serializeReqMethods.Add(paramType, method);		break;
					case "SerializeRep":	serializeRepMethods.Add(paramType, method);		break;
					case "Deserialize":		deserializeMethods.Add(paramType, method);		break;
					case "DeserializeReq":	deserializeReqMethods.Add(paramType, method);	break;
					case "DeserializeRep":	deserializeRepMethods.Add(paramType, method);	break;
					case "MergeRequestReply":	mergeReqRepMethods.Add(paramType, method);	break;
				}
			}

			// Only types that have a Serialize routine are registered; a type with only
			// Deserialize routines is dropped without a warning.
			foreach (var serializeMethod in serializeMethods)
			{ // Request message needs 'SerializeReq' and 'DeserializeReq', but Reply message doesn't.

				Type rootType = serializeMethod.Key;

				var seriMethod			= serializeMethod.Value;
				var seriReqMethod		= serializeReqMethods.GetOrDefault(rootType);
				var seriRepMethod		= serializeRepMethods.GetOrDefault(rootType);
				var deseriMethod		= deserializeMethods.GetOrDefault(rootType);
				var deseriReqMethod		= deserializeReqMethods.GetOrDefault(rootType);
				var deseriRepMethod		= deserializeRepMethods.GetOrDefault(rootType);
				var mergeMethod			= mergeReqRepMethods.GetOrDefault(rootType);

				if (deseriMethod == null)
				{
					Trace.Warning("MessageSerializer.Parse(): Can't find Deserializer for: " + rootType.FullName);
					continue;
				}

				CreateSerializer(rootType, seriMethod, seriReqMethod, seriRepMethod, deseriMethod, deseriReqMethod, deseriRepMethod, mergeMethod);
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Cleanup()
		{
			typeToSerializer.Clear();
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsSupported(Type type)
		{
			// Reads the dictionary directly instead of going through GetSerializer, so asking
			// about an unsupported type logs no error.
			return typeToSerializer.GetOrDefault(type) != null;
		}
		/// <summary>
		/// Picks the routine from the message's flag; Request and Reply messages are cast to
		/// RequestBase, so they are expected to derive from it, and any other flag falls back to
		/// plain Serialize.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SerializeProperly(BinaryWriter writer, MessageCore msg)
		{
			switch (msg.FlagKind)
			{
				case DispatchKind.Request:		return SerializeReq(writer, msg as RequestBase);
				case DispatchKind.Reply:		return SerializeRep(writer, msg as RequestBase);
				case DispatchKind.Dispatch:		return Serialize(writer, msg);
				default:						return Serialize(writer, msg);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Serialize(BinaryWriter writer, MessageCore msg)
		{
			// Returns false when the type was never registered, after GetSerializer has logged an
			// error; nothing is written in that case.
			var serializer = GetSerializer(msg.GetType());
			if (serializer == null)
				return false;

			serializer.Serialize(writer, msg);
			return true;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SerializeReq(BinaryWriter writer, RequestBase req)
		{
			var serializer = GetSerializer(req.GetType());
			if (serializer == null)
				return false;

			// The serializer is found even if the type had no SerializeReq routine; its stored
			// delegate is then null.
			serializer.SerializeReq(writer, req);
			return true;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SerializeRep(BinaryWriter writer, RequestBase req)
		{
			var serializer = GetSerializer(req.GetType());
			if (serializer == null)
				return false;

			serializer.SerializeRep(writer, req);
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MessageCore	Deserialize<T>(BinaryReader	reader)
		{
			return Deserialize(reader, typeof(T));
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public RequestBase	DeserializeReq<T>(BinaryReader	reader)
		{
			return DeserializeReq(reader, typeof(T));
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public RequestBase	DeserializeRep<T>(BinaryReader	reader)
		{
			return DeserializeRep(reader, typeof(T));
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MessageCore	DeserializeProperly(BinaryReader reader, Type type)
		{
			// Peeks at the leading 32-bit value to read the dispatch flag, then rewinds four bytes
			// so the chosen routine reads the message from its start; this needs a seekable
			// stream.
			var value = reader.ReadInt32();
			reader.BaseStream.Position -= sizeof(int);
			var dispatchKind = MessageCore.ExtractFlagKind(value);
			switch (dispatchKind) {
				case DispatchKind.Request:	return DeserializeReq(reader, type);
				case DispatchKind.Reply:	return DeserializeRep(reader, type);
			}
			return Deserialize(reader, type);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MessageCore	Deserialize(BinaryReader reader, Type type)
		{
			// Returns null both for an unregistered type and when the routine throws, so the
			// result alone does not tell the two cases apart.
			var serializer = GetSerializer(type);
			if (serializer == null)
				return null;

			return serializer.Deserialize(reader);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public RequestBase	DeserializeReq(BinaryReader reader, Type type)
		{
			var serializer = GetSerializer(type);
			if (serializer == null)
				return null;

			return serializer.DeserializeReq(reader);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public RequestBase	DeserializeRep(BinaryReader reader, Type type)
		{
			var serializer = GetSerializer(type);
			if (serializer == null)
				return null;

			return serializer.DeserializeRep(reader);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void			MergeRequestReply(RequestBase req, RequestBase rep)
		{
			// The serializer is chosen by the request's type and the reply is cast to the same T,
			// so a reply of another type reaches the merge routine as null.
			var serializer = GetSerializer(req.GetType());
			if (serializer == null)
				return;

			serializer.MergeRequestReply(req, rep);
		}

		/// <summary>
		/// Binds each found method to the delegate type Serializer&lt;T&gt; expects and registers
		/// the result; an already registered type is left untouched, so the first Parse that
		/// defines a type wins.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void CreateSerializer (Type targetType, MethodInfo seriMethod, MethodInfo seriReqMethod, MethodInfo seriRepMethod, MethodInfo deseriMethod, MethodInfo deseriReqMethod, MethodInfo deseriRepMethod, MethodInfo mergeMethod)
		{
			if (typeToSerializer.ContainsKey(targetType))
				return;

			var seriActionType = typeof(Action<,>).MakeGenericType(typeof(BinaryWriter), targetType);
			// With throwOnBindFailure set to false, a method whose signature does not fit
			// Action<BinaryWriter, targetType> yields null instead of throwing; optional routines
			// that were not found are passed on as null.
			var seriFunc		= Delegate.CreateDelegate(seriActionType, seriMethod, false);
			var seriReqFunc		= seriReqMethod != null ? Delegate.CreateDelegate(seriActionType, seriReqMethod, false) : null;
			var seriRepFunc		= seriRepMethod != null ? Delegate.CreateDelegate(seriActionType, seriRepMethod, false) : null;

			// Plain Deserialize is bound with a MessageCore return type, while the Req and Rep
			// variants below use RequestBase.
			var deseriFuncType		= typeof(Func<,,>).MakeGenericType(typeof(BinaryReader), targetType, typeof(MessageCore));
			var deseriFunc			= Delegate.CreateDelegate(deseriFuncType, deseriMethod, false);

			var deseriReqRepFuncType= typeof(Func<,,>).MakeGenericType(typeof(BinaryReader), targetType, typeof(RequestBase));
			var deseriReqFunc		= deseriReqMethod != null ? Delegate.CreateDelegate(deseriReqRepFuncType, deseriReqMethod, false) : null;
			var deseriRepFunc		= deseriRepMethod != null ? Delegate.CreateDelegate(deseriReqRepFuncType, deseriRepMethod, false) : null;
 
			var mergeActionType		= typeof(Action<,>).MakeGenericType(targetType, targetType);
			var mergeFunc			= mergeMethod != null ? Delegate.CreateDelegate(mergeActionType, mergeMethod, false) : null;

			// The closed generic type is built at runtime because targetType is only known through
			// reflection.
			var serializerType = typeof(Serializer<>).MakeGenericType(targetType);
			var serializer = Activator.CreateInstance(serializerType) as ISerializer;
			serializer.Initialize(seriFunc, seriReqFunc, seriRepFunc, deseriFunc, deseriReqFunc, deseriRepFunc, mergeFunc);
			typeToSerializer.Add(targetType, serializer);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		ISerializer GetSerializer(Type type)
		{
			var serializer = typeToSerializer.GetOrDefault(type);
			if (serializer != null)
				return serializer;

			Trace.Error("MessageSerializer.GetSerializer(): No such type: " + type.FullName);
			return null;
		}
	}
}
