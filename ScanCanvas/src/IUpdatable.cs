/*
 * Tracks pending UpdateElement kinds. Elements is a HashSet, so it holds each kind at most once.
 */
namespace ScanCanvas
{
    using System.Collections.Generic;

    public interface IUpdatable
    {
        HashSet<UpdateElement> Elements { get; }

        void AddElement(UpdateElement Elem);

        void RemoveElement(UpdateElement Elem);

        void ClearElement();
    }
}
