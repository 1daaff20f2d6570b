/*
 * Declares a repeatable, non-inherited marker attribute usable on almost any target; its setters
 * discard values, so the three bool properties always read true and Feature always reads null.
 */
using System;
using System.Runtime.InteropServices;

namespace MarkerAttributes
{
	[ComVisible(true)]
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
	internal sealed class ScopeMarkerAttribute : Attribute
	{
		public bool ApplyToMembers
		{
			get
			{
				return true;
			}
			// The empty setter lets named arguments compile in attribute usages without changing
			// what the getter returns.
			set
			{
			}
		}

		public bool Exclude
		{
			get
			{
				return true;
			}
			set
			{
			}
		}

		public string Feature
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		public bool StripAfterObfuscation
		{
			get
			{
				return true;
			}
			set
			{
			}
		}

		public ScopeMarkerAttribute()
		{
		}
	}
}
