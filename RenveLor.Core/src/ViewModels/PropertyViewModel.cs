/*
 * Pairs a canvas view model with a PropertyViewModelBase and republishes each OnPropertiesChanged
 * from that object as a refresh of all of this view model's bound properties.
 */
using MvvmCross.ViewModels;

namespace RenveLor.Core.ViewModels
{
    public class PropertyViewModel : MvxViewModel
    {
        public PropertyViewModelBase PropertyViewModelBase { get; private set; }
        public CanvasViewModel CanvasViewModel { get; private set; }

        public PropertyViewModel(CanvasViewModel canvasViewModel, PropertyViewModelBase propertyViewModelBase)
        {
            this.CanvasViewModel = canvasViewModel;
            this.PropertyViewModelBase = propertyViewModelBase;
            this.PropertyViewModelBase.OnPropertiesChanged += PropertyViewModelBase_OnPropertiesChanged;
        }

        /// <summary>
        /// Detaches the handler added in the constructor when the finalizer runs.
        /// </summary>
        ~PropertyViewModel()
        {
            this.PropertyViewModelBase.OnPropertiesChanged -= PropertyViewModelBase_OnPropertiesChanged;    
        }

        void PropertyViewModelBase_OnPropertiesChanged()
        {
            this.RaiseAllPropertiesChanged();
        }
    }
}
