/*
 * Backs the price import screen: a grid of import rows, the price list to compare against and
 * write to, and the comparison type. Changing the selected list or the comparison type pushes it
 * into every row, and each row then recalculates its matches. The apply command confirms with the
 * user, writes each accepted row's values into the selected list's entries and flags the package
 * as having an unsaved import. The clear command empties the grid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

using Quoter.ProductEditing;

namespace Quoter.ImportExport.Prices
{
    public class PriceImportViewModel : Telerik.Windows.Controls.ViewModelBase
    {
		public ColumnVisibility ColumnVisibility
		{
			get { return m_ColumnVisibility; }
			set
			{
				if (m_ColumnVisibility != value)
				{
					m_ColumnVisibility = value;
					OnPropertyChanged(nameof(ColumnVisibility));
				}
			}
		}
		private ColumnVisibility m_ColumnVisibility;

		/// <summary>
		/// Raised after every row has received the new comparison type, so listeners see
		/// recalculated values.
		/// </summary>
		public event EventHandler ComparePriceTypeChanged;

        /// <summary>
        /// Rows are added before the price list is chosen so that the list's propagation reaches
        /// them. At that point the comparison type is still null, which the matches treat as base
        /// price. Setting it to Base Price afterwards propagates to every row again and raises
        /// ComparePriceTypeChanged. SingleOrDefault throws if more than one list is marked current.
        /// With no lists at all, SelectedPriceList stays null.
        /// </summary>
        public PriceImportViewModel()
		{
            m_CancelButtonText = "Cancel";
            ColumnVisibility = new ColumnVisibility(Global.RuntimeSettings.PricingOptions);
			// Fifteen blank rows, ready for entry.
			for (int i = 0; i < 15; i++)
                this.ImportItems.Add(new PriceImportItem());

            SelectedPriceList = AvailablePriceLists.SingleOrDefault(p => p.IsCurrent) ?? AvailablePriceLists.LastOrDefault();

			ComparePriceType = "Base Price";
		}

        public string ComparePriceType
        {
            get { return m_ComparePriceType; }
            set
            {
                if (m_ComparePriceType != value)
                {
                    m_ComparePriceType = value;
                    OnPropertyChanged(nameof(ComparePriceType));
                    PropagateComparePriceTypeChange();
                }
            }
        }
        private string m_ComparePriceType;

        /// <summary>
        /// Read from the package on each access rather than cached.
        /// </summary>
        public IEnumerable<qtPriceList> AvailablePriceLists { get { return Global.Package.PriceLists; } }

        public qtPriceList SelectedPriceList
        {
            get { return m_SelectedPriceList; }
            set
            {
                if (m_SelectedPriceList != value)
                {
                    m_SelectedPriceList = value;
                    OnPropertyChanged(nameof(SelectedPriceList));
                    PropogatePriceListChange();
                }
            }
        }
        private qtPriceList m_SelectedPriceList;

		public ObservableCollection<PriceImportItem> ImportItems
		{
			get { return m_ImportItems; }
			set
			{
				if (m_ImportItems != value)
				{
					m_ImportItems = value;
					OnPropertyChanged(nameof(ImportItems));
				}
			}
		}
        private ObservableCollection<PriceImportItem> m_ImportItems = new ObservableCollection<PriceImportItem>();

        #region Apply changes button
        public Telerik.Windows.Controls.DelegateCommand ApplyChangesCommand
        {
            get
            {
                if (m_ApplyChangesCommand == null)
                    m_ApplyChangesCommand = new Telerik.Windows.Controls.DelegateCommand(ApplyChangesCommand_Execute);
                return m_ApplyChangesCommand;
            }
        }
        private Telerik.Windows.Controls.DelegateCommand m_ApplyChangesCommand = null;

        /// <summary>
        /// Refuses to run without a selected list or without an accepted row. The count covers
        /// accepted rows with a non-blank part number, and each such row may cover several matching
        /// products.
        /// </summary>
        private void ApplyChangesCommand_Execute(object commandParameter)
        {
            if (this.SelectedPriceList == null)
            {
                MessageBox.Show("Please select a price list to apply these changes to from the drop down box above.", "No Price List Selected",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            var changes = this.ImportItems.Count(i => i.Accepted && !string.IsNullOrWhiteSpace(i.PartNumber));
            if (changes == 0)
            {
                MessageBox.Show("You've not marked any changes to apply. Please select from the check box column on the left.",
                    "No Changes Accepted", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Apply each granted change
            if (MessageBox.Show(
                $"Are you sure you want to apply the {changes.ToString()} price changes to the selected price list ({this.SelectedPriceList.Name})?",
                "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;

            // Each row writes into the entries its matches found in their active list, which
            // propagation keeps equal to SelectedPriceList.
            foreach(var i in this.ImportItems.Where(i => i.Accepted))
            {
                i.ApplyChange();
            }
            // Flags the package so the applied prices are known to need saving.
            Global.Package.PriceImportPendingSave = true;
            MessageBox.Show($"Price changes applied to {changes.ToString()} products.", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            // The changes are already in place, so the caption switches from Cancel to Close.
            CancelButtonText = "Close";
        }
        #endregion
        #region Clear button
        public Telerik.Windows.Controls.DelegateCommand ClearCommand
        {
            get
            {
                if (m_ClearCommand == null)
                    m_ClearCommand = new Telerik.Windows.Controls.DelegateCommand(ClearCommand_Execute);
                return m_ClearCommand;
            }
        }
        private Telerik.Windows.Controls.DelegateCommand m_ClearCommand = null;

        private void ClearCommand_Execute(object commandParameter)
        {
            // Removes every row, including the blank ones the constructor added, and sets the
            // caption back to Cancel.
            this.ImportItems.Clear();
            CancelButtonText = "Cancel";
        }
        #endregion

        public string CancelButtonText
        {
            get { return m_CancelButtonText; }
            set
            {
                if (m_CancelButtonText != value)
                {
                    m_CancelButtonText = value;
                    OnPropertyChanged(nameof(CancelButtonText));
                }
            }
        }
        private string m_CancelButtonText;

        #region Private Stuff ###########
        /// <summary>
        /// Each row also receives the current comparison type, and it recalculates even if it
        /// already held this list.
        /// </summary>
        internal void PropogatePriceListChange()
        {
            foreach (var i in ImportItems)
            {
                i.SetPriceListAndRecalc(SelectedPriceList, ComparePriceType);
            }
        }

        internal void PropagateComparePriceTypeChange()
        {
            foreach (var i in ImportItems)
            {
                i.SetComparePriceTypeAndRecalc(ComparePriceType);
            }
            this.ComparePriceTypeChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Skips rows with a blank part number, which are the same rows the apply command leaves
        /// out of its count.
        /// </summary>
        internal void AcceptAll(bool accept)
        {
            foreach(var i in ImportItems.Where(i => !string.IsNullOrWhiteSpace(i.PartNumber)))
            {
                i.Accepted = accept;
            }
        }


        #endregion
    }
}
