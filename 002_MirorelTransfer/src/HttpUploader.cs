using System;

namespace Mirorel.Transfer
{
    /// <summary>
    /// An uploader whose every transport step throws NotSupportedException, so it can never
    /// transfer data.
    /// </summary>
    internal class HttpUploader : Uploader
    {
        protected override int DoTransportStep(object userState)
        {
            throw new NotSupportedException("http upload is not supported.");
        }
    }
}
