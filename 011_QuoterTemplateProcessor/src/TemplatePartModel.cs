/*
 * Holds one editable template section: its RadDocument, its part type, and the merge fields and
 * product layouts offered for that type. The part type drives the rest. It picks which demo-quote
 * nodes supply field names and which special fields appear, and ProductParts exists only for the
 * Product type. The field lists are built lazily and cleared when the type changes. For XML
 * serialization the document travels as a XAML string through DocumentXaml, while the live
 * document and the field lists are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using System.Xml.Serialization;
using System.Xml;
using System.Windows;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.FormatProviders.Xaml;
using QuoterTemplateProcessor.ProductParts;

namespace QuoterTemplateProcessor
{
	[XmlRoot("TemplatePart")]
	public class TemplatePartModel : ViewModelBase
	{
		#region Private Fields

		private RadDocument m_Document;

		private PartType m_TemplatePartType;

		private List<MergeFieldModel> m_AvailableFields;

		private List<MergeFieldModel> m_SpecialFields;

		private List<ProductPartBase> m_ProductParts;

		#endregion Private Fields

		#region Enums

		public enum PartType
		{
			QuoteHeader = 0,

			QuoteFooter = 1,

			CoverLetter = 2,

			OptionHeader = 3,

			OptionFooter = 4,

			Product = 5,

			PaymentOption = 6,

			SubProduct = 7,

			Specifications = 8,
		}

		#endregion Enums

		#region Constructors

		public TemplatePartModel()
		{

		}

		/// <summary>
		/// The type is set before EnsureProductParts, which creates the layouts only for the
		/// Product type.
		/// </summary>
		public TemplatePartModel(PartType partType)
			: this()
		{
			TemplatePartType = partType;
            EnsureProductParts();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Fills the list once with a fresh instance of every factory part and keeps a list that is
        /// already present. Setting TemplatePartType alone does not run this.
        /// </summary>
        public void EnsureProductParts()
        {
            // Ensure Product Parts if relevant
            if (TemplatePartType == PartType.Product && m_ProductParts == null)
            {
                m_ProductParts = new List<ProductPartBase>();
                m_ProductParts.AddRange(ProductPartFactory.CreateAllParts());
            }
        }
		#endregion
		#region Properties

		[XmlIgnore]
		public RadDocument Document
		{
			get
			{
				// Created on first access, with fields shown as their results rather than their
				// codes.
				if (m_Document == null)
				{
					m_Document = new RadDocument();
					m_Document.FieldsDisplayMode = Telerik.Windows.Documents.Model.FieldDisplayMode.Result;
				}

				return m_Document;
			}

			set
			{
				// Every assigned document is switched to result display, and the change notice
				// fires only for a different instance.
				if (m_Document != value)
				{
					m_Document = value;
					m_Document.FieldsDisplayMode = Telerik.Windows.Documents.Model.FieldDisplayMode.Result;
					OnPropertyChanged("Document");
				}
			}
		}

		/// <summary>
		/// Specifies the type of the Template Part.
		/// </summary>
		public PartType TemplatePartType
		{
			get
			{
				return m_TemplatePartType;
			}
			set
			{
				// Clearing the caches makes the next read of AvailableFields or SpecialFields
				// rebuild them for the new type.
				m_TemplatePartType = value;
                // reset lists that may cache based on part types.
                m_AvailableFields = null;
                m_SpecialFields = null;
			}
		}

		[XmlIgnore]
		public List<MergeFieldModel> AvailableFields
		{
			get
			{
				if (m_AvailableFields == null)
				{
					m_AvailableFields = LoadAvailableFields();
				}

				return m_AvailableFields;
			}
			private set
			{
				m_AvailableFields = value;
			}
		}

		/// <summary>
		/// This property is based on a document available to the Template Document Designer in order to display
		/// a list of available fields. The actual field values are provided by Quote Service at the time of processing.
		/// </summary>
		private Tuple<string, string[]> BaseNodePaths
		{
			// Item1 is the base node that field paths are made relative to, and Item2 lists the
			// nodes whose direct children become fields; a type with no case gets no fields.
			get
			{
				switch (TemplatePartType)
				{
					case PartType.QuoteHeader:
					case PartType.QuoteFooter:
					case PartType.CoverLetter:
					case PartType.Specifications:
						return new Tuple<string, string[]>("/Quote", new string[] { "/Quote", "/Quote/User", "/Quote/Client" });

					case PartType.Product:
					case PartType.SubProduct:
						return new Tuple<string, string[]>("/Quote/Options/QuoteOption/Products/Product", new string[] { "/Quote/Options/QuoteOption/Products/Product" });

					case PartType.OptionHeader:
					case PartType.OptionFooter:
						return new Tuple<string, string[]>("/Quote/Options/QuoteOption", new string[] { "/Quote/Options/QuoteOption", "/Quote/Options/QuoteOption/Summary" });

					case PartType.PaymentOption:
						return new Tuple<string, string[]>("/Quote/Options/QuoteOption/PaymentOptions/PaymentOption", new string[] { "/Quote/Options/QuoteOption/PaymentOptions/PaymentOption" });

					default:
						return new Tuple<string, string[]>(string.Empty, new string[] { });
				}
			}
		}

		/// <summary>
		/// Loads the demo quote from TemplateProcessor on each call, so the cached AvailableFields
		/// avoids repeated loads.
		/// </summary>
		private List<MergeFieldModel> LoadAvailableFields()
		{
			// Load the demo quote
			var xDocument = new XmlDocument();
			var stream = TemplateProcessor.GetDemoQuoteXmlStream();
			xDocument.Load(stream);
			stream.Close();

			List<MergeFieldModel> list = new List<MergeFieldModel>();

			var nodePaths = BaseNodePaths;
			
			foreach (var nodePath in nodePaths.Item2)
			{
				// Removes the base path. For example, base "/Quote" and node "/Quote/User" give
				// the prefix "/User", so a Name child becomes "/User/Name" and, once the leading
				// slash is removed, "User/Name". For "/Quote" itself the prefix is empty and the
				// entry is just "Name".
				var prefix = nodePath.Replace(nodePaths.Item1, "");
				var xNode = xDocument.SelectSingleNode(nodePath);

				if (xNode != null)
				{
					foreach (XmlNode childNode in xNode.ChildNodes)
					{
						// Only children with zero or one child node, such as text-only elements,
						// become fields; deeper groups are left out.
						if (childNode.ChildNodes.Count <= 1)
						{
							string entryPath = prefix; 
							if (prefix.Length > 0) entryPath += "/";
							entryPath += childNode.Name;
							if (entryPath[0] == '/') entryPath = entryPath.Remove(0,1); // Remove first Slash if left there by previous if() statement to produce a relative path
							MergeFieldModel model = new MergeFieldModel
							{
								Name = entryPath,
							};
							list.Add(model);
						}
					}
				}
			}

			return list;
		}

		[XmlIgnore]
		public List<MergeFieldModel> SpecialFields
		{
			get
			{
				if (m_SpecialFields == null)
				{
					m_SpecialFields = LoadSpecialFields();
				}

				return m_SpecialFields;
			}
			private set
			{
				m_SpecialFields = value;
			}
		}

		/// <summary>
		/// Seven Package fields are always offered. Product adds Product.Image; the quote, cover
		/// letter, option and payment types add Client.Logo; SubProduct and Specifications get
		/// nothing extra.
		/// </summary>
		private List<MergeFieldModel> LoadSpecialFields()
		{
			List<MergeFieldModel> list = new List<MergeFieldModel>();

			list.Add(new MergeFieldModel { Name = "Package.Logo", SpecialType = "Image" });
			list.Add(new MergeFieldModel { Name = "Package.CompanyName" });
			list.Add(new MergeFieldModel { Name = "Package.CompanyAddress" });
			list.Add(new MergeFieldModel { Name = "Package.BankingDetails" });
			list.Add(new MergeFieldModel { Name = "Package.TermsAndConditions" });
			list.Add(new MergeFieldModel { Name = "Package.CurrentDate" });
            list.Add(new MergeFieldModel { Name = "Package.CurrentTime" });

            switch (TemplatePartType)
			{
				case PartType.Product:
					list.Add(new MergeFieldModel { Name = "Product.Image", SpecialType = "Image" });
					break;
				case PartType.QuoteHeader:
				case PartType.QuoteFooter:
				case PartType.CoverLetter:
				case PartType.OptionHeader:
				case PartType.OptionFooter:
				case PartType.PaymentOption:
					list.Add(new MergeFieldModel { Name = "Client.Logo", SpecialType = "Image" });
					break;

			}

			return list;
		}

        public List<ProductPartBase> ProductParts
		{
			get {
                // Every other part type reads null here, even if a list was stored before the type
                // changed.
                if (TemplatePartType == PartType.Product) return m_ProductParts;
                return null;
            }
			set {
                // An assignment is ignored unless the part is of the Product type.
                if (TemplatePartType == PartType.Product && m_ProductParts != value)
                {
                    m_ProductParts = value;
                    OnPropertyChanged("ProductParts");
                }
            }
		}

		/// <summary>
		/// Carries Document through XML serialization as XAML; the export is empty text when no
		/// document was ever created.
		/// </summary>
		public string DocumentXaml
		{
			get
			{
				if (m_Document != null)
				{
					var provider = new XamlFormatProvider();
					return provider.Export(m_Document);
				}
				else
				{
					return string.Empty;
				}
			}
			set
			{
				// Empty text gives a blank document. Any import failure, including a null value
				// failing at the Length check, also falls back to a blank document instead of
				// throwing.
				try
				{
					if (value.Length == 0)
						Document = new RadDocument();
					else
					{
						var provider = new XamlFormatProvider();
						Document = provider.Import(value);
					}
				}
				catch (Exception)
				{
					Document = new RadDocument();
				}
			}
		}
		#endregion
	}
}
