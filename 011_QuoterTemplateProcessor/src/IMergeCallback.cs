/*
 * Supplies merge content: an image stream or a text value looked up by code and XML node.
 */
using System.Windows;
using System.Xml;

namespace QuoterTemplateProcessor
{
	public interface IMergeCallback
	{
		System.IO.Stream GetImage(string code, XmlNode xNode, PictureFieldDimensions dimensions);
		string GetText(string code, XmlNode xNode);
	}
}
