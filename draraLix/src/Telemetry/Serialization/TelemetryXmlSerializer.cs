using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using draraLix.Telemetry.Nodes;

namespace draraLix.Telemetry.Serialization
{
  /// <summary>
  /// Serializes telemetry tree to XML document.
  /// </summary>
  internal class TelemetryXmlSerializer
  {

    private const string TelemetryNamespace = "http://schemas.example/telemetry/2010";

    /// <summary>
    /// Generates XML document of all telemetry nodes and stores it in the specified stream.
    /// </summary>
    /// <param name="stream">The stream.</param>
    /// <param name="node">The node.</param>
    public void Serialize(Stream stream, ITelemetryNode node)
    {
      // Default settings: UTF-8 output without indentation.
      XmlWriterSettings settings = new XmlWriterSettings();
      XmlWriter w = XmlWriter.Create(stream, settings);
      w.WriteStartDocument();
      w.WriteStartElement("telemetry", TelemetryNamespace);
      // The xsd and xsi prefixes are declared once on the document element, so node elements can
      // use XSD types without redeclaring them.
      w.WriteAttributeString("xmlns", "xsd", null, XmlSchema.Namespace);
      w.WriteAttributeString("xmlns", "xsi", null, XmlSchema.InstanceNamespace);
      // A null or non-serializable node yields an empty telemetry element.
      IXmlSerializable ixs = node as IXmlSerializable;
      if (ixs != null)
        ixs.WriteXml(w);
      w.WriteEndElement();
      w.WriteEndDocument();
      // Close flushes the writer; with default settings the stream stays open for the caller.
      w.Close();
    }

  }
}
