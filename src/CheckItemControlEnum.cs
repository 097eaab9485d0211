/*
 * Names the formats a user can choose, with None meaning no choice.
 */
namespace UHDBDCheckTool
{
    public enum CheckItemControlEnum
    {
        None = 0,
        Ultra_HD,
        B,
        _3D
    }
}
