/*
 * Element selectors passed as wParam with SET_ELEMENT_TEXT; declaration order gives them the
 * values 0 through 3.
 */
namespace SystemDialogs.Native
{
    internal enum TDE : uint
    {
        CONTENT,
        EXPANDED_INFORMATION,
        FOOTER,
        MAIN_INSTRUCTION,
    }
}
