/*
 * Adds a drop-arrow button to the inherited auto-complete box so that suggestions can be listed
 * without typing. Once the template is applied, a star-sized column and a right-aligned arrow
 * button are added to the Grid found in the visual tree. Clicking the button focuses the box and
 * populates it with the current text.
 */
#pragma warning disable CS8600, CS8601, CS8602, CS8604, CS8618, CS8625

using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows;
using System.Windows.Controls;
using Telerik.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;

namespace Quoter
{
    public class RadSQLiteAutoCompleteDropdownBox : RadSQLiteAutoCompleteBox
    {
        public RadSQLiteAutoCompleteDropdownBox()
        {

        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var grid = HelperFunctions.GetVisualChild<Grid>(this);

            // If no Grid is found, the box works without the button.
            if (grid != null)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var anchor = MakeDropButton();
                anchor.SetValue(Grid.ColumnProperty, 0);
                anchor.HorizontalAlignment = HorizontalAlignment.Right;

                grid.Children.Add(anchor);
            }
        }

        private RadButton MakeDropButton()
        {
            // A small triangle rotated 135 degrees draws the arrow. The button is transparent and
            // not a tab stop, so Tab goes to the text instead.
            RadButton button = new RadButton()
            {
                Content = new Path
                {
                    Data = Geometry.Parse("M0,0 L4,0 L4,4 z"),
                    Fill = Brushes.Black,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Height = 5,
                    Stretch = Stretch.Fill,
                    VerticalAlignment = VerticalAlignment.Center,
                    Width = 5,
                    UseLayoutRounding = false,
                    RenderTransformOrigin = new Point(0.5, 0.5),
                    RenderTransform = new RotateTransform
                    {
                        Angle = 135
                    },

                    Margin = new Thickness(4, 1, 4, 1)
                },

                BorderBrush = Brushes.Transparent,
                Background = Brushes.Transparent,

                IsTabStop = false
            };
            button.Click += new RoutedEventHandler(button_Click);

            return button;
        }

        void button_Click(object sender, RoutedEventArgs e)
        {
            this.Focus();
            // Calls the blank-aware Populate inherited from RadSQLiteAutoCompleteBox, so an empty
            // search text lists every row.
            this.Populate(this.SearchText);
        }

    }
}
