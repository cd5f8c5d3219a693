/*
 * Lists the keys of the string dictionary passed to SetStrings, with values starting at zero and
 * rising by one.
 */
namespace libPageSorter2.Localization
{
    public enum StringId
    {
        eAddNewGroup = 0,
        eInsertBlankPage,
        eInsertBlankPage4x3,
        eInsertBlankPage16x9,
        eInsertBlankPage16x9Large,
        eClonePage,
        eRenamePage,
        eDeletePage,
        eCutPage,
        eCopyPage,
        ePaste,
        eResetPage,
        eClearPage,
        eClearInkFromPage,
        eScreenShade,
        eSetBackgroundFill,
        eRemoveTheme,
        eRemoveThemeFromAllPages,
        eRemoveThemeFromPage,
        eShowAllLinks,
        eAddPageToGallery,
        eDeleteGroup,
        eRenameGroup,
        eMoveGroupUp,
        eMoveGroupDown,
        ePageTransition,
        ePageTo16x9,
        ePageTo16x9Large,
        ePageTo4x3,
        /// <summary>
        /// eLast follows every real key, so its value equals the count of keys before it.
        /// </summary>
        eLast
    }
}
