using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using draraLix.Linq.Expression;
using draraLix.Math;
using draraLix.Runtime.InteropServices;
using draraLix.Xml.Linq;
using Xunit;

namespace draraLix.Tests
{
    public class UtilityTests
    {
        class Sample
        {
            public string Name { get; set; }
            public int Age { get; set; }
        }

        [DllImport("libc")]
        static extern int strlen([MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string s);

        [Fact]
        public void PropertyNamesComeFromExpressions()
        {
            Assert.Equal("Name", ExpressionHelper.GetPropertyName<Sample>(s => s.Name));
            Assert.Equal("Age", ExpressionHelper.GetPropertyName<Sample>(s => s.Age));
            Assert.Throws<NotSupportedException>(() => ExpressionHelper.GetPropertyName<Sample>(s => "Name"));
        }

        [Fact]
        public void GreatestCommonDivisor()
        {
            Assert.Equal(6, Gcd.Compute(12, -18));
            Assert.Equal(5, Gcd.Compute(0, -5));
            Assert.Equal(3, Gcd.Compute(new long[] { 12, 18, 27 }));
            Assert.Equal(7, Gcd.Compute(new long[] { 7 }));
            Assert.Equal(0, Gcd.Compute(new long[0]));
        }

        [Fact]
        public void MissingElementsAndAttributesGiveDefaults()
        {
            XElement user = XElement.Parse("<user id='7'><name>Ann</name></user>");
            Assert.Equal("Ann", user.Element("name").ElementValueOrNull());
            Assert.Null(user.Element("mail").ElementValueOrNull());
            Assert.Equal("", user.Element("mail").ElementValueOrEmpty());
            Assert.Equal("7", user.AttributeValueOrNull("id"));
            Assert.Equal("", user.AttributeValueOrEmpty("role"));
            Assert.Equal("guest", user.Element("mail").AttributeValueOrDefault("role", "guest"));
        }

        [Fact]
        public void Utf8MarshalerPassesStringsToNativeCodeAndBuffersBack()
        {
            Assert.Equal(Encoding.UTF8.GetByteCount("žluťoučký kůň"), strlen("žluťoučký kůň"));

            ICustomMarshaler marshaler = UTF8Marshaler.GetInstance(null);
            var buffer = new StringBuilder(16);
            IntPtr native = marshaler.MarshalManagedToNative(buffer);
            byte[] written = Encoding.UTF8.GetBytes("čaj\0");
            Marshal.Copy(written, 0, native, written.Length);
            Assert.Equal("čaj", marshaler.MarshalNativeToManaged(native));
            Assert.Equal("čaj", buffer.ToString());
            Assert.Equal(IntPtr.Zero, marshaler.MarshalManagedToNative(null));
            Assert.Throws<MarshalDirectiveException>(() => marshaler.MarshalManagedToNative(42));
        }
    }
}
