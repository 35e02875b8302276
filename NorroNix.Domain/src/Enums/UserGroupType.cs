/*
 * Account group. Unknown is 0, so an unset value reads as Unknown.
 */
namespace NorroNix.Domain.Enums
{
    public enum UserGroupType
    {
        Unknown,

        Free,

        Premium
    }
}
