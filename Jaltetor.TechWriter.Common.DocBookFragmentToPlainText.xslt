<?xml version="1.0" encoding="utf-8"?>
<!-- A comment block (the DocBook article that CommentBlock writes) to plain text: paragraphs
     apart by a blank line, line breaks as new lines, the other parts after the summary as
     "name: text" lines. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:d="http://docbook.org/ns/docbook">
  <xsl:output method="text"/>

  <xsl:template match="/d:article">
    <xsl:for-each select="d:section[node()]">
      <xsl:if test="position() &gt; 1"><xsl:text>&#13;&#10;&#13;&#10;</xsl:text></xsl:if>
      <xsl:apply-templates select="."/>
    </xsl:for-each>
  </xsl:template>

  <xsl:template match="d:section">
    <xsl:if test="d:title">
      <xsl:value-of select="d:title"/>
      <xsl:text>: </xsl:text>
    </xsl:if>
    <xsl:for-each select="node()[not(self::d:title)]">
      <xsl:if test="self::d:section and position() &gt; 1"><xsl:text>&#13;&#10;</xsl:text></xsl:if>
      <xsl:apply-templates select="."/>
    </xsl:for-each>
  </xsl:template>

  <xsl:template match="d:para|d:programlisting|d:itemizedlist|d:orderedlist">
    <xsl:if test="preceding-sibling::*[not(self::d:title)]"><xsl:text>&#13;&#10;&#13;&#10;</xsl:text></xsl:if>
    <xsl:apply-templates/>
  </xsl:template>

  <xsl:template match="d:listitem">
    <xsl:if test="preceding-sibling::d:listitem"><xsl:text>&#13;&#10;</xsl:text></xsl:if>
    <xsl:text>- </xsl:text>
    <xsl:value-of select="normalize-space(.)"/>
  </xsl:template>

  <xsl:template match="processing-instruction('lb')">
    <xsl:text>&#13;&#10;</xsl:text>
  </xsl:template>
</xsl:stylesheet>
