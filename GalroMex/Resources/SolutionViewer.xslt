<?xml version="1.0" encoding="utf-8"?>
<!--
  Turns a solution topic (Solutions\<lang>\<topic>.xml, its default namespace removed by SolutionControl) into
  the page SolutionControl shows. The page's script calls the control through window.external.
  Topic: <topic xmlns="urn:GalroMex:Solution"><title/> then <para/>, <steps><step/></steps>, <image src=""/>;
  <link href="">text</link> inside a para or step opens another topic, a web page or a program.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" />

  <xsl:template match="/topic">
    <html>
      <head>
        <title><xsl:value-of select="title" /></title>
        <style type="text/css">
          body { font-family: Segoe UI, Arial, sans-serif; margin: 12px; }
          #topicNA { position: absolute; display: none; border: 1px solid gray; background: #ffffe1; padding: 4px; }
          #copyright { margin-top: 20px; font-size: 80%; color: gray; }
        </style>
        <script type="text/javascript"><![CDATA[
          function loadTopic() {
            document.body.style.fontSize = window.external.getBodyFontSize() + 'px';
            window.external.setDocTitle(document.title);
            var imgs = document.getElementsByTagName('img');
            for (var i = 0; i < imgs.length; i++) {
              imgs[i].src = window.external.getImagePath(imgs[i].getAttribute('image'));
            }
            document.getElementById('copyright').innerHTML = window.external.getResourceTrans('COMMON_Copyright');
          }
          function openLink(a) {
            var sLink = a.getAttribute('link');
            var divNA = document.getElementById('topicNA');
            if (window.external.isTopicUnAvailable(sLink)) {
              divNA.innerHTML = window.external.getResourceTrans('Maintain_TopicNA');
              divNA.style.left = window.external.getCursorX() + 'px';
              divNA.style.top = (window.external.getCursorY() + document.body.scrollTop) + 'px';
              divNA.style.display = 'block';
            } else {
              divNA.style.display = 'none';
              window.external.launchExeFile(sLink);
            }
            return false;
          }
        ]]></script>
      </head>
      <body onload="loadTopic()">
        <h2><xsl:value-of select="title" /></h2>
        <xsl:apply-templates select="*[not(self::title)]" />
        <div id="topicNA"></div>
        <div id="copyright"></div>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="para">
    <p><xsl:apply-templates /></p>
  </xsl:template>

  <xsl:template match="steps">
    <ol><xsl:apply-templates /></ol>
  </xsl:template>

  <xsl:template match="step">
    <li><xsl:apply-templates /></li>
  </xsl:template>

  <xsl:template match="image">
    <p><img image="{@src}" alt="" /></p>
  </xsl:template>

  <xsl:template match="link">
    <a href="#" link="{@href}" onclick="return openLink(this);"><xsl:apply-templates /></a>
  </xsl:template>
</xsl:stylesheet>
