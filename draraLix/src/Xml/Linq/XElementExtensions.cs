using System;
using System.Xml.Linq;

namespace draraLix.Xml.Linq
{
	/// <summary>
	/// Provides extension methods for easy access to attribute and element names, corresponding to the
	/// same methodology used by Silverlight.
	/// </summary>
	public static class XElementExtensions
	{
		/// <summary>
		/// Returns a <see cref="string"/> representing the element value of the given <see cref="XElement"/> object,
		/// or, if the given element is <c>null</c> or unspecified, a default value is returned.
		/// </summary>
		/// <param name="element">The <see cref="XElement"/> object to retrieve the value from.</param>
		/// <param name="defaultValue">The default value if there is no element.</param>
		/// <returns>A string representing the ElementValue within the specified <see cref="XElement">element</see>,
		/// if specified, or <paramref name="defaultValue">defaultValue</paramref>.</returns>
		public static string ElementValueOrDefault(this XElement element, string defaultValue)
		{
			// A present but empty element returns its Value, an empty string, not defaultValue.
			// Value also concatenates the text of all descendants.
			return element != null ? element.Value : defaultValue;
		}

		/// <summary>
		/// Returns the value of the attribute with the specified name, or the default value if the attribute
		/// does not exist in the specified element.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="attributeName">Name of the attribute.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <returns><paramref name="defaultValue">DefaultValue</paramref> if
		/// <paramref name="element">element</paramref> is <c>null</c> or has no attribute with
		/// the specified name, or the value of the specified attribute.  Empty attribute values are
		/// returned as <see cref="string.Empty"/>.</returns>
		public static string AttributeValueOrDefault(this XElement element, string attributeName, string defaultValue)
		{
			// The null check lets calls chain on Element(...) results that may be null.
			if(element == null) return defaultValue;
			// The string converts implicitly to an XName with no namespace, so a namespaced
			// attribute is found only by its "{namespace}local" form.
			XAttribute attribute = element.Attribute(attributeName);
			// An attribute that is present with an empty value returns an empty string, not
			// defaultValue.
			return attribute != null ? attribute.Value : defaultValue;
		}

		/// <summary>
		/// Returns the element value within the specified element, or an empty string if
		/// <paramref name="element"/> is <c>null</c> or the there is no element value.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <returns>An empty string if the element is null or the element has no value; the element value
		/// otherwise.</returns>
		public static string ElementValueOrEmpty(this XElement element)
		{
			// This never returns null, so missing and empty elements look the same.
			return ElementValueOrDefault(element, string.Empty);
		}

		/// <summary>
		/// Returns the element value within the specified element, or null if the element
		/// does not exist.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <returns><c>null</c> if the element is null; the element value
		/// otherwise.</returns>
		public static string ElementValueOrNull(this XElement element)
		{
			// This keeps a missing element (null) apart from one that is present but empty ("").
			return ElementValueOrDefault(element, null);
		}

		/// <summary>
		/// Returns the value of the attribute with the specified name, or empty string if the attribute
		/// does not exist in the specified element.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="attributeName">Name of the attribute.</param>
		/// <returns><c>String.Empty</c> if <see cref="XElement">element</see> is <c>null</c> or has no attribute with
		/// the specified name, or the value of the specified attribute.  Empty attribute values are
		/// returned as <see cref="string.Empty"/>.</returns>
		public static string AttributeValueOrEmpty(this XElement element, string attributeName)
		{
			// This never returns null; a missing attribute and an empty one both give an empty
			// string.
			return AttributeValueOrDefault(element, attributeName, string.Empty);
		}

		/// <summary>
		/// Returns the value of the attribute with the specified name, or null if the attribute
		/// does not exist in the specified element.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="attributeName">Name of the attribute.</param>
		/// <returns><c>null</c> if <see cref="XElement">element</see> is <c>null</c> or has no attribute with
		/// the specified name, or the value of the specified attribute.  Empty attribute values are
		/// returned as <see cref="string.Empty"/>.</returns>
		public static string AttributeValueOrNull(this XElement element, string attributeName)
		{
			// This returns null only when the element or the attribute is missing.
			return AttributeValueOrDefault(element, attributeName, null);
		}

		
	}
}
