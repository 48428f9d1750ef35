/*
 * A Data.Post with its owner and approver users and its comments attached.
 */
using System.Collections.Generic;
using Hypermedia.Sample.Resources;

namespace Hypermedia.Sample.Resources
{
    public sealed class PostResource : Data.Post
    {
        public UserResource OwnerUser { get; set; }
        public UserResource ApproverUser { get; set; }
        public IReadOnlyList<CommentResource> Comments { get; set; }
    }
}
