<?xml version="1.0"?>
<!-- Stand-in for the phone SDK's markup compiler: writes a view's code-behind half, a field for each
     x:Name and InitializeComponent, which loads the view and finds each named element. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">
  <xsl:output method="text"/>
  <xsl:param name="uri"/>
  <xsl:template match="/*">namespace <xsl:value-of select="substring-before(@x:Class, '.')"/>
{
    public partial class <xsl:value-of select="substring-after(@x:Class, '.')"/>
    {
<xsl:for-each select="//*[@x:Name]">        internal <xsl:apply-templates select="." mode="type"/><xsl:value-of select="concat(' ', @x:Name)"/>;
</xsl:for-each>
        public void InitializeComponent()
        {
            System.Windows.Application.LoadComponent(this, new System.Uri("<xsl:value-of select="$uri"/>", System.UriKind.Relative));
<xsl:for-each select="//*[@x:Name]"><xsl:value-of select="concat('            ', @x:Name)"/> = (<xsl:apply-templates select="." mode="type"/>)FindName("<xsl:value-of select="@x:Name"/>");
</xsl:for-each>        }
    }
}
</xsl:template>
  <xsl:template match="*" mode="type">
    <xsl:choose>
      <xsl:when test="starts-with(namespace-uri(), 'clr-namespace:')">
        <xsl:value-of select="substring-before(substring-after(namespace-uri(), ':'), ';')"/>
      </xsl:when>
      <xsl:otherwise>System.Windows.Controls</xsl:otherwise>
    </xsl:choose>.<xsl:value-of select="local-name()"/>
  </xsl:template>
</xsl:stylesheet>
