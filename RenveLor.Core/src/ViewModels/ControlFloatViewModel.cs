/*
 * Wraps one control panel view model that is shown in a floating window and records which control
 * mode it belongs to. The constructor picks the mode from the runtime type of the given view model
 * and sets the matching typed instance property. The other typed instance properties are left
 * null. Both commands publish a DockFloatMessage with false through the messenger, and docking
 * first closes the float window through the service.
 */
using MvvmCross;
using MvvmCross.ViewModels;
using MvvmCross.Plugin.Messenger;
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.MvxMessages;
using RenveLor.Core.Services;
using MvvmCross.Commands;

namespace RenveLor.Core.ViewModels
{
  public class ControlFloatViewModel : MvxViewModel
  {
    public PropertyViewModel PropertyViewModelInstance { get; private set;}
    public EditViewModel EditViewModelInstance { get; private set; }
    public LayerViewModel LayerViewModelInstance { get; private set; }
    public EditAreaViewModel EditAreaViewModelInstance { get; private set;}
    public RhinestoneViewModel RhinestoneViewModelInstance { get; private set;}

    private IDockFloatWindowService windowService;
    /// <summary>
    /// Set once in the constructor and sent with every DockFloatMessage so listeners know which
    /// panel is involved.
    /// </summary>
    private ControlModeTypes currentControlMode;

    /// <summary>
    /// Any view model that matches none of the four checked types becomes Layer mode; if it is not
    /// a LayerViewModel either, the as cast leaves LayerViewModelInstance null.
    /// </summary>
    public ControlFloatViewModel(MvxViewModel viewModel, IDockFloatWindowService service)
    {
      windowService = service;
      CurrentControlModeViewModel = viewModel;

      // The checks run in order, so the first type that matches decides the mode.
      if(viewModel is PropertyViewModel){ 
        currentControlMode = ControlModeTypes.Property;
        PropertyViewModelInstance = viewModel as PropertyViewModel; 
      }
      else if(viewModel is EditViewModel){ 
        currentControlMode = ControlModeTypes.Edit;
        EditViewModelInstance = viewModel as EditViewModel; 
      }
      else if (viewModel is EditAreaViewModel){
        currentControlMode = ControlModeTypes.EditArea;
        EditAreaViewModelInstance = viewModel as EditAreaViewModel;
      }
      else if (viewModel is RhinestoneViewModel) {
        currentControlMode = ControlModeTypes.Rhinestone;
        RhinestoneViewModelInstance = viewModel as RhinestoneViewModel;
      }
      else {
        currentControlMode = ControlModeTypes.Layer;
        LayerViewModelInstance = viewModel as LayerViewModel; 
      }
    }
    #region CloseFloatWindowCommand

    private PropertyBindableCommand closingWindowCommand;
    public PropertyBindableCommand ClosingWindowCommand
    {
      get { return closingWindowCommand ?? (closingWindowCommand = new PropertyBindableCommand(() => 
        {
        // Closing only notifies listeners through the messenger and, unlike DockCommand, does not
        // call the window service.
        Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new DockFloatMessage(this, currentControlMode, false));
      })); }
    }

    #endregion

    #region DockCommand

    private PropertyBindableCommand dockCommand;
    public PropertyBindableCommand DockCommand
    {
      get
      {
        return dockCommand ?? (dockCommand = new PropertyBindableCommand(() =>
        {
          // The float window is closed before the message is published.
          windowService.CloseFloatWindow(CurrentControlModeViewModel);
          Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new DockFloatMessage(this, currentControlMode, false));
        }));
      }
    }
    #endregion

    public MvxViewModel CurrentControlModeViewModel
    {
      get { return currentControlModeViewModel; }
      set {
        // Every set raises a change notification, even when the value is the same.
        currentControlModeViewModel = value;
        RaisePropertyChanged(() => CurrentControlModeViewModel);
        }
    }
    private MvxViewModel currentControlModeViewModel;
  }
}
