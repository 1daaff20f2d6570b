/*
 * Declares a parameterless marker attribute that may appear once on a class or struct and is not
 * inherited by derived types.
 */
using System;
using MarkerAttributes;

namespace IntelliLock
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
	sealed class DialogBoxAttribute : Attribute
	{
		
		
		
		
		public DialogBoxAttribute()
		{
		}
	}
}
