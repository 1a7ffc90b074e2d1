/*
 * Carries plain values for package code, culture, origin and destination version, and an optional
 * enable flag, unlike PackageCompareCondition, which wraps each field in a FieldCondition.
 */
namespace Mirorel.Portals.Data.SearchCondition
{
    public class PackageCompareInputDto
    {
        public string PackageCode
        {
            get;
            set;
        }
        
        public string Culture
        {
            get;
            set;
        }

        public string OriginVersion
        {
            get;
            set;
        }

        public string DestVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so an unset flag differs from 0.
        /// </summary>
        public int? EnableFlag
        {
            get;
            set;
        }
    }
}
