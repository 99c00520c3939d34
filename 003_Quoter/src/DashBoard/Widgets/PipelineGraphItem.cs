/*
 * Holds a numeric Value and a Category label as a view model; each setter passes its backing field
 * by reference to the base class's SetValueIfChanged, which receives the new value.
 */
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Extensions.DependencyInjection;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Telerik.Windows.Data;

namespace Quoter.DashBoard.Widgets
{
	public class PipelineGraphItem: ViewModel
	{
		private double m_Value;
		/// <summary>Gets/sets value.</summary>
		public double Value
		{
			get { return m_Value; }
			set { SetValueIfChanged(ref m_Value, value); }
		}

		private string m_Category;
		/// <summary>Gets/sets category.</summary>
		public string Category
		{
			get { return m_Category; }
			set { SetValueIfChanged(ref m_Category, value); }
		}
	}
}
