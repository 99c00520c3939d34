/*
 * Resolves "QuoteField" document fields against the mail-merge current item, a
 * MergeDataItemContainer that holds an XML node and a merge callback. A property path that
 * contains a dot is handed to the callback for its text; any other path is evaluated as XPath
 * relative to the container's node. The resulting text then goes through the field's numeric or
 * date formatting before it becomes the field result.
 */
using System;
using System.Linq;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents;
using System.Windows.Controls;
using QuoterTemplateProcessor;

namespace QuoterTemplateProcessor
{
    /// <summary>
    /// This class replaces field values with those obtained from the quote XML data.
    /// </summary>
    public class XmlMergeField : MergeField
    {
        private const string CustomFieldName = "QuoteField";

        /// <summary>
        /// Registers the field name with CodeBasedFieldFactory when the type is first used, so
        /// fields named QuoteField are created as this class.
        /// </summary>
        static XmlMergeField()
        {
            CodeBasedFieldFactory.RegisterFieldType(XmlMergeField.CustomFieldName, () => { return new XmlMergeField(); });
        }

        public override string FieldTypeName
        {
            get { return CustomFieldName; }
        }

        public override Field CreateInstance()
        {
            return new XmlMergeField() ;
        }

        private bool IsNumeric(string val)
        {
            double dTest = 0.0;
            return double.TryParse(val, out dTest);
        }

        protected override DocumentFragment GetResultFragment()
        {
            if (this.Document == null)
            {
                return null;
            }

            MergeDataItemContainer container = this.Document.MailMergeDataSource.CurrentItem as MergeDataItemContainer;
            // A current item that is missing or of another type gives empty text instead of
            // failing.
            if (container == null)
            {
                return this.CreateFragmentFromText(string.Empty);
            }

            if (!string.IsNullOrEmpty(this.GeneralFormatting))
            {
                // The general switch is parsed into picture dimensions and stored on the shared
                // container item, not on the field.
                container.PicDimensions = PictureFieldDimensions.FromText(this.GeneralFormatting);
            }

            // Dotted names such as Package.Logo go to the callback; slash paths such as User/Name
            // are looked up directly in the node.
            if (this.PropertyPath.Contains('.'))
            {
                string text = container.MergeCallback.GetText(this.PropertyPath, container.Node);
                text = ApplyFormat(text);
                return this.CreateFragmentFromText(text);
            }
            else
            {
                var node = container.Node;
                if (node == null)
                {
                    return this.CreateFragmentFromText(string.Empty);
                }
                // A path with no match falls through to empty text.
                var selectedNode = node.SelectSingleNode(this.PropertyPath);
                if (selectedNode != null)
                {
                    string result = selectedNode.InnerText == null ? string.Empty : selectedNode.InnerText; // Get inner text has undesired carriage returns
                    result = ApplyFormat(result);
                    return this.CreateFragmentFromText(result);
                }
            }

            return this.CreateFragmentFromText(string.Empty);
        }

        /// <summary>
        /// Numeric formatting wins when it is set and the value parses as a double: "N2" turns
        /// "1234.5" into "1,234.50" under en-US. If formatting as a double throws, an Int64
        /// conversion is tried, and the raw value is returned if that fails too. Date formatting
        /// applies only when numeric formatting does not, and only to text that parses as a date.
        /// Any other value comes back unchanged.
        /// </summary>
        private string ApplyFormat(string value)
        {
            string resultText;
            if (this.NumericFormatting != null && IsNumeric(value))
            {
                try
                {
                    double val = Convert.ToDouble(value);
                    resultText = val.ToString(this.NumericFormatting);
                }
                catch (Exception)
                {
                    try
                    {
                        long val = Convert.ToInt64(value);
                        resultText = val.ToString(this.NumericFormatting);
                    }
                    catch (Exception)
                    {
                        return value;
                    }
                }
            }
            else if(this.DateTimeFormatting != null)
            {
                DateTime val;
                if(DateTime.TryParse(value, out val))
                {
                    try
                    {
                        resultText = val.ToString(this.DateTimeFormatting);
                    }
                    catch (Exception)
                    {
                        return value;
                    }
                }
                else
                {
                    return value;
                }    
            }
            else
            {
                return value;
            }

            return resultText;
        }


    }
}
