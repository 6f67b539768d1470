/*
 * Checks that the home page lists admin in its user dropdown, then signs in as user 8 and expects
 * lblUser to read "Signed in as admin".
 */
using System.Collections.Generic;
using Xunit;

namespace tests
{
    public class HomeTests
    {
        [Fact]
        public void HomePageListsTheActiveUsersAndSignsTheChosenOneIn()
        {
            using (var browser = new Browser().Get("/home"))
            {
                Assert.Contains(">admin</option>", browser.Html);
                browser.Click("btnSignIn", new Dictionary<string, string> { { "ddUsers", "8" } });
                Assert.Equal("Signed in as admin", browser.Text("lblUser"));
            }
        }
    }
}
