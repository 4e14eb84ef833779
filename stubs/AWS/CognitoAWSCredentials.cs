// Stand-in for Amazon Cognito identity credentials (Amazon.CognitoIdentity; AWSSDK.CognitoIdentity is not served here). It
// is a sign-in service that can't be reached here, so it hands out no identity and no credentials: asking for either fails.
using System.Threading.Tasks;
using Amazon.Runtime;

namespace Amazon.CognitoIdentity
{
    public class CognitoAWSCredentials : RefreshingAWSCredentials
    {
        public string IdentityPoolId { get; }
        public RegionEndpoint Region { get; }

        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
            IdentityPoolId = identityPoolId;
            Region = region;
        }

        public Task<string> GetIdentityIdAsync() => Task.FromException<string>(NoIdentity());

        protected override CredentialsRefreshState GenerateNewCredentials() => throw NoIdentity();

        AmazonClientException NoIdentity() =>
            new AmazonClientException($"No Cognito identity service can be reached for pool {IdentityPoolId} in {Region?.SystemName}.");
    }
}
