namespace Quoter.DigitalSigning
{
    /// <summary>
    /// Interaction logic for RequestSignatureForm.xaml
    /// </summary>
    public partial class RequestSignatureForm : System.Windows.Window
    {
        public RequestSignatureForm()
        {
            // Loads the XAML-defined layout for this window.
            InitializeComponent();
        }
    }
}
