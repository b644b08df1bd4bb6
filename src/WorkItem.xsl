<?xml version="1.0" encoding="utf-8"?>
<!-- Turns the work item document written by WorkItemHtmlGenerator.GenerateWiXml into one HTML page. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes" />

  <xsl:template match="/WorkItem">
    <html>
      <head>
        <title><xsl:value-of select="Classification/System.Title" /></title>
      </head>
      <body>
        <h1>
          <xsl:value-of select="Classification/System.WorkItemType" />
          <xsl:text> </xsl:text>
          <xsl:value-of select="Classification/System.Id" />
          <xsl:text>: </xsl:text>
          <xsl:value-of select="Classification/System.Title" />
        </h1>
        <table>
          <tr><td>Area Path</td><td><xsl:value-of select="Classification/System.AreaPath" /></td></tr>
          <tr><td>Iteration Path</td><td><xsl:value-of select="Classification/System.IterationPath" /></td></tr>
          <xsl:for-each select="RevisionFields/Field">
            <tr>
              <td><xsl:value-of select="@Name" /></td>
              <td><xsl:value-of select="Value" disable-output-escaping="yes" /></td>
            </tr>
          </xsl:for-each>
        </table>

        <h2>Description</h2>
        <p><xsl:value-of select="Description/Text" disable-output-escaping="yes" /></p>

        <h2>History</h2>
        <xsl:for-each select="Discussion/Entry">
          <p>
            <b><xsl:value-of select="ChangedBy" /></b>
            <xsl:text> </xsl:text>
            <i><xsl:value-of select="AddedDate" /></i>
            <br />
            <xsl:value-of select="Words" disable-output-escaping="yes" />
          </p>
        </xsl:for-each>

        <h2>Links</h2>
        <table>
          <xsl:for-each select="References/RelatedLinks/Related | References/HyperLinks/Hyperlink">
            <tr>
              <td><xsl:value-of select="local-name()" /></td>
              <xsl:for-each select="*">
                <td><xsl:value-of select="local-name()" /></td>
                <td><xsl:value-of select="." disable-output-escaping="yes" /></td>
              </xsl:for-each>
            </tr>
          </xsl:for-each>
        </table>

        <h2>External Links</h2>
        <table>
          <xsl:for-each select="References/ExternalLinks/ExternalLink">
            <tr>
              <td><xsl:value-of select="Artifact" /></td>
              <td><xsl:value-of select="Description" /></td>
              <td><a href="{Url}"><xsl:value-of select="Url" /></a></td>
              <td><xsl:value-of select="Comment" disable-output-escaping="yes" /></td>
            </tr>
          </xsl:for-each>
        </table>

        <h2>Attachments</h2>
        <table>
          <xsl:for-each select="References/Attachments/Attachment">
            <tr>
              <td><xsl:value-of select="FileName" disable-output-escaping="yes" /></td>
              <td><xsl:value-of select="Size" /> KB</td>
              <td><xsl:value-of select="Comment" disable-output-escaping="yes" /></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
