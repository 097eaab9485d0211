/*
 * Declares the callback type that controls use to report a chosen format.
 */
namespace UHDBDCheckTool
{
    public delegate void SelectItemEventHandle(CheckItemControlEnum item);
}
