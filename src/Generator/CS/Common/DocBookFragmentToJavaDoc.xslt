<?xml version="1.0" encoding="utf-8"?>
<!-- A comment block (the DocBook article that CommentBlock writes) to JavaDoc: the summary and
     remarks as text (paragraphs apart by a blank line), then @param, @column, @enum, @return and @example tags. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:d="http://docbook.org/ns/docbook">
  <xsl:output method="text"/>

  <xsl:template match="/d:article">
    <xsl:apply-templates select="d:section[@*[local-name()='role'] = 'summary']"/>
    <xsl:if test="d:section[@*[local-name()='role'] = 'remarks'][node()]">
      <xsl:text>&#13;&#10;&#13;&#10;</xsl:text>
      <xsl:apply-templates select="d:section[@*[local-name()='role'] = 'remarks']"/>
    </xsl:if>
    <xsl:for-each select="d:section/d:section">
      <xsl:text>&#13;&#10;@</xsl:text>
      <xsl:value-of select="@*[local-name()='role']"/>
      <xsl:text> </xsl:text>
      <xsl:if test="contains(d:title, ' ')">[</xsl:if>
      <xsl:value-of select="d:title"/>
      <xsl:if test="contains(d:title, ' ')">]</xsl:if>
      <xsl:text> </xsl:text>
      <xsl:apply-templates select="node()[not(self::d:title)]"/>
    </xsl:for-each>
    <xsl:for-each select="d:section[@*[local-name()='role'] = 'returns']">
      <xsl:text>&#13;&#10;@return </xsl:text>
      <xsl:apply-templates/>
    </xsl:for-each>
    <xsl:for-each select="d:section[@*[local-name()='role'] = 'example']">
      <xsl:text>&#13;&#10;@example </xsl:text>
      <xsl:apply-templates/>
    </xsl:for-each>
  </xsl:template>

  <xsl:template match="d:para">
    <xsl:if test="preceding-sibling::d:para"><xsl:text>&#13;&#10;&#13;&#10;</xsl:text></xsl:if>
    <xsl:apply-templates/>
  </xsl:template>

  <xsl:template match="d:link">
    <xsl:text>{@link </xsl:text>
    <xsl:value-of select="@*[local-name()='linkend']"/>
    <xsl:text> </xsl:text>
    <xsl:apply-templates/>
    <xsl:text>}</xsl:text>
  </xsl:template>

  <xsl:template match="processing-instruction('lb')">
    <xsl:text>&#13;&#10;</xsl:text>
  </xsl:template>
</xsl:stylesheet>
