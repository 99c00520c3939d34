/*
 * Gives view models a dirty flag that RaisePropertyChanged sets for any property name except those
 * of T's public properties marked with ChangeTrackingIgnoreAttribute. The ignore set is built once
 * per closed generic type, and callers reset the flag with ClearChangedTracking or
 * SetChanged(false).
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using NLog;

namespace Quoter
{
	[AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
	public sealed class ChangeTrackingIgnoreAttribute : Attribute
	{
		public ChangeTrackingIgnoreAttribute()
		{
		}
	}
	// wrapper class for other viewmodels to be change tracked
	public abstract class ChangedTrackingViewModel<T> : ViewModel
	{
		protected bool __IsChanged = false;
		private static HashSet<string> BuildIgnoreMembers()
		{
			var ignoreMemberAttributes = new HashSet<string>();
			foreach(var prop in typeof(T)
				.GetProperties()
				.Where(p => p.GetCustomAttributes(typeof(ChangeTrackingIgnoreAttribute), true)?.Any() == true))
			{
				ignoreMemberAttributes.Add(prop.Name);
			}
			return ignoreMemberAttributes;
		}

		/// <summary>
		/// Static and initialized once per T, so the reflection over T's properties runs only once,
		/// not on every notification.
		/// </summary>
		private static readonly HashSet<string> __MembersToIgnore = BuildIgnoreMembers();
		public override void RaisePropertyChanged([CallerMemberName] string name = null)
		{
			// Ignored names still notify bindings but leave the flag untouched; a null name is not
			// in the set, so it marks the model changed.
			if(!IsChangeTrackingIgnored(name)) __IsChanged = true;
			base.RaisePropertyChanged(name);
		}

		public bool IsChangeTrackingIgnored(string name)
		{
			return ChangedTrackingViewModel<T>.__MembersToIgnore?.Contains(name) ?? false;
		}
		public bool IsChanged() { return __IsChanged; }
		public void SetChanged(bool changed = true)
		{
			__IsChanged = changed;
		}
		public void ClearChangedTracking()
		{
			__IsChanged = false;
		}
	}
}
