/*
 * Builds the unit choices from UnitManager.Instance.UnitCollection and names each unit with
 * UnitManager's long display string, so the choices and their labels follow that singleton's data.
 */
using TORMENEX.Core.DisplayObject;
using RenveLor.Core.Models;
using System.Collections.ObjectModel;
using ScanCanvas.Geometry;

namespace RenveLor.Core.DisplayObjects
{
    public class UnitDisplayObjectCreator : PropertyDisplayObjectCreator<UnitConverter.Unit> {
        protected override string GetDisplayName(UnitConverter.Unit modelValue) {
            return UnitManager.Instance.GetDisplayLongString(modelValue);
        }

        public override ObservableCollection<PropertyDisplayObject<UnitConverter.Unit>> CreatePropertyObservableCollection() {
            return base.CreatePropertyObservableCollection(UnitManager.Instance.UnitCollection);
        }
    }
}
