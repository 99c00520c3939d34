using System.Xml;

namespace QuoterTemplateProcessor
{
    /// <summary>
    /// To allow the passing of the current XmlNode into the merge BindingContext and to
    /// support the use of RichTextBox AttachedProperties from code-behind, a MergeDataItem
    /// is used as a simple container that will wrap the XmlNode.
    /// </summary>
    internal class MergeDataItemContainer
    {
        internal MergeDataItemContainer(XmlNode node, IMergeCallback callback)
        {
            this.Node = node;
            this.MergeCallback = callback;
        }

        internal XmlNode Node { get; set; }

        internal IMergeCallback MergeCallback { get; set; }

        /// <summary>
        /// Only set through code not shown here; the image loader reads it for the current record
        /// and uses defaults when it is null.
        /// </summary>
        internal PictureFieldDimensions PicDimensions { get; set; }
    }
}
