/*
 * Fixed GUID strings that identify built-in layers, accounts, roles, profiles, users and a
 * category, grouped by comment. They are const, so the compiler copies their values into every
 * assembly that references them. Changing a value therefore only takes effect in those assemblies
 * after they are rebuilt.
 */
namespace LayersDTO
{
    /// <summary>
    ///  Central constant class used for static uuid's
    /// </summary>
    public class SharedConstants
    {
        // AdminConstants
        public const string AdminLayerId = "D68A4FCC-3F2C-4816-9DFF-F655169C92CA";
        /// <summary>
        /// The two admin layer ids are upper-case and the rest are lower-case. Guid.ToString()
        /// produces lower-case text, so an ordinal string comparison fails for these two. Parse
        /// them with Guid.Parse, or compare ignoring case.
        /// </summary>
        public const string AdminLayerPoiId = "2CCEF8C5-A25E-4D81-BE0D-02177F836F28";
        public const string SubAccountId = "d2836257-c1b8-40f2-8bf8-ee3cb3f41551";

        // RecreatieSchap account constants
        public const string RecreatieschapId = "6b565de1-dc20-4586-81ce-c3afe4bb1308";
        public const string RecreatieschapManagerId = "943d7f7e-44f7-46c2-8fc9-3f277e659a59";
        public const string RecreatieschapManagerProfileId = "37c4ce43-3d72-435d-8207-2950c10c0905";
        public const string RecreatieschapManagerUserId = "7537436c-5f79-4025-98e2-4d579d7458ff";

        // SuperUserConstants
        public const string SuperUserId = "3b89ad17-3cfb-4846-a500-d995fd7d00d2";
        public const string AdminRoleId = "d9221613-46d5-48ea-b8ee-326a0f398b03";
        public const string AdminProfileId = "541b5d23-a0c2-4c6b-93f9-577dd974fae3";

        // LayerOwner constants
        public const string LayerOwnerRoleId = "85b0ce4e-c4ba-4397-861e-38607da84035";
        public const string LayerOwnerUserId = "91b7c57f-6bf9-448a-8dea-34a844511763";

        // ArUserConstants
        public const string ArUserRoleId = "fd07d81c-dd8e-485b-8362-7f7262102d94";
        public const string ArAdminRoleId = "2ee77179-86ae-4ae8-9bbc-a7361c6ae621";


        // LayerJobUserConstants
        public const string LayerJobRoleId = "317af790-2b05-4c44-8cb2-95fee6862807";
        public const string LayerJobProfileId = "17cab0a6-af16-4338-b559-cbde8853897c";
        public const string LayerJobUserId = "0d528cd6-e95d-4c45-922d-f07a95866397";
       

        //Category constants
        public const string GeneralCateogyId = "a50a0011-a09b-4ace-a77b-e574cfb1d9f9";
        
    }
}
