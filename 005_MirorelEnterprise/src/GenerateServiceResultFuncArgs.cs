/*
 * Carries an unsigned error code and a message as settable properties.
 */
using System;

namespace Mirorel.Enterprise {
    public class GenerateServiceResultFuncArgs {
        public UInt32 ErrorCode { get; set; }
        public string Message { get; set; }
    }
}
