<?xml version="1.0" encoding="utf-8"?>
<!-- XML documentation comments (inside <xml>) to one DocBook section whose sub-sections carry
     d:role summary, remarks, returns, example, param, column or enum (the last three with a d:title). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:d="http://docbook.org/ns/docbook">
  <xsl:output method="xml" omit-xml-declaration="yes"/>

  <xsl:template match="/xml">
    <d:section>
      <xsl:apply-templates select="*"/>
    </d:section>
  </xsl:template>

  <xsl:template match="/xml/summary|/xml/remarks|/xml/returns|/xml/example">
    <d:section d:role="{local-name()}">
      <xsl:call-template name="blocks"/>
    </d:section>
  </xsl:template>

  <xsl:template match="/xml/param|/xml/column|/xml/enum">
    <d:section d:role="{local-name()}">
      <d:title><xsl:value-of select="@name"/></d:title>
      <xsl:call-template name="blocks"/>
    </d:section>
  </xsl:template>

  <xsl:template match="/xml/*" priority="-1"/>

  <!-- Content with paragraphs, code or lists keeps them; other content becomes one paragraph. -->
  <xsl:template name="blocks">
    <xsl:choose>
      <xsl:when test="para|code|list">
        <xsl:apply-templates/>
      </xsl:when>
      <xsl:when test="normalize-space(.) != ''">
        <d:para><xsl:apply-templates/></d:para>
      </xsl:when>
    </xsl:choose>
  </xsl:template>

  <xsl:template match="para">
    <d:para><xsl:apply-templates/></d:para>
  </xsl:template>

  <xsl:template match="code">
    <d:programlisting><xsl:value-of select="."/></d:programlisting>
  </xsl:template>

  <xsl:template match="list[@type='number']">
    <d:orderedlist><xsl:apply-templates select="item"/></d:orderedlist>
  </xsl:template>

  <xsl:template match="list">
    <d:itemizedlist><xsl:apply-templates select="item"/></d:itemizedlist>
  </xsl:template>

  <xsl:template match="item">
    <d:listitem><d:para><xsl:apply-templates/></d:para></d:listitem>
  </xsl:template>

  <xsl:template match="c">
    <d:code><xsl:apply-templates/></d:code>
  </xsl:template>

  <xsl:template match="paramref|typeparamref">
    <d:code><xsl:value-of select="@name"/></d:code>
  </xsl:template>

  <xsl:template match="see[@href]|seealso[@href]">
    <d:link d:linkend="{@href}"><xsl:apply-templates/></d:link>
  </xsl:template>

  <xsl:template match="see|seealso">
    <d:code>
      <xsl:choose>
        <xsl:when test="contains(@cref, ':')"><xsl:value-of select="substring-after(@cref, ':')"/></xsl:when>
        <xsl:otherwise><xsl:value-of select="@cref"/><xsl:value-of select="@langword"/></xsl:otherwise>
      </xsl:choose>
    </d:code>
  </xsl:template>

  <xsl:template match="b">
    <d:emphasis d:role="strong"><xsl:apply-templates/></d:emphasis>
  </xsl:template>

  <xsl:template match="i">
    <d:emphasis><xsl:apply-templates/></d:emphasis>
  </xsl:template>

  <xsl:template match="br">
    <xsl:processing-instruction name="lb"/>
  </xsl:template>

  <xsl:template match="text()">
    <xsl:value-of select="translate(., '&#10;&#13;&#9;', '   ')"/>
  </xsl:template>
</xsl:stylesheet>
