using Quoter.Extensions;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Quoter
{
    /// <summary>
    /// Interaction logic for RejectionReason.xaml
    /// </summary>
    public partial class RejectionReason : RadWindow
    {
        /// <summary>
        /// Chosen by rejection type from the runtime settings. Decides whether the additional
        /// information must be non-blank before Save is enabled.
        /// </summary>
        private readonly bool _rejectionReasonRequired;

        public enum RejectionType
        {
            Quote,
            Lead
        }

        #region "propeties"
        /// <summary>
        /// Set before showing to prefill the dialog, and read after Save. Reason is restored only
        /// when it equals one of the listed reasons.
        /// </summary>
        public string Reason { get; set; }
        public string Description { get; set; }
        #endregion

        public RejectionReason() : this(RejectionType.Quote)
        {
        }

        public RejectionReason(RejectionType rejectionType)
        {
            InitializeComponent();

            // Do not create this as a static constructor since the Global.RuntimeSetting may not be known at that point
            _rejectionReasonRequired = rejectionType == RejectionType.Quote ? Global.RuntimeSettings.RejectionReasonRequired : Global.RuntimeSettings.LeadRejectionReasonRequired;

            //Add the dummy old value to the combo options
            comboRejectionReasons.Items.Add("--please select a reason--");

            textReasonDescription.Label = _rejectionReasonRequired ? "Additional Information (required)" : "Additional Information (optional)";

            string resourceName = rejectionType == RejectionType.Quote ? "RejectionReasons" : "LeadRejectionReasons";

            // Convert the extended rejection options to object so the combo will render correctly
            foreach (var item in RejectionReasons(resourceName))
            {
                comboRejectionReasons.Items.Add(item);
            }

            //Select the dummy value
            comboRejectionReasons.SelectedIndex = 0;
        }

        /// <summary>
        /// Yields one trimmed, non-blank reason per line of the resource. LF, CRLF and the platform
        /// newline are all accepted, so "A\r\n\r\n B \n" gives "A" and "B".
        /// </summary>
        private IEnumerable<object> RejectionReasons(string resourceName)
        {
            // Read "Rejection Reasons.txt or "Rejection Reasons.txt.mc" from file system dependent on the package type - Local has MC, System does not
            var reasons = Global.Package.GetResourceText(resourceName, qtPackageResource.PackageResouceType.System);

            // Use carat-pipe which will never appear in the rejection reason, convert to that - some tools like grep will keep the crlf at the end of each line and that's not helpful
            reasons = reasons.Replace(Environment.NewLine, "^|")
                             .Replace("\r\n", "^|")
                             .Replace("\n", "^|"); // Just to protect against an external editor saving the file as flat Unix or make-sure empty text file is properly closed;
            var rawReasons = reasons.Split(new[] { "^|" }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var item in rawReasons)
            {
                var itemText = item.Trim();

                if (!itemText.IsNullOrWhiteSpace())
                {
                    yield return itemText;
                }
            }
        }


        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }


        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            // Save is enabled only when an item after the placeholder is selected, so a reason
            // string is present here.
            Reason = comboRejectionReasons.SelectedValue.ToString();
            Description = textReasonDescription.Text;
            Close();
        }

        private void RadWindow_Loaded(object sender, RoutedEventArgs e)
        {
            textReasonDescription.Text = Description;
            // If Reason is not a listed item, the placeholder stays selected and Save stays
            // disabled.
            if (comboRejectionReasons.Items.Contains(Reason)) comboRejectionReasons.SelectedValue = Reason;
            EnableDisableOKButton();
        }
        private void comboRejectionReasons_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            EnableDisableOKButton();
        }

        private void textReasonDescription_TextChanged(object sender, TextChangedEventArgs e)
        {
            EnableDisableOKButton();
        }

        /// <summary>
        /// Rule for Save: a real reason must be selected, since index 0 is the placeholder. When
        /// the settings require it, the additional information must also be non-blank.
        /// </summary>
        private void EnableDisableOKButton()
        {
            //If the Description is required, but the description is an empty string, disabled the OK button.
            if ((_rejectionReasonRequired && string.IsNullOrWhiteSpace(textReasonDescription.Text)) ||
                comboRejectionReasons.SelectedIndex == 0)  //If the default value is selecte, disable the OK button
            {
                btnSave.IsEnabled = false;
            }
            else
            {
                btnSave.IsEnabled = true;
            }
        }
    }
}
