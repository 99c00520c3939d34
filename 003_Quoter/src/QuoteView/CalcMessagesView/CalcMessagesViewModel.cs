using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SytaBex.Models.CalculationMessages;

namespace Quoter.QuoteView.CalcMessagesView
{
	/// <summary>
	/// The calculation messages of an option, payment option or product, grouped by their Group
	/// for the messages control. The owner calls OnSourceChanged whenever its messages change.
	/// </summary>
	public class CalcMessagesViewModel : ViewModel
	{
		public ObservableCollection<CalcMessageGroup> Groups { get => _Groups; set => SetValue(ref _Groups, value); }
		private ObservableCollection<CalcMessageGroup> _Groups = new ObservableCollection<CalcMessageGroup>();

		/// <summary>
		/// Rebuilds the groups from the messages, in the order the groups first appear. The bound
		/// collection is replaced on the UI thread.
		/// </summary>
		internal void OnSourceChanged(IEnumerable<CalculationMessage> messages)
		{
			var groups = new ObservableCollection<CalcMessageGroup>();
			foreach (var group in (messages ?? Enumerable.Empty<CalculationMessage>()).ToList().GroupBy(m => m.Group ?? string.Empty))
			{
				groups.Add(new CalcMessageGroup
				{
					GroupName = group.Key,
					Messages = new ObservableCollection<MessageViewModel>(group.Select(m => new MessageViewModel(m)))
				});
			}

			var dispatcher = Application.Current?.Dispatcher;
			if (dispatcher == null || dispatcher.CheckAccess())
				Groups = groups;
			else
				dispatcher.BeginInvoke(() => Groups = groups);
		}
	}
}
