/*
 * Carries a data buffer window, a decoded message, a continuation flag and a next-package offset
 * for message formatting.
 */
namespace Mirorel.Net
{
    public class FormatArgs
    {
        public byte[] Data { get; set; }
        public int Offset { get; set; }
        public int Available { get; set; }
        public object Message { get; set; }
        public bool Continue { get; set; }
        public int NextPackageOffset { get; set; }
    }
}
