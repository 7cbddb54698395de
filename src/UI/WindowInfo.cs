/*
 * Window identifiers; by declaration order Menu is 0 and Submenu, the last, is 13.
 */
namespace Features.UI
{
    public enum WindowInfo
    {
        Menu,
        Settings,
        GameOverlay,
        HardChoiceWindow,
        Exit,
        StartTransition,
        Dialogue,
        StartCutscene,
        Newspaper,
        Cutscene,
        Transition,
        Result,
        All,
        Submenu
    }
}
