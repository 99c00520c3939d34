using System;
using System.Text;
using System.Windows;
using System.Globalization;
using Quoter.Converters;

namespace Quoter
{
	/// <summary>
	/// This is a category with special display rules and icons
	/// </summary>
	public class ProductTreeSubscription : ProductTreeCategory
	{
		/// <summary>
		/// The raw segment is kept separately because the displayed name is converted from it.
		/// </summary>
		private string _subscriptionID;
		ProductSubscriptionNameConverter _nameConverter = new ();
		
		internal ProductTreeSubscription(String s) : base(s) { _subscriptionID = s;}	
		
		/// <summary>
		/// This hides the base Name rather than overriding it, so code typed as the base class
		/// still sees the raw segment.
		/// </summary>
		public string Name => _nameConverter.Convert(_subscriptionID, typeof(string), null, CultureInfo.InvariantCulture) as string;

	}
}
