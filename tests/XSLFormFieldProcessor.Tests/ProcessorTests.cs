/*
 * Checks the form processor that reads a qform:fields block from an XSLT stylesheet. The processor
 * turns that block into labels, groups and fields, fills values from a quote's XML, validates
 * required fields and produces a stylesheet with the values merged in. The main test uses the
 * processor in the order it needs: construct, SetQuoteXML, ValidateFields, ProcessXslt. Other
 * tests cover how form items take priority over XPath values, a missing XML declaration, and
 * malformed or form-less templates.
 */
using System.Xml;
using System.Xml.Xsl;
using XSLFormFieldProcessor;

public class ProcessorTests
{
    /// <summary>
    /// The template uses $ContactName and the other variables in its output, so the merged
    /// stylesheet must supply all four. The output comes out as values joined by '|'.
    /// </summary>
    const string Xslt = """
        <?xml version="1.0" encoding="utf-8"?>
        <xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:qform="urn:quoter-form">
          <qform:fields>
            <qform:field type="label" label="Cover page" />
            <qform:group label="Customer">
              <qform:field name="ContactName" required="true" xpath="/Quote/Client/Contact" />
              <qform:field name="ProposalFooter" type="MultilineText" default="Thanks" />
            </qform:group>
            <qform:field name="DeliveryDate" label="Delivery" type="date" required="true" />
            <qform:field name="Colour" type="Select" items="Red,Blue" />
          </qform:fields>
          <xsl:output method="text" />
          <xsl:template match="/"><xsl:value-of select="concat($ContactName, '|', $ProposalFooter, '|', $DeliveryDate, '|', $Colour)" /></xsl:template>
        </xsl:stylesheet>
        """;

    /// <summary>
    /// Contact is escaped here, so an XPath read must yield the unescaped "Jane &amp; Co".
    /// </summary>
    static string Quote(string formItems) =>
        $"<Quote><Client><Contact>Jane &amp; Co</Contact></Client><FormItems>{formItems}</FormItems></Quote>";

    [Fact]
    public void ReadsFormValidatesAndMergesQuote()
    {
        var p = new Processor(new StringReader(Xslt));

        Assert.True(p.HasFormElements);
        Assert.IsType<FormLabel>(p.Elements[0]);
        var group = Assert.IsType<FormGroup>(p.Elements[1]);
        Assert.Equal("Customer", group.Label);
        Assert.Equal(2, group.Elements.Count);
        // Fields flattens groups in document order, and the label is left out because it has no
        // name.
        Assert.Equal(new[] { "ContactName", "ProposalFooter", "DeliveryDate", "Colour" }, p.Fields.Select(f => f.Name));
        var footer = p.Fields[1];
        // With no label attribute, the label is built from the name by splitting at the capital
        // letter, and the default becomes the starting value.
        Assert.Equal(("Proposal Footer", FormFieldType.MultilineText, "Thanks"), (footer.Label, footer.FieldType, footer.Value));
        Assert.Equal((FormFieldType.Date, true), (p.Fields[2].FieldType, p.Fields[2].Required));
        // Type names match regardless of case ("date" becomes Date), and items stay as one raw
        // comma-separated string.
        Assert.Equal((FormFieldType.Select, "Red,Blue"), (p.Fields[3].FieldType, p.Fields[3].Items));

        p.SetQuoteXML(Quote(""));
        Assert.Equal("Jane & Co", p.Fields[0].Value);
        // ContactName is required but filled from XPath, so only DeliveryDate, required and still
        // empty, fails.
        var ex = Assert.Throws<XsltFormValidationException>(() => p.ValidateFields());
        Assert.Equal("DeliveryDate", Assert.Single(ex.ValidationFieldsWhichFailed).Name);

        p.SetQuoteXML(Quote("<FormItem><Name>DeliveryDate</Name><Value>2026-01-31</Value></FormItem>"));
        p.ValidateFields();

        var xslt = new XslCompiledTransform();
        xslt.Load(XmlReader.Create(new StringReader(p.ProcessXslt())));
        var output = new StringWriter();
        // The input quote has no form items, so the date in the output can only come from values
        // merged into the stylesheet. Colour has neither a default nor an item, so its output is
        // empty.
        xslt.Transform(XmlReader.Create(new StringReader(Quote(""))), null, output);
        Assert.Equal("Jane & Co|Thanks|2026-01-31|", output.ToString());
    }

    [Fact]
    public void FormItemsOverrideXPathUnlessBlank()
    {
        var p = new Processor(new StringReader(Xslt));
        p.SetQuoteXML(Quote("<FormItem><Name>ContactName</Name><Value>Bob</Value></FormItem>"
                          + "<FormItem><Name>ProposalFooter</Name><Value> </Value></FormItem>"));
        // A form item beats the XPath value, but a value of only whitespace leaves the default in
        // place.
        Assert.Equal("Bob", p.Fields[0].Value);
        Assert.Equal("Thanks", p.Fields[1].Value);
    }

    [Fact]
    public void ReadsFormWithoutXmlDeclaration()
    {
        // Slicing from the stylesheet element drops the XML declaration.
        var p = new Processor(new StringReader(Xslt[Xslt.IndexOf("<xsl:stylesheet")..]));
        Assert.Equal(new[] { "ContactName", "ProposalFooter", "DeliveryDate", "Colour" }, p.Fields.Select(f => f.Name));
    }

    [Fact]
    public void BadTemplates()
    {
        // Adding 15 covers the length of "</qform:fields>", so the whole block, closing tag
        // included, is swapped for the given fields.
        string Form(string fields) => Xslt.Replace(Xslt[Xslt.IndexOf("<qform:fields>")..(Xslt.IndexOf("</qform:fields>") + 15)], $"<qform:fields>{fields}</qform:fields>");

        // The three cases are a duplicate field name, a group without a label, and a label field
        // without label text.
        Assert.Throws<XsltFormLoadException>(() => new Processor(new StringReader(Form("<qform:field name='A' /><qform:field name='A' />"))));
        Assert.Throws<XsltFormLoadException>(() => new Processor(new StringReader(Form("<qform:group><qform:field name='A' /></qform:group>"))));
        Assert.Throws<XsltFormLoadException>(() => new Processor(new StringReader(Form("<qform:field type='Label' />"))));
        // A random GUID file name makes sure the path does not exist.
        Assert.Throws<FileNotFoundException>(() => new Processor(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xslt")));

        // no qform namespace: no form
        string plain = "<?xml version=\"1.0\"?><xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\" />";
        Assert.False(new Processor(new StringReader(plain)).HasFormElements);

        // qform declared but no fields block: the stylesheet comes back as it was
        var p = new Processor(new StringReader(plain.Replace(" />", " xmlns:qform=\"urn:quoter-form\" />")));
        Assert.False(p.HasFormElements);
        Assert.EndsWith("xmlns:qform=\"urn:quoter-form\" />", p.ProcessXslt());
    }
}
