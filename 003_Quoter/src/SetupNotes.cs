using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.SyntaxEditor.Core.Text;
using Telerik.Windows.Controls.SyntaxEditor.Taggers;
using Telerik.Windows.SyntaxEditor.Core.Tagging;
using Telerik.Windows.Media.Imaging;

namespace Quoter
{
    /** **********************************************************************************************
     * <summary>
     * 		This window shows the Setup Notes as a Markdown preview and lets them be edited.  </summary>
     * **********************************************************************************************
     */ 
    public partial class SetupNotes : RadWindow
    {
        /** ********************************************************************************************* 
         * 		Loads the Setup Notes from the package resources and shows the Markdown preview.
         * ************************************************************************************************
         */ 
        public SetupNotes()
        {
            InitializeComponent();
            // The editor document holds the notes text; the Markdown preview is always built from
            // it.
            textContent.Document = new TextDocument(Global.Package.GetResourceText("SetupNotes", qtPackageResource.PackageResouceType.System));
            // Removes the editor's default left margin elements.
            textContent.Margins.ScrollableLeft.Clear();
            ShowMarkdownPreview();
        }
        /** ********************************************************************************************* 
        * 		Shows the given content as plain text with bracket folding and the given header.
        * ************************************************************************************************
        */ 
        public SetupNotes(string header, string content)
        {
            InitializeComponent();
            Header = header;
            textContent.Document = new TextDocument(content);

            // Bracket folding is registered only here; the Setup Notes constructor has no folding.
            this.textContent.TaggersRegistry.RegisterTagger<FoldingRegionTag>(new BracketFoldingTagger(this.textContent));
            markdownContent.Visibility = Visibility.Collapsed;
            textContent.Visibility = Visibility.Visible;
            // Edit is hidden so this mode stays plain text and cannot switch to a Markdown
            // preview.
            btnEdit.Visibility = Visibility.Collapsed;
        }
        /** *******************************************************************************************
         * 		This private routine will run when the Edit/Done button is pressed
         *			Toggles the Markdown document preview with the normal text content.
         * ********************************************************************************************
         */
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Whether the editor is visible decides which mode is active, so both modes must keep
            // setting visibility as below.
            if (textContent.Visibility == Visibility.Visible)
            {
                ShowMarkdownPreview();
            }
            else
            {
                markdownContent.Visibility = Visibility.Collapsed;
                textContent.Visibility = Visibility.Visible;
                btnEdit.Text = "Done";
                textContent.Focus();
            }
        }

        void ShowMarkdownPreview()
        {
            // The preview is rebuilt from the editor's current text each time, so edits made in
            // text mode appear in it.
            markdownContent.Markdown = textContent.Document.CurrentSnapshot.GetText();
            textContent.Visibility = Visibility.Collapsed;
            markdownContent.Visibility = Visibility.Visible;
            btnEdit.Text = "Edit";
        }
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult true tells the caller the window was closed with OK.
            DialogResult = true;
            Close();
        }
    }
}
