<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="/zprava">
    <lekarskaZprava>
      <pacient><xsl:value-of select="pacient/jmeno"/></pacient>
      <text><xsl:value-of select="nalez"/></text>
    </lekarskaZprava>
  </xsl:template>
</xsl:stylesheet>
