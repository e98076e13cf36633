/*
 * Kinds of screen an IPanel reports; None is the zero default.
 */
namespace IdleDefense
{
    public enum PanelType
    {
        None,
        MainPanel,
        Panel,
        Popup
    }
}
