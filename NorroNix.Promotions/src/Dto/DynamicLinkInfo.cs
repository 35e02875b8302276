/*
 * Request-body shapes for a Firebase Dynamic Links short-link call. One link record holds a domain
 * prefix, a target link, and nested Android, iOS and social-preview settings, all as string
 * properties that PromotionsService.CreateDynamicLinkInfo fills in.
 */
namespace NorroNix.Promotions.Dto
{
    internal class DynamicLinkInfo
    {
        public string DomainUriPrefix { get; set; }
        public string Link { get; set; }
        public AndroidInfo AndroidInfo { get; set; }
        public IosInfo IosInfo { get; set; }
        public SocialMetaTagInfo SocialMetaTagInfo { get; set; }
    }

    internal class AndroidInfo
    {
        public string AndroidPackageName { get; set; }
        /// <summary>
        /// Kept as a string rather than a number, so it serializes as a JSON string value.
        /// </summary>
        public string AndroidMinPackageVersionCode { get; set; }
    }

    internal class IosInfo
    {
        public string IosBundleId { get; set; }
        public string IosAppStoreId { get; set; }
    }

    internal class SocialMetaTagInfo
    {
        public string SocialTitle { get; set; }
        public string SocialDescription { get; set; }
        public string SocialImageLink { get; set; }
    }
}
