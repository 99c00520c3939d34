<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <!-- Default quote template (email version): a short summary of the quote XML (root Quote) as report
       writer XML: quote number, client, and each option's products and total. -->
  <xsl:output method="xml" indent="yes" encoding="utf-8" />
  <xsl:param name="SigningParticipants" select="0" />

  <xsl:variable name="symbol" select="/Quote/Currency/Symbol" />

  <xsl:template match="/Quote">
    <Report>
      <Section>
        <Text Content="Quote {QuoteNumber} for {Client/ClientName}" />
        <xsl:for-each select="Options/QuoteOption">
          <Text Content="{Name}: {$symbol} {format-number(Summary/Total, '#,##0.00')}" />
          <xsl:for-each select="Products//Product[IncludeInQuote = 'true' and not(ShowOnQuote = 'false')]">
            <Text Content="- {ProductName} ({Quantity}): {$symbol} {format-number(SalesPrice, '#,##0.00')}" />
          </xsl:for-each>
        </xsl:for-each>
      </Section>
    </Report>
  </xsl:template>
</xsl:stylesheet>
