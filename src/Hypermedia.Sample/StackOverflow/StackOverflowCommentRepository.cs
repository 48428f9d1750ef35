using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Hypermedia.Sample.Data;

namespace Hypermedia.Sample.StackOverflow
{
    /// <summary>
    /// Provides access to <see cref="Comment"/> resource from <see cref="StackOverflow"/> repository.
    /// </summary>
    /// <remarks>
    /// This class implements <see cref="ICommentRepository"/>.
    /// </remarks>
    public class StackOverflowCommentRepository
        : StackOverflowRepository<Comment>, ICommentRepository
    {
        /// <summary>
        /// Initializes new instance of the <see cref="StackOverflowCommentRepository"/> class.
        /// </summary>
        /// <param name="comments">
        /// A sequence of comments that will be stored in repository.
        /// </param>
        public StackOverflowCommentRepository(IEnumerable<Comment> comments)
            : base(comments)
        {
        }

        /// <summary>
        /// Initializes new instance of the <see cref="StackOverflowCommentRepository"/> class
        /// with data loaded from the given file.
        /// </summary>
        /// <param name="file">
        /// XML file that resources will be loaded from it.
        /// </param>
        /// <returns>
        /// A <see cref="StackOverflowCommentRepository"/> object.
        /// </returns>
        public static StackOverflowCommentRepository FromXml(string file)
        {
            // Load reads the whole file up front, so a missing file or malformed XML throws here
            // before any repository is built.
            var document = new XmlDocument();
            document.Load(file);
            return new StackOverflowCommentRepository(FromXml(document));
        }

        /// <summary>
        /// Every row element under a comments element, at any depth, becomes one comment. The
        /// sequence stays lazy until the base constructor indexes it.
        /// </summary>
        private static IEnumerable<Comment> FromXml(XmlDocument document)
            => document
                .SelectNodes("//comments/row")
                .OfType<XmlNode>()
                .Select(FromXml);

        /// <summary>
        /// A missing attribute gives null for strings and 0 for numbers. A row whose Id is absent
        /// or not an integer makes construction throw.
        /// </summary>
        private static Comment FromXml(XmlNode node)
            => new Comment
            {
                id = node.GetString("Id"),
                PostId = node.GetInt32("PostId"),
                UserId = node.GetInt32("UserId"),
                Score = node.GetInt32("Score"),
                Text = node.GetString("Text"),
            };

        /// <inheritdoc/>
        public Task<IReadOnlyList<Comment>> GetByPostIdAsync(
            IReadOnlyList<int> postIds,
            CancellationToken cancellationToken = default)
            => Task.FromResult(
                Dictionary.Values
                    .Where(post => postIds.Contains(post.PostId))
                    .ToReadOnlyList());
    }
}
