/*
 * Hosts a floated object palette view model; closing the floating window docks it again.
 */
using MvvmCross.ViewModels;

namespace RenveLor.Core.ViewModels
{
    public class ObjectFloatViewModel : MvxViewModel
    {
        public ObjectFloatViewModel(ObjectViewModel vm)
        {
            FloatedObjectViewModel = vm;
        }
        public ObjectViewModel FloatedObjectViewModel { get; set; }

        private PropertyBindableCommand closingWindowCommand;
        public PropertyBindableCommand ClosingWindowCommand
        {
            get {
                // Binds to DockWindow of the view model present at first read; later replacing
                // FloatedObjectViewModel does not rebind it.
                return closingWindowCommand ?? (closingWindowCommand = new PropertyBindableCommand(FloatedObjectViewModel.DockWindow));
            }
        }
    }
}
