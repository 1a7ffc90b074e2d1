using System;

namespace Mirorel.Transfer
{
    /// <summary>
    /// An uploader whose every transport step throws NotSupportedException, so raw uploads never
    /// transfer anything.
    /// </summary>
    internal class RawUploader : Uploader
    {
        protected override int DoTransportStep(object userState)
        {
            throw new NotSupportedException("raw upload is not supported.");
        }
    }
}
