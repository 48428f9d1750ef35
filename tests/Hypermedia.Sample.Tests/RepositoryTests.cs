/*
 * Tests the XML-backed comment and user repositories by writing small XML documents to temporary
 * files and loading them through FromXml. Each comment test builds a fresh repository from the
 * same three-row document, so no test depends on another. The tests cover lookups by post id and
 * by comment id, paging and filtering, rejection of duplicate ids, and reading user fields from
 * lowercase attribute names.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Hypermedia.Sample.Data;
using Hypermedia.Sample.StackOverflow;
using Xunit;

namespace Hypermedia.Sample.Tests
{
    public class RepositoryTests
    {
        /// <summary>
        /// Returns the path of a new temporary file holding the given text, because FromXml takes a
        /// file path rather than the XML itself.
        /// </summary>
        private static string WriteXml(string xml)
        {
            string path = Path.GetTempFileName();
            System.IO.File.WriteAllText(path, xml);
            return path;
        }

        /// <summary>
        /// Two of the three rows share PostId 10 and two have a Score above 1; the lookup and
        /// filter tests below rely on both facts.
        /// </summary>
        private static ICommentRepository LoadComments()
            => StackOverflowCommentRepository.FromXml(WriteXml(
                "<site><comments>" +
                "<row Id='1' PostId='10' UserId='7' Score='2' Text='first' />" +
                "<row Id='2' PostId='20' UserId='8' Score='0' Text='second' />" +
                "<row Id='3' PostId='10' UserId='9' Score='5' Text='third' />" +
                "</comments></site>"));

        [Fact]
        public async Task CommentsAreFoundByPostIds()
        {
            var comments = await LoadComments().GetByPostIdAsync(new[] { 10 });

            // The texts are sorted before comparing, so the test does not depend on the order in
            // which the repository returns matching comments.
            Assert.Equal(new[] { "first", "third" }, comments.Select(c => c.Text).OrderBy(t => t));
            Assert.All(comments, c => Assert.Equal(10, c.PostId));
        }

        [Fact]
        public async Task CommentsAreFoundByIdsInTheOrderAsked()
        {
            var repository = LoadComments();

            // Id 99 has no row. The assertion below expects it to be left out, while 3 and 1 keep
            // the order they were asked in.
            var comments = await repository.GetByIdAsync(new[] { 3, 99, 1 });
            var one = await repository.GetByIdAsync(2);
            var none = await repository.GetByIdAsync(99);

            Assert.Equal(new[] { "3", "1" }, comments.Select(c => c.id));
            Assert.Equal(8, one.UserId);
            Assert.Null(none);
        }

        [Fact]
        public async Task CommentsArePaged()
        {
            var repository = LoadComments();

            var all = await repository.GetAllAsync();
            // Skipping one of the three rows and taking one leaves exactly one comment.
            var page = await repository.GetAllAsync(skip: 1, take: 1);
            // Only rows 1 (Score 2) and 3 (Score 5) pass the predicate, and row 2 with Score 0 is
            // dropped.
            var filtered = await repository.GetAllAsync(c => c.Score > 1);

            Assert.Equal(3, all.Count);
            Assert.Single(page);
            Assert.Equal(new[] { "1", "3" }, filtered.Select(c => c.id).OrderBy(id => id));
        }

        [Fact]
        public void TwoRowsWithOneIdThrow()
        {
            // These rows sit directly under a comments root with no site wrapper. Loading two rows
            // with Id 1 is expected to throw ArgumentException.
            string path = WriteXml("<comments><row Id='1' /><row Id='1' /></comments>");

            Assert.Throws<ArgumentException>(() => StackOverflowCommentRepository.FromXml(path));
        }

        [Fact]
        public async Task UsersAreLoadedFromLowerCaseAttributes()
        {
            // These attributes are lowercase, unlike the capitalized comment attributes, and each
            // one is checked against the user property of the same name.
            IUserRepository repository = StackOverflowUserRepository.FromXml(WriteXml(
                "<users><row id='4' name='Sara' mobile='0912' email='s@example.com' password='pw' /></users>"));

            var user = await repository.GetByIdAsync(4);

            Assert.Equal("Sara", user.name);
            Assert.Equal("0912", user.mobile);
            Assert.Equal("s@example.com", user.email);
            Assert.Equal("pw", user.password);
        }
    }
}
