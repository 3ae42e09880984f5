// Stand-in for Office's core types (Microsoft.Office.Core, assembly office), written for this
// project: the task-pane dock positions, the command bars an inspector walks and the ribbon
// callback control.
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    public enum MsoCTPDockPosition
    {
        msoCTPDockPositionLeft = 0,
        msoCTPDockPositionTop = 1,
        msoCTPDockPositionRight = 2,
        msoCTPDockPositionBottom = 3,
        msoCTPDockPositionFloating = 4
    }

    public class CommandBars : List<CommandBar>
    {
    }

    public class CommandBar
    {
        public CommandBarControls Controls { get; } = new CommandBarControls();
    }

    public class CommandBarControls : List<CommandBarControl>
    {
    }

    public class CommandBarControl
    {
    }

    public class CommandBarButton : CommandBarControl
    {
    }

    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
        string Tag { get; }
    }
}
