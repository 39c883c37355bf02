/*
 * Checks that the SolutionViewer XSLT embedded in the GalroMex assembly turns a shipped solution
 * topic into an HTML page that repeats the topic's title in both its title element and an h2
 * heading.
 */
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using GalroMex;
using Xunit;

namespace Tests
{
    public class ResourceTests
    {
        /// <summary>
        /// SolutionControl's load: the shipped topic, its default namespace removed, through the
        /// transform embedded in GalroMex under the name the control reads.
        /// </summary>
        [Fact]
        public void EmbeddedSolutionViewerTurnsAShippedTopicIntoAPageWithItsTitle()
        {
            csSettings SFSettings = new csSettings();
            XmlDocument xmlFile = new XmlDocument();
            // A null resolver keeps Load from fetching any external DTD or entity that the topic
            // refers to.
            xmlFile.XmlResolver = null;
            xmlFile.Load(Path.Combine(SFSettings.getMainAppPath(), @"Solutions\en\hphcimprove.xml"));
            // Changing the attribute does not move the nodes that are already loaded out of their
            // namespace; the change only takes effect when OuterXml is parsed again below.
            xmlFile.DocumentElement.Attributes["xmlns"].Value = "";

            XslCompiledTransform xctTranslate = new XslCompiledTransform();
            Stream stream = typeof(csSettings).Assembly.GetManifestResourceStream("GalroMex.Resources.SolutionViewer.xslt");
            xctTranslate.Load(new XmlTextReader(stream));
            StringWriter swPage = new StringWriter();
            // Reading from OuterXml instead of the XmlDocument is what lets the transform see the
            // emptied xmlns.
            xctTranslate.Transform(XmlReader.Create(new StringReader(xmlFile.OuterXml)), null, swPage);

            string sTitle = xmlFile.DocumentElement["title"].InnerText;
            Assert.Contains("<title>" + sTitle + "</title>", swPage.ToString());
            Assert.Contains("<h2>" + sTitle + "</h2>", swPage.ToString());
        }
    }
}
