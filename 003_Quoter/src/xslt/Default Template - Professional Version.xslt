<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <!-- Default quote template (professional version): turns the quote XML (root Quote) into the report
       writer XML the generator publishes: quote number, client, each option's products and totals, terms. -->
  <xsl:output method="xml" indent="yes" encoding="utf-8" />
  <xsl:param name="SigningParticipants" select="0" />

  <xsl:variable name="symbol" select="/Quote/Currency/Symbol" />

  <xsl:template match="/Quote">
    <Report>
      <Section>
        <Text Content="Quotation {QuoteNumber}" />
        <Text Content="Date: {substring(Created, 1, 10)}" />
        <xsl:if test="string(Reference) != ''">
          <Text Content="Reference: {Reference}" />
        </xsl:if>
        <Text Content="Client: {Client/ClientName}" />
        <xsl:for-each select="Options/QuoteOption">
          <Text Content="Option: {Name}" />
          <xsl:for-each select="Products//Product[IncludeInQuote = 'true' and not(ShowOnQuote = 'false')]">
            <Text Content="{ProductName}    {Quantity} x {$symbol} {format-number(SalesPrice, '#,##0.00')}" />
          </xsl:for-each>
          <Text Content="Tax: {$symbol} {format-number(Summary/Tax, '#,##0.00')}" />
          <Text Content="Total: {$symbol} {format-number(Summary/Total, '#,##0.00')}" />
        </xsl:for-each>
        <xsl:if test="string(QuoteNotes) != ''">
          <Text Content="{QuoteNotes}" />
        </xsl:if>
        <Text Content="Terms and Conditions" />
        <Text Content="=Callback.package.TermsAndConditions" />
      </Section>
    </Report>
  </xsl:template>
</xsl:stylesheet>
