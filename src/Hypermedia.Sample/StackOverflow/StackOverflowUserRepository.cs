using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Hypermedia.Sample.Data;

namespace Hypermedia.Sample.StackOverflow
{
    /// <summary>
    /// Provides access to <see cref="User"/> resource from <see cref="StackOverflow"/> repository.
    /// </summary>
    /// <remarks>
    /// This class implements <see cref="IUserRepository"/>.
    /// </remarks>
    public sealed class StackOverflowUserRepository
        : StackOverflowRepository<User>, IUserRepository
    {
        /// <summary>
        /// Initializes new instance of the <see cref="StackOverflowUserRepository"/> class.
        /// </summary>
        /// <param name="users">
        /// A sequence of users that will be stored in repository.
        /// </param>
        public StackOverflowUserRepository(IEnumerable<User> users)
            : base(users)
        {
        }

        /// <summary>
        /// Initializes new instance of the <see cref="StackOverflowUserRepository"/> class
        /// with data loaded from the given file.
        /// </summary>
        /// <param name="file">
        /// XML file that resources will be loaded from it.
        /// </param>
        /// <returns>
        /// A <see cref="StackOverflowUserRepository"/> object.
        /// </returns>
        public static StackOverflowUserRepository FromXml(string file)
        {
            // Load reads the whole file, so a missing file or malformed XML throws before
            // construction.
            var document = new XmlDocument();
            document.Load(file);
            return new StackOverflowUserRepository(FromXml(document));
        }

        /// <summary>
        /// Each row element under a users element, anywhere in the document, becomes one user. It
        /// is materialized only when the base constructor indexes it.
        /// </summary>
        private static IEnumerable<User> FromXml(XmlDocument document)
            => document
                .SelectNodes("//users/row")
                .OfType<XmlNode>()
                .Select(FromXml);

        /// <summary>
        /// These attribute names are lowercase, unlike the comment rows. An absent attribute yields
        /// null, and a row without a numeric id makes construction throw.
        /// </summary>
        private static User FromXml(XmlNode node)
            => new User
            {
				id = node.GetString("id"),
				name = node.GetString("name"),
				mobile = node.GetString("mobile"),
				email = node.GetString("email"),
				password = node.GetString("password")
            };
    }
}
