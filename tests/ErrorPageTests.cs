/*
 * Requests /error on a fresh Browser and expects a 200 response whose page contains the "Something
 * went wrong" message.
 */
using System.Net;
using Xunit;

namespace tests
{
    public class ErrorPageTests
    {
        [Fact]
        public void ErrorPageIsServedThroughNginx()
        {
            using (var browser = new Browser().Get("/error"))
            {
                Assert.Equal(HttpStatusCode.OK, browser.Status);
                Assert.Contains("Something went wrong", browser.Html);
            }
        }
    }
}
