/*
 * Runs a callback against a localization manager loaded from the "localization" folder beside the
 * executing assembly's module, and disposes the manager when the callback returns or throws.
 */
using System;

using System.IO;
using Mirorel.Enterprise.Localization;
using System.Reflection;



using System.Xml.Xsl;
using System.Xml.XPath;

namespace Mirorel.TP200.Upgrader
{
    sealed class Localizer
    {
        public static void Localize(Action<ILocalizationManager> action)
        {
            var manager = LocalizationManagerFactory.CreateInstance(Path.Combine(GetExePath(), "localization"));

            using (manager)
            {
                action(manager);
            }
            
        }

        private static string GetExePath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
        }
    }
}
