/*
 * Shows a price right-aligned, either as an editable AutoSelectTextBox or as a read-only
 * TextBlock, chosen once by the constructor's editMode flag. Both are bound two-way to the
 * DataContext property named by BindingPath, so the caller supplies the source by setting
 * DataContext. The element is registered under a PART_ name so IsReadOnly and ChooseEditStyle can
 * find it later with FindName.
 */
namespace Quoter.PriceListUI
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Quoter.Extensions;

    /// <summary>
    /// Interaction logic for PriceEditControl.xaml
    /// </summary>
    public partial class PriceEditControl
    {
        private bool _isReadOnly;

        public string BindingPath { get; set; }

        public bool StandAlone { get; set; }

        /// <summary>
        /// Each set pushes the value to PART_TextBox at once; in view mode no text box exists and
        /// only the field changes.
        /// </summary>
        public bool IsReadOnly {
            get => _isReadOnly;
            set {
                _isReadOnly = value;
                OnReadOnlyChanged();
            }
        }

        public PriceEditControl() : this(true)
        {
        }

        public PriceEditControl(bool editMode = true)
        {
            // Set before CreateValueBinding runs, because the path is read once during
            // construction; changing BindingPath later does not rebind the element.
            BindingPath = "CostPrice";
            InitializeComponent();
            if (!this.InDesignMode()) {
                if (editMode) {
                    // create a new bound text box
                    var textBox = new AutoSelectTextBox { Name = "PART_TextBox", TextAlignment = TextAlignment.Right };
                    RegisterName(textBox.Name, textBox);
                    textBox.SetBinding(TextBox.TextProperty, CreateValueBinding());
                    if (StandAlone) {
                        textBox.Style = FindResource("StandAloneStyle") as Style;
                    }
                    PART_Grid.Children.Add(textBox);
                    ChooseEditStyle();
                }
                else {
                    var textBlock = new TextBlock { Name = "PART_TextBlock", TextAlignment = TextAlignment.Right };
                    RegisterName(textBlock.Name, textBlock);
                    textBlock.SetBinding(TextBlock.TextProperty, CreateValueBinding());
                    PART_Grid.Children.Add(textBlock);
                }
            }
        }

        /// <summary>
        /// Applies StandAloneStyle when StandAlone is true and clears the style otherwise; it can
        /// be called again after StandAlone changes.
        /// </summary>
        internal void ChooseEditStyle()
        {
            if (FindName("PART_TextBox") != null) {
                if (FindName("PART_TextBox") is AutoSelectTextBox tbox) {
                    tbox.Style = StandAlone ? TryFindResource("StandAloneStyle") as Style : null;
                }
            }
        }

        private void OnReadOnlyChanged() {
            if (FindName("PART_TextBox") is AutoSelectTextBox tbox) { tbox.IsReadOnly = _isReadOnly; }
        }

        private Binding CreateValueBinding()
        {
            // Shows two decimals, e.g. 1234.5 as 1,234.50 under an English culture; the source is
            // written only on lost focus, and conversion or setter exceptions become validation
            // errors.
            var binding = new Binding {
                StringFormat = "{0:N2}", 
                Mode = BindingMode.TwoWay, 
                NotifyOnValidationError = true,
                ValidatesOnExceptions = true, 
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
            };
            binding.Path = new PropertyPath(BindingPath);
            return binding;
        }
    }
}
