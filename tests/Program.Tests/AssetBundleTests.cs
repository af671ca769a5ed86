using GameServerStandIn;
using Melvezo;
using Xunit;
using ZenviRen.AssetBundle;

namespace Program.Tests
{
    /// <summary>The start through the asset-bundle step, with the stand-in game server and its HTTP side as the asset server.</summary>
    public class AssetBundleTests
    {
        [Fact]
        public void StartDownloadsTheBundlesAndGoesOnToMainUI()
        {
            using var server = new StandInGameServer();
            LoginFlowTests.RunStart(server, null, () => GameSystem.FindModule("MainUIModule") != null, () =>
            {
                // AssetBundleModule read the server's list, downloaded its bundles and sent StartPlayMessage after the tables
                // were read (PostAssetBundleInit); StartSceneModule then loaded MainUI from its bundle and registered its modules.
                var bundles = GameSystem.FindModule<AssetBundleModule>();
                Assert.Equal(AssetBundleModule.Status.ReadyFully, bundles.CurrentStatus);
                Assert.True(ZenviRen.Data.DB.IsInitialized);
                var mainUIBundle = new AssetBundleModule.ValidBundleQuery { BundleNameToCheckValidation = AssetBundleManager.BundleNameOfScene("MainUI") };
                Assert.True(mainUIBundle.Query() && mainUIBundle.IsValid);
                Assert.NotNull(GameSystem.FindModule("AttendanceCheckModule"));
            });
        }
    }
}
