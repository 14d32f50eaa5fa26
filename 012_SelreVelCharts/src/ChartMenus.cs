/*
 * Builds the three study menus (overlay, indicator and signal) from the study command lists,
 * turning each ribbon command into a MenuItem tagged with that menu's command type. Each property
 * builds its list on first read through CommandsToMenu and caches it in a static field. Later
 * reads return that same list object, so changes to the command lists after the first read do not
 * show up in the menu.
 */
using SelreVel.Core;
using SelreVel.Studies;
using System.Collections.Generic;
using System.Linq;

namespace SelreVel.Charts
{
    public class ChartMenus
    {
        #region Categories

        // convert ribbon commands to MenuItem for populating the menu
        private static List<MenuItem> CommandsToMenu(IList<Ribbon.RibbonCommand> commandList, StudyCommandTypes commandType)
        {
            // Capacity is preset to the command count. Items keep the input order, and an empty
            // command list gives an empty menu.
            List<MenuItem> itemList = new List<MenuItem>(commandList.Count);

            foreach (Ribbon.RibbonCommand command in commandList)
            {
                MenuItem item = new MenuItem();
                item.ID = command.ID;
                item.Label = command.MenuLabel;
                item.CommandType = commandType;
                itemList.Add(item);
            }

            return itemList;
        }

        #endregion

        /// <summary>
        /// Each field is null until its property is first read, and from then on holds the one
        /// shared list that the property returns.
        /// </summary>
        private static List<MenuItem> overlayMenu;
        private static List<MenuItem> indicatorMenu;
        private static List<MenuItem> signalMenu;

        public static IEnumerable<MenuItem> OverlayMenu
        {
            get
            {
                if (overlayMenu == null)
                {
                    overlayMenu = CommandsToMenu(StudyCommands.OverlayCommands, StudyCommandTypes.OVERLAY);
                }

                return overlayMenu;
            }
        }

        public static IEnumerable<MenuItem> IndicatorMenu
        {
            get
            {
                if (indicatorMenu == null)
                {
                    indicatorMenu = CommandsToMenu(StudyCommands.IndicatorCommands, StudyCommandTypes.INDICATOR);
                }

                return indicatorMenu;
            }
        }

        public static IEnumerable<MenuItem> SignalMenu
        {
            get
            {
                if (signalMenu == null)
                {
                    signalMenu = CommandsToMenu(StudyCommands.SignalCommands, StudyCommandTypes.SIGNAL);
                }

                return signalMenu;
            }
        }

    }
}
