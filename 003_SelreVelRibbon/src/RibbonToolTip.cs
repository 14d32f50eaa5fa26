namespace SelreVel.Ribbon {
    using System;
    using System.Windows.Controls;

    /// <summary>
    /// The tooltip of a ribbon control, showing its command's tooltip title and description; the
    /// command is the data context for a tooltip template.
    /// </summary>
    public class RibbonToolTip : ToolTip {
        public RibbonToolTip( RibbonCommand command ) {
            DataContext = command;
            Content = string.IsNullOrEmpty( command.ToolTipDescription ) ? command.ToolTipTitle
                : command.ToolTipTitle + Environment.NewLine + command.ToolTipDescription;
        }
    }
}
