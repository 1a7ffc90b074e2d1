/*
 * Declares a void callback type with no parameters for use inside the launcher assembly.
 */
namespace Mirorel.TP200.UpgraderLauncher
{
    internal delegate void NonParameterOperation();
}
