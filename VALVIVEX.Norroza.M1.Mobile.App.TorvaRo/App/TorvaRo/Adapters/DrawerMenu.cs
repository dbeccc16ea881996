using System.Collections.Generic;

namespace VALVIVEX.Norroza.M1.Mobile.App.TorvaRo.Adapters
{
    /// <summary>
    /// The items of the drawer menu (or the child items of a drawer menu item).
    /// </summary>
    public class DrawerMenu : List<DrawerMenuItem>
    {
    }
}
