using System;
using SytaBex.Models.CalculationMessages;

namespace Quoter.QuoteView.CalcMessagesView
{
	/// <summary>
	/// One calculation message as the messages control shows it.
	/// </summary>
	public class MessageViewModel : ViewModel
	{
		public MessageViewModel(CalculationMessage message)
		{
			Message = message;
		}

		public CalculationMessage Message { get; }

		public string Text => Message.Message;
		public string Description => Message.Description;
		public CalcMessageType MessageType => Message.MessageType;
		public DateTime TimeStamp => Message.TimeStamp;
	}
}
