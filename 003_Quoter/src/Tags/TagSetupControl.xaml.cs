/*
 * A WPF user control that hosts a Telerik tag grid and hands its data work to a view model. When
 * it loads outside design mode, it takes the view model from its own resources under the key "VM",
 * copies the PrivateTagsOnly property into it and starts the tag load on a background thread. Its
 * lost-focus handler commits a grid row that is still in edit mode.
 */
using SytaBex.ClientAPI;
using SytaBex.ClientAPI.Exceptions;
using SytaBex.Models;
using Prism.Commands;
using Quoter.Extensions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Quoter.Tags
{
    /// <summary>
    /// Interaction logic for TagSetupControl.xaml
    /// </summary>
    public partial class TagSetupControl : UserControl
    {
        public static readonly DependencyProperty PrivateTagsOnlyProperty = DependencyProperty.Register(
            "PrivateTagsOnly",
            typeof(bool),
            typeof(TagSetupControl),
            new FrameworkPropertyMetadata(OnPrivateChanged)
        );

        public bool PrivateTagsOnly
        {
            get { return (bool)GetValue(PrivateTagsOnlyProperty); }
            set { SetValue(PrivateTagsOnlyProperty, value); }
        }

        private static void OnPrivateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tagSetupcontrol = d as TagSetupControl;
            tagSetupcontrol.PrivateTagsOnly = e.NewValue.SafeToBool();
        }

        public TagSetupControl()
        {
            this.InitializeComponent();
            this.Loaded += TagSetupControl_Loaded;
        }

        private void TagSetupControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!this.IsInDesignMode())
            {
                var vm = this.Resources["VM"] as TagSetupControlViewModel;

                // The value is copied only here, at load time; LoadTags filters tags on it.
                vm.PrivateOnly = PrivateTagsOnly;

                // The load is not awaited, so the UI thread is not blocked; LoadTags catches its
                // own errors and reports them through ValidationError and IsValid.
                Task.Run(vm.LoadTags);

            }
        }

        private void RadGridView_LostFocus(object sender, RoutedEventArgs o)
        {
            // Focus moving away from the grid itself, or from the color editor or its pad, is
            // swallowed without committing anything.
            if (o.OriginalSource is Telerik.Windows.Controls.RadGridView ||
                o.OriginalSource is Telerik.Windows.Controls.RadColorEditor ||
                o.OriginalSource is Telerik.Windows.Controls.ColorEditor.Pad.Pad)
            {
                o.Handled = true;
                return;
            }

            var grid = o.Source as Telerik.Windows.Controls.RadGridView;

            // Only a row that is still being edited is committed. Either way the event is marked
            // handled so it does not bubble further.
            if (grid?.RowInEditMode != null)
            {
                grid.RowInEditMode.CommitEdit();

                o.Handled = true;
            }
            else
            {
                o.Handled = true;
                return;
            }

        }
    }
}
