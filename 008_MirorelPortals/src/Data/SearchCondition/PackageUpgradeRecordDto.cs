/*
 * Plain holder of five strings: serial number, package code, language code, and origin and
 * destination versions.
 */
namespace Mirorel.Portals.Data.SearchCondition
{
    public class PackageUpgradeRecordDto
    {
        public string SerialNo { get; set; }

        public string PackageCode { get; set; }

        public string LanguageCode { get; set; }

        public string OriginVersion { get; set; }

        public string DestVersion { get; set; }
    }
}
