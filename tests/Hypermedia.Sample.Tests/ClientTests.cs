/*
 * Tests the sample client against a local fake server. Each test sets the server's canned Answer,
 * calls one client method, then checks two things: what the server recorded (request line, form
 * body, Authorization header) and how the client copied the reply into its resource objects. xUnit
 * builds a new ClientTests instance for every test and disposes it afterwards, so each test gets
 * its own TestServer and none sees another's recorded request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Hypermedia.Sample.Client;
using Hypermedia.Sample.Data;
using Hypermedia.Sample.Resources;
using Xunit;

namespace Hypermedia.Sample.Tests
{
    public class ClientTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();

        public void Dispose() => _server.Dispose();

        /// <summary>
        /// The products carry nothing but ids, and the asserted bodies show that the ids are all
        /// the client sends for an order.
        /// </summary>
        private static OrderResource OrderOf(params string[] productIds)
            => new OrderResource { products = productIds.Select(id => new ProductResource { id = id }).ToList() };

        [Fact]
        public async Task OrderTakesTheServersIdAndTotals()
        {
            var client = new HypermediaSampleClient(_server.Url, "token-1");
            var order = OrderOf("1", "2");
            _server.Answer = request => (200, "{\"id\":\"9\",\"status\":\"in_progress\",\"sum_price\":2,\"base_price\":3500,\"discount_price\":500,\"final_price\":3000,\"final_priced\":2.5}");

            // CreateAsync fills the passed order in place from the reply, so the asserts read the
            // same object: the id becomes the server's "9" and the totals are copied over.
            await client.CreateAsync(order);

            Assert.Equal("POST /v1/orders", _server.LastRequest);
            // The ids are joined with a comma and form-encoded, so "1,2" travels as 1%2C2.
            Assert.Equal("product_ids=1%2C2", _server.LastBody);
            Assert.Equal("Bearer token-1", _server.LastAuthorization);
            Assert.Equal("9", order.id);
            Assert.Equal(3000, order.final_price);
            Assert.Equal(500, order.discount_price);
            Assert.Equal(2.5f, order.final_priced);

            order.products.RemoveAt(0);
            // This reply has no discount_price, and the assert below expects 0. So the earlier 500
            // is not carried over from the first reply.
            _server.Answer = request => (200, "{\"id\":\"9\",\"status\":\"in_progress\",\"sum_price\":1,\"base_price\":1000,\"final_price\":1000}");
            var reply = await client.UpdateAsync(order);

            Assert.True(reply.IsSuccessStatusCode);
            // Once the order has an id, an update posts to that order's own path rather than to
            // the collection.
            Assert.Equal("POST /v1/orders/9", _server.LastRequest);
            Assert.Equal("product_ids=2", _server.LastBody);
            Assert.Equal(1000, order.final_price);
            Assert.Equal(0, order.discount_price);
        }

        [Fact]
        public async Task RefusedUpdateKeepsTheOrderAndMissingOrderIsNull()
        {
            var client = new HypermediaSampleClient(_server.Url, "token-1");
            var order = OrderOf("1");
            order.id = "9";
            order.final_price = 700;
            // On a refused update, UpdateAsync still hands back the reply instead of throwing, and
            // the local order keeps its final_price of 700.
            _server.Answer = request => (422, "{\"errors\":[]}");

            var reply = await client.UpdateAsync(order);

            Assert.False(reply.IsSuccessStatusCode);
            Assert.Equal(700, order.final_price);

            _server.Answer = request => (404, "{\"errors\":[]}");
            // A 404 for a single order comes back as null, not as an exception.
            Assert.Null(await client.GetOrderByIdAsync("9"));
            Assert.Equal("GET /v1/orders/9", _server.LastRequest);
        }

        [Fact]
        public async Task ScoreIsSentWithRankCommentAndProduct()
        {
            var client = new HypermediaSampleClient(_server.Url, "token-1");
            _server.Answer = request => (200, "{\"id\":\"5\",\"rank\":4,\"comment\":\"خوب\",\"user_name\":\"Sara\"}");

            ScoreResource saved = await client.CreateAsync(new ScoreResource { rank = 4, comment = "خوب", OwnerProductId = "12" }, default);

            Assert.Equal("POST /v1/scores", _server.LastRequest);
            // The fields go out in the order rank, product_id, comment. OwnerProductId "12" is
            // sent as product_id, and the Persian comment is percent-encoded as UTF-8, as
            // Uri.EscapeDataString does.
            Assert.Equal("rank=4&product_id=12&comment=" + Uri.EscapeDataString("خوب"), _server.LastBody);
            Assert.Equal("Sara", saved.user_name);
        }

        [Fact]
        public void ArchiveAnswersAtOnce()
        {
            var client = new HypermediaSampleClient(_server.Url, "token-1");

            // SetArchivedAsync is not awaited and yields a plain bool, and no Answer is set. The
            // test expects true and the POST already recorded by the time the call returns.
            Assert.True(client.SetArchivedAsync("12", default));
            Assert.Equal("POST /v1/my_products/12/archive", _server.LastRequest);
        }

        [Fact]
        public async Task MoreSearchResultsAskForTheLongerList()
        {
            var client = new HypermediaSampleClient(_server.Url, "token-1") { SearchText = "شعر نو" };
            _server.Answer = request => (200, "{\"products\":[{\"id\":\"1\"},{\"id\":\"2\"}],\"authors\":[],\"translators\":[]}");

            List<ProductResource> products = await client.MoreItems_GetFilterSearchProductsAsync(default);

            // Substring(4) drops the leading "GET ". Asking for more results requests take=100,
            // and the space in the query is sent as %20.
            Assert.Equal("/v1/search?q=" + Uri.EscapeDataString("شعر نو") + "&take=100", _server.LastRequest.Substring(4));
            Assert.Equal(new[] { "1", "2" }, products.Select(p => p.id));
        }

        [Fact]
        public async Task EmptyTokenSendsTheSessionsToken()
        {
            // User.token is static and shared across tests, which is why the finally block puts it
            // back to null. An empty token given to the constructor makes the client send this
            // session token instead.
            User.token = "session-token";
            try
            {
                await new HypermediaSampleClient(_server.Url, "").GetOrderByIdAsync("1");
            }
            finally
            {
                User.token = null;
            }

            Assert.Equal("Bearer session-token", _server.LastAuthorization);
        }
    }
}
