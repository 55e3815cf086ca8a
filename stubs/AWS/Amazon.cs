// Replacement for "Amazon S3 for Unity" (AWS SDK for Unity): RegionEndpoint and UnityInitializer
// (namespace Amazon), and the namespace Amazon.CognitoIdentity, which the game imports but does not
// use.
namespace Amazon
{
    public sealed class RegionEndpoint
    {
        public static readonly RegionEndpoint USEast1 = new RegionEndpoint("us-east-1");

        private RegionEndpoint(string systemName)
        {
            this.SystemName = systemName;
        }

        public string SystemName { get; private set; }
    }

    public static class UnityInitializer
    {
        /// <summary>
        /// The SDK hooks itself to a GameObject on Unity; here there is nothing to attach.
        /// </summary>
        public static void AttachToGameObject(UnityEngine.GameObject gameObject)
        {
        }
    }
}

namespace Amazon.CognitoIdentity
{
    /// <summary>
    /// Placeholder so that `using Amazon.CognitoIdentity;` compiles: the game names nothing in this
    /// namespace (it signs in with an access key instead of Cognito credentials).
    /// </summary>
    internal static class CognitoIdentityPlaceholder
    {
    }
}
