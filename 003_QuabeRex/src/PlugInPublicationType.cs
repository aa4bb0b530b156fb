/*
 * Enumerations for when to publish and for which blog type or posting API a target uses; each
 * reserves zero for Unknown.
 */
namespace QuabeRex
{
    /// <summary>
    /// Use to explicitely indicate when to publish or not 
    /// </summary>
    public enum PublishTypeEnum
    {
        /// <summary>
        /// Zero is what an unassigned field of this type holds.
        /// </summary>
        Unknown = 0,
        Always = 1,
        Never = 2,
        Ask = 3
    }

    public enum BlogTypeEnum
    {
        Unknown = 0,
        WordPress = 1,
        Blogger = 2,
        MSNSpaces = 3,
        LiveJournal = 4,
        BlogHarbor = 5,
        CommunityServer = 6,
        BloggerAPI = 7,
        MetaWeblogAPI = 8,
        MetaWeblogAPIIntBool = 9,
        TypePad = 10,
        MoveableType = 11,
        AtomApi = 12,
        AtomApiWsse = 13
    }
}
