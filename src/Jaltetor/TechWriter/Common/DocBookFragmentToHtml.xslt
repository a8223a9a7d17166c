<?xml version="1.0" encoding="utf-8"?>
<!-- A comment block (the DocBook article that CommentBlock writes) to HTML comments:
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
    <p><xsl:apply-templates/></p>
  </xsl:template>

  <xsl:template match="d:emphasis[@*[local-name()='role'] = 'strong']">
    <b><xsl:apply-templates/></b>
  </xsl:template>

  <xsl:template match="d:emphasis">
    <i><xsl:apply-templates/></i>
  </xsl:template>

  <xsl:template match="d:code|d:literal">
    <code><xsl:apply-templates/></code>
  </xsl:template>

  <xsl:template match="d:programlisting">
    <pre><xsl:value-of select="."/></pre>
  </xsl:template>

  <xsl:template match="d:link">
    <a href="{@*[local-name()='linkend']}"><xsl:apply-templates/></a>
  </xsl:template>

  <xsl:template match="d:itemizedlist">
    <ul><xsl:apply-templates select="d:listitem"/></ul>
  </xsl:template>

  <xsl:template match="d:orderedlist">
    <ol><xsl:apply-templates select="d:listitem"/></ol>
  </xsl:template>

  <xsl:template match="d:listitem">
    <li><xsl:apply-templates select="d:para/node()|node()[not(self::d:para)]"/></li>
  </xsl:template>

  <xsl:template match="processing-instruction('lb')">
    <br/>
  </xsl:template>
</xsl:stylesheet>
