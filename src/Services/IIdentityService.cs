/*
 * Provides the player's identity for AWS calls: an id, Cognito credentials, a region and a
 * reactive ready flag.
 */
using UnityEngine;
using UniRx;
using Amazon.CognitoIdentity;

namespace Rendania.Services
{
    public interface IIdentityService : IMetaService, IService
    {
        ReactiveProperty<bool> IsReady { get; }
        string Id { get; }
        CognitoAWSCredentials Credentials { get; }
        Amazon.RegionEndpoint Region { get; }
    }
}
