/*
 * Base class for dialogs whose footer buttons are bound from CommonButtonList. Every button press
 * goes through one shared command, which runs that button's own action.
 */
using RenveLor.Core.DisplayObjects;
using MvvmCross.ViewModels;
using System.Collections.Generic;

namespace RenveLor.Core.ViewModels
{
  public abstract class BaseDialogViewModel : MvxViewModel
  {
    public abstract List<BaseDialogButton> CommonButtonList{
      get;
    }

    private PropertyBindableCommand<BaseDialogButton> buttonSelectedCommand;
    public PropertyBindableCommand<BaseDialogButton> ButtonSelectedCommand
    {
      get
      {
        // Built on first read and reused for every button; the bound button arrives as the command
        // parameter.
        return buttonSelectedCommand ?? (buttonSelectedCommand = new PropertyBindableCommand<BaseDialogButton>((button) =>
          {
            button.BaseDialogButtonPressedAction();
          }));
      }
    }
  }
}
