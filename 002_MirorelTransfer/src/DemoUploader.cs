/*
 * Simulates an upload: each transport step sleeps one second, then raises a running counter by
 * thirteen.
 */
namespace Mirorel.Transfer
{
    public class DemoUploader : Uploader
    {
        private int progress = 0;

        protected override int DoTransportStep(object userState)
        {
            System.Threading.Thread.Sleep(1000);
            progress += 13;
            return progress;
        }

    }
}
