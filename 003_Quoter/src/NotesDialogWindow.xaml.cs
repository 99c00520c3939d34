/*
 * A notes-editing dialog built on a Telerik RadWindow. It exposes its header text, field label,
 * note text, length limit and line limit as dependency properties that its markup can bind to and
 * its caller can set. The OK and Cancel handlers record the outcome in DialogResult before
 * closing. On load, the window passes itself and its header text to HelperFunctions.ShowInTaskbar.
 */
using Telerik.Windows.Controls;
using System.Windows;

namespace Quoter
{
    public partial class NotesDialogWindow : RadWindow
    {
        #region Dependency Properties

        /// <summary>
        /// Defaults to "Notes" when the caller sets no header.
        /// </summary>
        public static readonly DependencyProperty HeaderContentProperty =
            DependencyProperty.Register(nameof(HeaderContent), typeof(string), typeof(NotesDialogWindow), new PropertyMetadata("Notes"));

        public string HeaderContent
        {
            get => (string)GetValue(HeaderContentProperty);
            set => SetValue(HeaderContentProperty, value);
        }

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(nameof(Label), typeof(string), typeof(NotesDialogWindow), new PropertyMetadata(string.Empty));

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public static readonly DependencyProperty NotesContentProperty =
            DependencyProperty.Register(nameof(NotesContent), typeof(string), typeof(NotesDialogWindow), new PropertyMetadata(string.Empty));

        public string NotesContent
        {
            get => (string)GetValue(NotesContentProperty);
            set => SetValue(NotesContentProperty, value);
        }

        /// <summary>
        /// Defaults to 0, while MaxLines below defaults to 10.
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.Register(nameof(MaxLength), typeof(int), typeof(NotesDialogWindow), new PropertyMetadata(0));

        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
        }

        public static readonly DependencyProperty MaxLinesProperty =
            DependencyProperty.Register(nameof(MaxLines), typeof(int), typeof(NotesDialogWindow), new PropertyMetadata(10));

        public int MaxLines
        {
            get => (int)GetValue(MaxLinesProperty);
            set => SetValue(MaxLinesProperty, value);
        }

        #endregion

        public NotesDialogWindow()
        {
            this.InitializeComponent();
        }

        private void OnCancel_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is set before Close so code that opened the dialog reads false after
            // Cancel and true after OK.
            this.DialogResult = false;
            this.Close();
        }

        private void OnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void RadWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The header goes through an interpolated string, so a non-string header passes its
            // ToString text and a null header passes an empty string.
            HelperFunctions.ShowInTaskbar(this, $"{this.Header}");
        }
    }
}
