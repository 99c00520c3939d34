/*
 * Grid that spaces its children by binding each FrameworkElement child's Margin to the grid's
 * Padding when the grid loads, so later Padding changes reach those children.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Quoter
{
    public class PaddedGrid : Grid
	{
		public PaddedGrid()
			: base()
		{
			this.Loaded += new RoutedEventHandler(PaddedGrid_Loaded);
		}

		[System.ComponentModel.Description("The padding property."), System.ComponentModel.Category("Common Properties")]
		public Thickness Padding
		{
			get { return (Thickness)GetValue(PaddingProperty); }
			set { SetValue(PaddingProperty, value); }
		}

		public void PaddedGrid_Loaded(object sender, RoutedEventArgs args)
		{
			// Only children already present when Loaded fires receive the binding.
			foreach (UIElement child in this.Children)
			{
				if (child is FrameworkElement)
				{
					Binding binding = new Binding();
					binding.Source = this;
					binding.Path = new PropertyPath("Padding");
					BindingOperations.SetBinding(child, FrameworkElement.MarginProperty, binding);
				}
			}
		}

		public static void OnPaddingChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
		{
			// Padding is registered on PaddedGrid with a default of Thickness(0), and each change
			// triggers a layout pass.
			PaddedGrid grid = dependencyObject as PaddedGrid;
			grid.UpdateLayout();
		}

		public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding",
			typeof(Thickness), typeof(PaddedGrid), new UIPropertyMetadata(new Thickness(0),
				new PropertyChangedCallback(OnPaddingChanged)));
	}
}
