/*
 * Choice of first tablet page: Page1 is 0, Page2 is 1.
 */
namespace FNAFModeScripts
{
    public enum TabletInitialPage
    {
        Page1 = 0,
        Page2 = 1,
    }; 
}
