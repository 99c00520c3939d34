/*
 * Contract for a product part that writes into a RadDocument, with pre- and post-hooks around both
 * product processing and option processing.
 */
using System.Xml;
using Telerik.Windows.Documents.Model;

namespace QuoterTemplateProcessor.ProductParts
{
	public interface IProductDocumentPart
	{
		void Process(RadDocument doc, XmlNode xProductNode, XmlNode xQuoteNode, IMergeCallback merge);
		void PreProcess(RadDocument doc);
		void PostProcess(RadDocument doc);
		void PreOptionProcess(RadDocument doc);
		void PostOptionProcess(RadDocument doc);

	}
}
