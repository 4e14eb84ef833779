/*
 * Sets a default Corsair state once the controller is ready and clears it when this component is
 * disabled.
 */
namespace Rendania.Controller.Corsair
{
    public class CorsairMenuController : MB
    {
        public string defaultKey = "ATSM_Menu";

        private void Start()
        {
            CallWhenControllerReady(SetUp);
        }

        private void SetUp()
        {
            MB.CorsairService.SetState(defaultKey);
        }

        protected void OnDisable()
        {
            Log.Info("[Quit] OnDisable - Corsair");

            // With MB.Controller null, the default state is not cleared and only the log lines
            // run.
            if (MB.Controller != null)
            {
                MB.CorsairService.ClearState(defaultKey);
            }

            Log.Info("[Quit] OnDisable - Corsair - Completed");
        }
    }
}
