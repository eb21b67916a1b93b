/*
 * Runs the client against the local cloud server that the shared fixture starts. One test signs in
 * with no saved token and lists the subscriptions. One test forces the saved token to expire and
 * checks that only a refresh grant reaches the token endpoint. One test makes the server refuse a
 * single request and checks that the post is sent again once. Each test drives its asynchronous
 * calls through ProgressForm.ExecuteAsync with the fixture's window as owner, and reads the
 * results right after that call.
 */
using Ixriren.HumanResources.GotoPayroll.Engines;
using Ixriren.HumanResources.GotoPayroll.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xunit;

namespace Ixriren.HumanResources.GotoPayroll.Tests
{
    /// <summary>
    /// xUnit builds one CloudFixture for the whole class, so the server and its request log are
    /// shared by all three tests, and so is the static Settings.Default.Token.
    /// </summary>
    public class CloudTests : IClassFixture<CloudFixture>
    {
        private readonly CloudFixture cloud;

        public CloudTests(CloudFixture cloud) => this.cloud = cloud;

        [Fact]
        public void SignsInAndListsTheActiveSubscriptionsOfTheGroup()
        {
            // Clearing the saved token forces a full sign-in instead of reusing a token left by an
            // earlier test.
            Settings.Default.Token = null;
            var context = new Context(cloud.Owner);
            ICollection<Subscription> subscriptions = null;

            ProgressForm.ExecuteAsync(async (p, a) => subscriptions = await context.GetSubscriptionsAsync(a.Token), cloud.Owner, "Cloud");

            Assert.Equal(new[] { "demo", "exemplo" }, subscriptions.Select(s => s.SubscriptionKey));
            // Only the prefix is checked: a select on Key followed by another query option.
            Assert.StartsWith("appinstances/odata?$select=Key&", ODataValueResponse<Subscription>.OdataUrl("appinstances", "Key", null));
            // The token just issued must stay valid for more than thirty minutes from now.
            Assert.True(Settings.Default.Token.ValidUntil > DateTime.Now.AddMinutes(30));
        }

        [Fact]
        public void AnExpiredTokenIsRefreshedWithoutSigningInAgain()
        {
            var context = cloud.SignedIn();
            var refresh = Settings.Default.Token.RefreshToken;
            // Setting ValidUntil to now makes the token count as expired on the next call. The log
            // is cleared under a lock on the same list object the test reads, so only this call's
            // requests remain.
            Settings.Default.Token.ValidUntil = DateTime.Now;
            lock (cloud.Server.Requests)
                cloud.Server.Requests.Clear();

            ProgressForm.ExecuteAsync(async (p, a) => await context.GetCompaniesAsync(a.Token), cloud.Owner, "Cloud");

            // Exactly one token-endpoint request is made, and it is a refresh grant, so there was
            // no new sign-in; the refresh token also changes.
            Assert.Equal("POST connect/token refresh_token", cloud.Server.Requests.Single(r => r.StartsWith("POST connect/")));
            Assert.NotEqual(refresh, Settings.Default.Token.RefreshToken);
        }

        [Fact]
        public void APostRefusedOnceIsRepeatedOnceAndSucceeds()
        {
            var context = cloud.SignedIn();
            // The server refuses the next single request; the count of 0 afterwards shows the
            // refusal was used.
            cloud.Server.RefuseRequests = 1;

            ProgressForm.ExecuteAsync((p, a) => context.Connector.PostAsync("peopleCore/positions", context.Subscription,
                new Dictionary<string, object> { ["positionKey"] = "RETRY", ["name"] = "Repetido" }, a.Token), cloud.Owner, "Cloud");

            // A single RETRY item shows that the repeated post succeeded without adding a
            // duplicate.
            Assert.Single(cloud.Server.Items("peopleCore/positions"), i => (string)i["positionKey"] == "RETRY");
            Assert.Equal(0, cloud.Server.RefuseRequests);
        }
    }
}
