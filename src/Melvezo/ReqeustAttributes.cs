/*
 * Attributes that tag methods, fields or properties with a request direction; each subclass fixes
 * the direction in its constructor, so users only pick the attribute.
 */
using System;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	/// <summary>
	/// No AllowMultiple or Inherited values are given, so the defaults apply: one per member, and
	/// inherited.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Property)]
	public class RequestDirectionAttribute : Attribute
	{
		/// <summary>
		/// A public field, so the direction can still be changed after construction.
		/// </summary>
		public RequestDirection Direction;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public RequestDirectionAttribute (RequestDirection direction)
		{
			Direction = direction;
		}
	}
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Property)]
	public class RequestAttribute : RequestDirectionAttribute
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public RequestAttribute () : base(RequestDirection.Request)
		{
		}
	}
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Property)]
	public class ReplyAttribute : RequestDirectionAttribute
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ReplyAttribute () : base(RequestDirection.Reply)
		{
		}
	}
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Property)]
	public class RequestReplyAttribute : RequestDirectionAttribute
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public RequestReplyAttribute () : base(RequestDirection.Both)
		{
		}
	}
	/// <summary>
	/// Sets the same Reply direction as ReplyAttribute, so code that reads only Direction treats
	/// the two alike.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Property)]
	public class QueryReplyAttribute : RequestDirectionAttribute
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public QueryReplyAttribute () : base(RequestDirection.Reply)
		{
		}
	}
}
