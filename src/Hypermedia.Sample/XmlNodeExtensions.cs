using System;
using System.Xml;

namespace Hypermedia.Sample
{
    /// <summary>
    /// Provides extension methods for <see cref="XmlNode"/>.
    /// </summary>
    public static class XmlNodeExtensions
    {
        /// <summary>
        /// Gets a value of the name-specified attribute for the node as string.
        /// Returns the given <c>defaultValue</c> when attribute does not specified.
        /// </summary>
        /// <param name="node">
        /// The node to get an attribute from.
        /// </param>
        /// <param name="name">
        /// The name of the attribute of type <see cref="string"/>.
        /// </param>
        /// <param name="defaultValue">
        /// The default value to return, if attribute does not specified.
        /// </param>
        /// <returns>
        /// Value of the attribute.  Returns the given <c>defaultValue</c> when
        /// attribute does not specified.
        /// </returns>
        public static string GetString(this XmlNode node, string name, string defaultValue = null)
            => (node ?? throw new ArgumentNullException(nameof(node))).Attributes[name] == null
                ? defaultValue
                : node.Attributes[name].InnerText;

        /// <summary>
        /// Gets a value of the name-specified attribute for the node as <see cref="int"/>.
        /// Returns the given <c>defaultValue</c> when attribute does not specified.
        /// </summary>
        /// <param name="node">
        /// The node to get an attribute from.
        /// </param>
        /// <param name="name">
        /// The name of the attribute of type <see cref="string"/>.
        /// </param>
        /// <param name="defaultValue">
        /// The default value to return, if attribute does not specified.
        /// </param>
        /// <returns>
        /// Value of the attribute.  Returns the given <c>defaultValue</c> when
        /// attribute does not specified.
        /// </returns>
        public static int GetInt32(this XmlNode node, string name, int defaultValue = default)
            => (node ?? throw new ArgumentNullException(nameof(node))).Attributes[name] == null
                ? defaultValue
                : int.Parse(node.Attributes[name].InnerText);

        /// <summary>
        /// Gets a value of the name-specified attribute for the node as <see cref="DateTimeOffset"/>.
        /// Returns the given <c>defaultValue</c> when attribute does not specified.
        /// </summary>
        /// <param name="node">
        /// The node to get an attribute from.
        /// </param>
        /// <param name="name">
        /// The name of the attribute of type <see cref="string"/>.
        /// </param>
        /// <param name="defaultValue">
        /// The default value to return, if attribute does not specified.
        /// </param>
        /// <returns>
        /// Value of the attribute.  Returns the given <c>defaultValue</c> when attribute
        /// does not specified.
        /// </returns>
        public static DateTimeOffset GetDateTimeOffset(this XmlNode node, string name, DateTimeOffset defaultValue = default)
            => (node ?? throw new ArgumentNullException(nameof(node))).Attributes[name] == null
                ? defaultValue
                : DateTimeOffset.Parse(node.Attributes[name].InnerText);
    }
}
