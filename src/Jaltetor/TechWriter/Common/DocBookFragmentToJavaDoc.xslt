<?xml version="1.0" encoding="utf-8"?>
<!-- A comment block (the DocBook article that CommentBlock writes) to JavaDoc: the summary and
     remarks as HTML (the summary's first paragraph as text, the others in <p>, emphasis in <b> or <i>, lists in
     <ul> or <ol>, links as {@link}), then @param, @column, @enum, @return and @example tags. The tags are written
     unescaped, so that a JavaDoc written into XML holds them as elements. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:d="http://docbook.org/ns/docbook">
  <xsl:output method="text"/>

  <xsl:template match="/d:article">
    <xsl:apply-templates select="d:section[@*[local-name()='role'] = 'summary']"/>
    <xsl:if test="d:section[@*[local-name()='role'] = 'remarks'][node()]">
      <xsl:text>&#13;&#10;&#13;&#10;</xsl:text>
      <xsl:for-each select="d:section[@*[local-name()='role'] = 'remarks']">
        <xsl:choose>
          <xsl:when test="d:para|d:itemizedlist|d:orderedlist|d:programlisting">
            <xsl:apply-templates/>
          </xsl:when>
          <xsl:otherwise>
            <xsl:call-template name="tag"><xsl:with-param name="name" select="'p'"/></xsl:call-template>
          </xsl:otherwise>
        </xsl:choose>
      </xsl:for-each>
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

  <!-- The element of the name around the content, its tags unescaped. -->
  <xsl:template name="tag">
    <xsl:param name="name"/>
    <xsl:param name="content" select="node()"/>
    <xsl:value-of select="concat('&lt;', $name, '&gt;')" disable-output-escaping="yes"/>
    <xsl:apply-templates select="$content"/>
    <xsl:value-of select="concat('&lt;/', $name, '&gt;')" disable-output-escaping="yes"/>
  </xsl:template>

  <xsl:template match="d:section[@*[local-name()='role'] = 'summary']/d:para[1]">
    <xsl:apply-templates/>
  </xsl:template>

  <xsl:template match="d:para">
    <xsl:call-template name="tag"><xsl:with-param name="name" select="'p'"/></xsl:call-template>
  </xsl:template>

  <xsl:template match="d:emphasis[@*[local-name()='role'] = 'strong']">
    <xsl:call-template name="tag"><xsl:with-param name="name" select="'b'"/></xsl:call-template>
  </xsl:template>

  <xsl:template match="d:emphasis">
    <xsl:call-template name="tag"><xsl:with-param name="name" select="'i'"/></xsl:call-template>
  </xsl:template>

  <xsl:template match="d:itemizedlist">
    <xsl:call-template name="tag"><xsl:with-param name="name" select="'ul'"/><xsl:with-param name="content" select="d:listitem"/></xsl:call-template>
  </xsl:template>

  <xsl:template match="d:orderedlist">
    <xsl:call-template name="tag"><xsl:with-param name="name" select="'ol'"/><xsl:with-param name="content" select="d:listitem"/></xsl:call-template>
  </xsl:template>

  <xsl:template match="d:listitem">
    <xsl:call-template name="tag"><xsl:with-param name="name" select="'li'"/><xsl:with-param name="content" select="d:para/node()|node()[not(self::d:para)]"/></xsl:call-template>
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
