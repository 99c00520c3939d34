/*
 * Base class for synced records that raise PropertyChanged and mark themselves dirty and not
 * persisted when a tracked property changes. The names of TFinalClass properties that carry
 * ChangeTrackingIgnoreAttribute are collected once per closed generic type. Those names, plus
 * IsDirty, PriceToEdit and ControlEnabled, never mark the record dirty. Subclass setters use
 * SetValue or SetValueIfChanged, and HandlePropertyChanged can be subscribed to another object's
 * PropertyChanged event.
 */
using SytaBex.Models;
using DataObjects.Web;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using static Quoter.Integration.ServerSync.ServerSyncFactory;

namespace Quoter.Integration.ServerSync
{
    /// <summary>
    /// Synced record that raises property change notifications and marks itself dirty
    /// when a tracked property changes, so it can be saved to the server.
    /// </summary>
    public class NotifyingSyncedRecord<TFinalClass> : SyncedRecord, INotifyPropertyChanged
    {
        /// <summary>
        /// Each closed type TFinalClass gets its own static set, built once during type
        /// initialization.
        /// </summary>
        private static readonly HashSet<string> __MembersToIgnore = BuildIgnoreMembers();
        
        private static HashSet<string> BuildIgnoreMembers()
        {
            var ignoreMembers = new HashSet<string>();

            // The attribute is searched with inherit set to true, so an attribute on an overridden
            // base property also counts.
            foreach (PropertyInfo pi in typeof(TFinalClass).GetProperties().Where(p => p.GetCustomAttributes(typeof(ChangeTrackingIgnoreAttribute), true)?.Any() ?? false))
            {
                ignoreMembers.Add(pi.Name);
            }

            return ignoreMembers;
        }

        internal NotifyingSyncedRecord(string serverTableName) : base(serverTableName)
        {
        }

        internal void OnPropertyChanged(string name)
        {
            // OnPropertyChanged marks the record dirty and then notifies, whereas
            // RaisePropertyChanged only notifies.
            SetDirtyIfValidProperty(name);

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public void RaisePropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Sets a value, raising the INotifyPropertyChanged if needed and also marks the object as
        /// dirty so it can be saved to the server
        /// </summary>
        internal void SetValue<T>(ref T member, T newValue, [CallerMemberName] string name = null)
        {
            // Assigns and notifies every time, even when the value is equal, so setting the same
            // value again still marks the record dirty.
            member = newValue;

            RaisePropertyChanged(name);
            SetDirtyIfValidProperty(name);
        }

        internal void SetValueIfChanged<T>(ref T member, T newValue, [CallerMemberName] string name = null)
        {
            // object.Equals treats two nulls as equal and compares value types by value; when
            // nothing changes, there is no notification and no dirty flag.
            if (! Equals(member, newValue))
            {
                member = newValue;
                RaisePropertyChanged(name);
                SetDirtyIfValidProperty(name);
            }
        }

        /// <summary>
        /// Has the event-handler signature so it can be attached to another object's
        /// PropertyChanged, marking this record dirty for tracked names.
        /// </summary>
        internal void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetDirtyIfValidProperty(e.PropertyName);
        }

        private void SetDirtyIfValidProperty(string propertyName)
        {
            // A null property name never marks the record dirty. Setting Persisted to false makes
            // the next LocalSync save look this item up again.
            if (propertyName != null && propertyName != "IsDirty" && propertyName != "PriceToEdit" && propertyName != "ControlEnabled" && (__MembersToIgnore?.Contains(propertyName) != true))
            {
                IsDirty = true;
                Persisted = false;
            }
        }

        /// <summary>
        /// The field target keeps the event's delegate out of binary serialization, so subscribers
        /// are not serialized with the record.
        /// </summary>
        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
