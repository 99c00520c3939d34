/*
 * Groups calculation messages under a name, raising change notifications through
 * ViewModel.SetValue, and hosts the XAML user control that shows them.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Quoter.QuoteView.CalcMessagesView
{
	public class CalcMessageGroup : ViewModel
	{
		public ObservableCollection<MessageViewModel> Messages { get => _Messages; set => SetValue(ref _Messages, value); }
		private ObservableCollection<MessageViewModel> _Messages = new ObservableCollection<MessageViewModel>();
		public string GroupName { get => _GroupName; set => SetValue(ref _GroupName, value); }
		private string _GroupName;
		/// <summary>
		/// Shows the name and the current message count, so "Rates" holding three messages reads
		/// "Rates (3)".
		/// </summary>
		public override string ToString()
		{
			return $"{GroupName} ({Messages.Count})";
		}
	}

	/// <summary>
	/// Interaction logic for CalcMessagesControl.xaml
	/// </summary>
	public partial class CalcMessagesControl : UserControl
	{
		public CalcMessagesControl()
		{
			InitializeComponent();
		}
	}
}
