/*
 * Abstract base for serializers that write one object to a stream and read it back. It records the
 * root type and any extra known types for subclasses to use.
 */
using System;
using System.IO;

namespace draraLix.IO
{
    public abstract class IOSerializer
    {
        /// <summary>
        /// May be null, as LegacyXmlSerializer passes when no extra types are given.
        /// </summary>
        protected readonly Type[] ExtraTypes;
    
        protected Type InstanceType
        {
            get;
            private set;
        }

        protected IOSerializer(Type instanceType, Type[] extraTypes)
        {
            InstanceType = instanceType;
            ExtraTypes = extraTypes;
        }

        public abstract void Serialize(Stream stream, object o);
        public abstract object Deserialize(Stream stream);
    }
}
