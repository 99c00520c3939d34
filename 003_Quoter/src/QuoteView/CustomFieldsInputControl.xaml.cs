using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Quoter.Extensions;

namespace Quoter.QuoteView
{
    /// <summary>
    /// Interaction logic for CustomFieldsInputControl.xaml
    /// </summary>
    public partial class CustomFieldsInputControl : UserControl
    {
        public static readonly DependencyProperty MaxFieldWidthProperty =
            DependencyProperty.Register(nameof(MaxFieldWidth), typeof(double), typeof(CustomFieldsInputControl), new PropertyMetadata(0.0));

        /// <summary>
        /// Example: a constraint of 600 with Padding.Right 20 gives 600 - 280 - 20 = 300. A
        /// constraint of 400 gives 100, which is raised to 140.
        /// </summary>
        private const double MinimumMaxWidth = 140.0;
        private const double InternalRightPadding = 280.0;

        public CustomFieldsInputControl()
        {
            InitializeComponent();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // Unbounded or NaN widths leave MaxFieldWidth unchanged, because subtracting from
            // infinity gives no usable limit.
            if (!Telerik.Windows.Diagrams.Core.Utils.IsNanOrInfinity(constraint.Width))
            {
                double width = System.Math.Max(MinimumMaxWidth, constraint.Width - InternalRightPadding - Padding.Right);
                // Set only on change, to avoid a property change and rebinding on every measure
                // pass.
                if (MaxFieldWidth != width)
                    MaxFieldWidth = width;
            }

            return base.MeasureOverride(constraint);
        }

        public double MaxFieldWidth
        {
            get => (double)GetValue(MaxFieldWidthProperty);
            set => SetValue(MaxFieldWidthProperty, value);
        }

        void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsInDesignMode())
                return; // don't load resources in design mode

            // Always clear the existing contents so that we don't get dupes.
            var fieldGroups = Resources["FieldGroups"] as CustomFieldsGroupContainer;
            // This runs even when the new DataContext is null or empty, so the old groups never
            // stay on screen.
            fieldGroups.Clear();

            // Populate the field groups.
            if (DataContext is System.Collections.Generic.IEnumerable<CustomField> fields && fields.Any())
            {
                foreach (var field in fields)
                {
                    fieldGroups.AddField(field);
                }

                // Sort the categories according to the weighted fields inside of each category
                fieldGroups.SortGroups();

                // Finally Populate the customized collection of groupings in order with sorted customfields
                fieldGroups.PopulateGroups();
            }
        }
    }
}
