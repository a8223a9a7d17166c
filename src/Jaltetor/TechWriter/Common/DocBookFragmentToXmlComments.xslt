<?xml version="1.0" encoding="utf-8"?>
<!-- A comment block (the DocBook article that CommentBlock writes) to XML documentation comments:
     <summary>, <remarks>, <example>, <param name>, <enum name>, <column name>, <returns>. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:d="http://docbook.org/ns/docbook" exclude-result-prefixes="d">
  <xsl:output method="xml" omit-xml-declaration="yes"/>

  <xsl:template match="/d:article">
    <xsl:apply-templates select="d:section[node()]"/>
  </xsl:template>

  <xsl:template match="d:section[@*[local-name()='role'] = 'params' or @*[local-name()='role'] = 'enums' or @*[local-name()='role'] = 'columns']">
    <xsl:apply-templates select="d:section"/>
  </xsl:template>

  <xsl:template match="d:section">
    <xsl:variable name="role" select="@*[local-name()='role']"/>
    <xsl:element name="{$role}">
      <xsl:if test="d:title">
        <xsl:attribute name="name"><xsl:value-of select="d:title"/></xsl:attribute>
      </xsl:if>
      <xsl:apply-templates select="node()[not(self::d:title)]"/>
    </xsl:element>
  </xsl:template>

  <xsl:template match="d:para">
    <para><xsl:apply-templates/></para>
  </xsl:template>

  <xsl:template match="d:emphasis[@*[local-name()='role'] = 'strong']">
    <b><xsl:apply-templates/></b>
  </xsl:template>

  <xsl:template match="d:emphasis">
    <i><xsl:apply-templates/></i>
  </xsl:template>

  <xsl:template match="d:code|d:literal">
    <c><xsl:apply-templates/></c>
  </xsl:template>

  <xsl:template match="d:programlisting">
    <code><xsl:value-of select="."/></code>
  </xsl:template>

  <xsl:template match="d:link">
    <see href="{@*[local-name()='linkend']}"><xsl:apply-templates/></see>
  </xsl:template>

  <xsl:template match="d:itemizedlist">
    <list type="bullet"><xsl:apply-templates select="d:listitem"/></list>
  </xsl:template>

  <xsl:template match="d:orderedlist">
    <list type="number"><xsl:apply-templates select="d:listitem"/></list>
  </xsl:template>

  <xsl:template match="d:listitem">
    <item><xsl:apply-templates select="d:para/node()|node()[not(self::d:para)]"/></item>
  </xsl:template>

  <xsl:template match="processing-instruction('lb')">
    <br/>
  </xsl:template>
</xsl:stylesheet>
