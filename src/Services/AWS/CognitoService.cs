/*
 * Creates Cognito AWS credentials for a fixed identity pool in the US East 1 region once its state
 * dependency is loaded. It then fills in the account's game id and Cognito identity id in the
 * background and sets IsReady when both are stored.
 */
using Amazon;
using Amazon.CognitoIdentity;
using Cysharp.Threading.Tasks;
using Rendania.Model.State;
using UniRx;

namespace Rendania.Services.AWS {
    public class CognitoService : MetaService, IIdentityService {

        const string IdentityPoolID = "<IDENTITY_POOL_ID>";

        public ReactiveProperty<bool> IsReady { get; } = new ReactiveProperty<bool>();

        public CognitoAWSCredentials Credentials { get; private set; }

        public string Id => MetaStateService.Account.gameId;

        public RegionEndpoint Region => RegionEndpoint.USEast1;

        protected override IService[] GetDependencies() {
            return new IService[] { MetaStateService };
        }

        protected override UniTask OnLoading() {
            try {
                CreateCredentials();
                // Forget runs EnsureId without awaiting, so failures after its first await do not
                // reach the catch below.
                EnsureId().Forget();
            } catch (System.Exception e) {
                Log.Warning($"Failed to load cognito service!");
                Log.Exception(e);
            }
            
            // Returned even after a failure, so loading of this service still completes.
            return base.OnLoading();
        }

        void CreateCredentials() {
            Credentials = new CognitoAWSCredentials(IdentityPoolID, RegionEndpoint.USEast1);
        }

        async UniTask EnsureId() {
            // A GUID is generated only when no game id is stored.
            if (MetaStateService.Account.gameId.IsNone()) {
                MetaStateService.Account.gameId = System.Guid.NewGuid().ToString();
            }
            
            if (MetaStateService.Account.cognitoId.IsNone()) {
                MetaStateService.Account.cognitoId = await Credentials.GetIdentityIdAsync().AsUniTask();
            }
            
            IsReady.Value = true;
        }

        public override void OnDestroy() {
            try {
                Credentials?.Dispose();
            } catch (System.Exception e) {
                Log.Exception(e);
            }

            base.OnDestroy();
        }
    }
}
