<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" omit-xml-declaration="yes" indent="no"/>
  <xsl:template match="item">
    <html>
      <head><link rel="stylesheet" type="text/css" href="$ng:installpath$ngstyles.css"/></head>
      <body>
        <div class="title"><a href="{link}"><xsl:value-of select="title"/></a></div>
        <div class="meta"><xsl:value-of select="author"/><xsl:text> </xsl:text><xsl:value-of select="date"/></div>
        <hr/>
        <p><b>$ng:getfullcontenterror$</b></p>
        <p>$ng:servererror$</p>
        <p><a href="{link}"><xsl:value-of select="link"/></a></p>
        <div>$ng:description$</div>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
