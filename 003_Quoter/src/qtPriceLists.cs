/*
 * Holds the price lists, keeps a cached view of those available to the user, and chooses which
 * list to treat as current. Any change to the collection marks the cache stale, and the next read
 * rebuilds it.
 */
using Newtonsoft.Json;
using NLog;
using Quoter.Extensions;
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Serialization;

namespace Quoter
{
	public class qtPriceLists : ObservableCollection<qtPriceList>
	{
		//whenever the collection is modified, _ItemsChanged is set and this field
		//is regenerated when next needed in the property
		private ObservableCollection<qtPriceList> _AvailableToUser;
		public ObservableCollection<qtPriceList> AvailableToUser {
			get {
				// Each rebuild returns a new collection; toggling AvailableToUser on an item
				// already in the collection does not mark the cache stale.
				if(_AvailableToUser == null || _ItemsChanged) {
					_AvailableToUser = new ObservableCollection<qtPriceList>(this.Where(p => p.AvailableToUser));
					_ItemsChanged = false;
				}
				return _AvailableToUser;
			}
		}

		private bool _ItemsChanged = false;

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e) {
			_ItemsChanged = true;
			base.OnCollectionChanged(e);
			// Tells bindings to re-read the property so they get the rebuilt view.
			OnPropertyChanged(new PropertyChangedEventArgs(nameof(AvailableToUser)));
		}

		public qtPriceList Current() {
			// SingleOrDefault throws if more than one list is marked current.
			return this.SingleOrDefault(pl => pl.IsCurrent);
		}

		public qtPriceList LatestOrCurrent() {
			var item = Current();
			if(item == null) {
				// Takes the last matching list in collection order, not the latest ValidFrom.
				item = this.LastOrDefault(p => p.ValidFrom.BeginningOfDay() <= DateTime.Now);
			}
			return item;
		}

		/// <summary>
		/// Order: the current list if available to the user; the only list, whatever its
		/// availability; the available started list with the latest ValidFrom; then
		/// LatestOrCurrent, which ignores availability.
		/// </summary>
		public qtPriceList LatestOrCurrentForUser() {
			var current = Current();
			if(current != null && current.AvailableToUser) return current;
			if(Count == 1) return this.First();
			var valid = this.Where(p => p.AvailableToUser && p.ValidFrom.BeginningOfDay() <= DateTime.Now).OrderByDescending(p => p.ValidFrom).FirstOrDefault();
			if(valid != null) return valid;
			else return LatestOrCurrent();
		}

		//LC-1931 Prevent Auto generating price lists if user has no access to any
		public bool UserHasAccessToAnyPriceLists() {
			return this.Where(p => p.AvailableToUser).Any();
		}
	}
}
