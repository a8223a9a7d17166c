<?xml version="1.0" encoding="utf-8"?>
<!--
  GenerateHtml.xslt: turns the DocBook book of a build (output.xml) into the stream of pages that
  HtmlOutput.Publish splits. Each page starts on a line of its own with <DIV class="snip">file</DIV>.
  The first, techwriter.toc, holds the <toc> that goes into every page (to $maxlevels levels);
  then come the overview ($default), the table of contents, the index and one page per database
  (part), per list of items (reference) and per item (refentry), each as <html><head><title> <body>.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
  xmlns:d="http://docbook.org/ns/docbook" exclude-result-prefixes="d">

  <xsl:output method="html" encoding="utf-8" indent="no"/>

  <xsl:param name="license" select="'full'"/>
  <xsl:param name="default" select="'index.html'"/>
  <xsl:param name="enableLinks" select="true()"/>
  <xsl:param name="maxlevels" select="1"/>
  <xsl:param name="tocText" select="'Table of Contents'"/>
  <xsl:param name="indexText" select="'Index'"/>
  <xsl:param name="overviewText" select="'Overview'"/>
  <xsl:param name="imageFolder" select="'index_files'"/>

  <xsl:key name="id" match="*[@xml:id]" use="@xml:id"/>

  <!-- the default page's name without its extension starts the names of the other pages -->
  <xsl:variable name="base">
    <xsl:choose>
      <xsl:when test="substring($default, string-length($default) - 4) = '.html'">
        <xsl:value-of select="substring($default, 1, string-length($default) - 5)"/>
      </xsl:when>
      <xsl:when test="substring($default, string-length($default) - 3) = '.htm'">
        <xsl:value-of select="substring($default, 1, string-length($default) - 4)"/>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="$default"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:variable>
  <xsl:variable name="contentsPage" select="concat($base, '_contents.html')"/>
  <xsl:variable name="indexPage" select="concat($base, '_index.html')"/>
  <xsl:variable name="bookTitle" select="(/d:book/d:preface/d:title | /d:book/d:part/d:title)[1]"/>

  <xsl:template match="/">
    <xsl:call-template name="snip">
      <xsl:with-param name="name" select="'techwriter.toc'"/>
    </xsl:call-template>
    <toc>
      <ul class="toc">
        <li><a href="{$default}"><xsl:value-of select="$overviewText"/></a></li>
        <xsl:if test="$maxlevels &gt;= 1">
          <xsl:apply-templates select="d:book/d:part" mode="toc">
            <xsl:with-param name="levels" select="$maxlevels - 1"/>
          </xsl:apply-templates>
        </xsl:if>
        <li><a href="{$contentsPage}"><xsl:value-of select="$tocText"/></a></li>
        <li><a href="{$indexPage}"><xsl:value-of select="$indexText"/></a></li>
      </ul>
    </toc>

    <xsl:call-template name="page">
      <xsl:with-param name="name" select="$default"/>
      <xsl:with-param name="title" select="$bookTitle"/>
      <xsl:with-param name="content" select="d:book/d:preface"/>
    </xsl:call-template>

    <xsl:call-template name="page">
      <xsl:with-param name="name" select="$contentsPage"/>
      <xsl:with-param name="title" select="$tocText"/>
      <xsl:with-param name="content" select="d:book"/>
    </xsl:call-template>

    <xsl:call-template name="page">
      <xsl:with-param name="name" select="$indexPage"/>
      <xsl:with-param name="title" select="$indexText"/>
      <xsl:with-param name="content" select="d:book"/>
      <xsl:with-param name="index" select="true()"/>
    </xsl:call-template>

    <xsl:for-each select="//d:part | //d:reference | //d:refentry">
      <xsl:call-template name="page">
        <xsl:with-param name="name" select="concat($base, '_', @xml:id, '.html')"/>
        <xsl:with-param name="title">
          <xsl:apply-templates select="." mode="title"/>
        </xsl:with-param>
        <xsl:with-param name="content" select="."/>
      </xsl:call-template>
    </xsl:for-each>
  </xsl:template>

  <xsl:template name="snip">
    <xsl:param name="name"/>
    <xsl:text>&#10;</xsl:text>
    <DIV class="snip"><xsl:value-of select="$name"/></DIV>
    <xsl:text>&#10;</xsl:text>
  </xsl:template>

  <xsl:template name="page">
    <xsl:param name="name"/>
    <xsl:param name="title"/>
    <xsl:param name="content"/>
    <xsl:param name="index" select="false()"/>
    <xsl:call-template name="snip">
      <xsl:with-param name="name" select="$name"/>
    </xsl:call-template>
    <html>
      <head>
        <title><xsl:value-of select="$title"/></title>
      </head>
      <body>
        <div class="page">
          <xsl:if test="$license = 'trial'">
            <xsl:attribute name="style">background-image: url('<xsl:value-of select="$imageFolder"/>/watermark.png')</xsl:attribute>
          </xsl:if>
          <h1><xsl:value-of select="$title"/></h1>
          <xsl:choose>
            <xsl:when test="$index"><xsl:apply-templates select="$content" mode="index"/></xsl:when>
            <xsl:otherwise><xsl:apply-templates select="$content" mode="page"/></xsl:otherwise>
          </xsl:choose>
          <xsl:if test="$license = 'trial'">
            <div class="trial">
              <h3>Notice</h3>
              <p>This document was created with the trial version of TechWriter.  This notice is removed once a valid license is purchased.  Visit www.vendor.example for purchase options.</p>
            </div>
          </xsl:if>
        </div>
      </body>
    </html>
  </xsl:template>

  <!-- page titles and table of contents -->

  <xsl:template match="d:part | d:reference" mode="title">
    <xsl:value-of select="d:title"/>
  </xsl:template>

  <xsl:template match="d:refentry" mode="title">
    <xsl:value-of select="d:refmeta/d:refentrytitle"/>
  </xsl:template>

  <xsl:template match="d:part | d:reference | d:refentry" mode="toc">
    <xsl:param name="levels"/>
    <li>
      <a href="{concat($base, '_', @xml:id, '.html')}">
        <xsl:choose>
          <xsl:when test="self::d:refentry"><xsl:value-of select="d:refnamediv/d:refname"/></xsl:when>
          <xsl:otherwise><xsl:value-of select="d:title"/></xsl:otherwise>
        </xsl:choose>
      </a>
      <xsl:if test="$levels &gt; 0 and (d:reference | d:refentry)">
        <ul>
          <xsl:apply-templates select="d:reference | d:refentry" mode="toc">
            <xsl:with-param name="levels" select="$levels - 1"/>
          </xsl:apply-templates>
        </ul>
      </xsl:if>
    </li>
  </xsl:template>

  <!-- the content of each kind of page -->

  <xsl:template match="d:preface" mode="page">
    <xsl:apply-templates select="*[not(self::d:title)]"/>
  </xsl:template>

  <xsl:template match="d:book" mode="page">
    <ul class="contents">
      <li><a href="{$default}"><xsl:value-of select="$overviewText"/></a></li>
      <xsl:apply-templates select="d:part" mode="toc">
        <xsl:with-param name="levels" select="3"/>
      </xsl:apply-templates>
    </ul>
  </xsl:template>

  <xsl:template match="d:book" mode="index">
    <ul class="index">
      <xsl:for-each select="//d:refentry">
        <xsl:sort select="d:refnamediv/d:refname"/>
        <li>
          <a href="{concat($base, '_', @xml:id, '.html')}"><xsl:value-of select="d:refnamediv/d:refname"/></a>
          <xsl:text> (</xsl:text>
          <xsl:value-of select="../d:title"/>
          <xsl:text>)</xsl:text>
        </li>
      </xsl:for-each>
    </ul>
  </xsl:template>

  <xsl:template match="d:part | d:reference" mode="page">
    <xsl:apply-templates select="d:partintro/*"/>
  </xsl:template>

  <xsl:template match="d:refentry" mode="page">
    <xsl:apply-templates select="d:refnamediv | d:refsection"/>
  </xsl:template>

  <!-- DocBook elements -->

  <xsl:template match="d:simplesect | d:refsection">
    <div class="section {@role}">
      <xsl:if test="d:title">
        <h3><xsl:value-of select="d:title"/></h3>
      </xsl:if>
      <xsl:apply-templates select="node()[not(self::d:title)]"/>
    </div>
  </xsl:template>

  <xsl:template match="d:refnamediv">
    <xsl:if test="d:refpurpose/node()">
      <div class="section">
        <h3><xsl:value-of select="d:refpurpose/@annotations"/></h3>
        <xsl:choose>
          <xsl:when test="d:refpurpose/*">
            <xsl:apply-templates select="d:refpurpose/node()"/>
          </xsl:when>
          <xsl:otherwise>
            <p><xsl:value-of select="d:refpurpose"/></p>
          </xsl:otherwise>
        </xsl:choose>
      </div>
    </xsl:if>
  </xsl:template>

  <xsl:template match="d:para">
    <p><xsl:apply-templates/></p>
  </xsl:template>

  <xsl:template match="d:informaltable">
    <table class="reference" cellspacing="0">
      <xsl:for-each select="d:col">
        <col width="{@width}"/>
      </xsl:for-each>
      <xsl:apply-templates select="d:thead | d:tbody"/>
    </table>
  </xsl:template>

  <xsl:template match="d:thead | d:tbody | d:tr">
    <xsl:element name="{local-name()}">
      <xsl:apply-templates/>
    </xsl:element>
  </xsl:template>

  <xsl:template match="d:th">
    <th><xsl:apply-templates/></th>
  </xsl:template>

  <xsl:template match="d:td">
    <td>
      <xsl:if test="@class = 'error'">
        <xsl:attribute name="class">error</xsl:attribute>
      </xsl:if>
      <xsl:if test="@class = 'keyIcon'">
        <img src="{$imageFolder}/PrimaryKeyScreen.gif" alt="key" class="key"/>
      </xsl:if>
      <xsl:apply-templates/>
    </td>
  </xsl:template>

  <xsl:template match="d:link">
    <xsl:variable name="target" select="key('id', @d:linkend | @linkend)"/>
    <xsl:variable name="page" select="$target/ancestor-or-self::*[self::d:part or self::d:reference or self::d:refentry][1]"/>
    <xsl:choose>
      <xsl:when test="$enableLinks and $page">
        <a href="{concat($base, '_', $page/@xml:id, '.html')}"><xsl:apply-templates/></a>
      </xsl:when>
      <xsl:otherwise>
        <xsl:apply-templates/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template match="d:simplelist">
    <xsl:choose>
      <xsl:when test="@type = 'vert' or @d:type = 'vert'">
        <ul class="simple">
          <xsl:for-each select="d:member">
            <li><xsl:apply-templates/></li>
          </xsl:for-each>
        </ul>
      </xsl:when>
      <xsl:otherwise>
        <p>
          <xsl:for-each select="d:member">
            <xsl:if test="position() &gt; 1">, </xsl:if>
            <xsl:apply-templates/>
          </xsl:for-each>
        </p>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template match="d:programlisting">
    <pre><xsl:apply-templates/></pre>
  </xsl:template>

  <xsl:template match="d:itemizedlist">
    <ul><xsl:apply-templates/></ul>
  </xsl:template>

  <xsl:template match="d:orderedlist">
    <ol><xsl:apply-templates/></ol>
  </xsl:template>

  <xsl:template match="d:listitem">
    <li><xsl:apply-templates/></li>
  </xsl:template>

  <xsl:template match="d:emphasis">
    <xsl:choose>
      <xsl:when test="@role = 'strong' or @d:role = 'strong'">
        <b><xsl:apply-templates/></b>
      </xsl:when>
      <xsl:otherwise>
        <i><xsl:apply-templates/></i>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template match="d:mediaobject">
    <xsl:variable name="image" select="(d:imageobject/d:imagedata[@role = 'screen'] | d:imageobject/d:imagedata)[1]"/>
    <img src="{$imageFolder}/{$image/@fileref}" alt=""/>
  </xsl:template>

  <xsl:template match="d:errortext">
    <span class="error"><xsl:apply-templates/></span>
  </xsl:template>

  <xsl:template match="processing-instruction('lb')">
    <br/>
  </xsl:template>

  <xsl:template match="d:title | d:info | d:titleabbrev | d:refmeta"/>

</xsl:stylesheet>
