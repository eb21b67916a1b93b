namespace Ixriren.HumanResources.GotoPayroll
{
    /// <summary>
    /// An app instance of the configured group, as listed by Context.GetSubscriptionsAsync.
    /// </summary>
    public class Subscription
    {
        public string Description { get; set; }
        public string Key { get; set; }
        public string OrganizationKey { get; set; }
        public string WorkspaceKey { get; set; }

        /// <summary>
        /// The path segment that follows "/api/" in every product address.
        /// </summary>
        public string SubscriptionKey => Key;

        public override string ToString() => $"{Description} ({Key})";
    }
}
