/*
 * Adapts the framework XmlSerializer to the IOSerializer contract. Each instance builds one
 * XmlSerializer for its root type and delegates both directions to it.
 */
using System;
using System.IO;
using System.Xml;
using XS = System.Xml.Serialization;

namespace draraLix.IO
{
    public class LegacyXmlSerializer : IOSerializer
    {
        private XS.XmlSerializer _serializer;        

        public override void Serialize(Stream stream, object o)        
        {
            _serializer.Serialize(stream, o);
        }

        public override object Deserialize(Stream stream)
        {
            return _serializer.Deserialize(stream);
        }

        public LegacyXmlSerializer(Type instanceType)
            : base(instanceType, null)
        {
            // Without extra types, only the root type and the types it declares can be handled.
            // The other constructor adds known types for derived instances.
            _serializer = new XS.XmlSerializer(instanceType);
        }

        public LegacyXmlSerializer(Type instanceType, Type[] extraTypes)
            : base(instanceType, extraTypes)
        {
            _serializer = new XS.XmlSerializer(instanceType, extraTypes);
        }
    }
}
