using TORMENEX.Core.Model;
using RenveLor.Core.DisplayObjects;
using System.Collections.Generic;

namespace RenveLor.Core.Services
{
    /// <summary>
    /// LayerDisplayObject를 Mac Tree에 추가, 수정, 삭제 하는 서비스.
    /// </summary>
    public interface IMacTreeService
    {
        /// <summary>
        /// removedObject와 서브 LayerDisplayObject들을 Mac Tree에서 제거 할 때 실행.
        /// </summary>
        void Remove(LayerDisplayObject removedObject);

        /// <summary>
        /// addedObject와 서브 LayerDisplayObject들을 targetContainer에 추가 할 때 실행.
        /// </summary>
        /// <param name="itemInsertionPoint">addedObject가 들어가게 되는 targetContainer의 Index</param>
        void AddChild(LayerDisplayObject addedObject, LayerDisplayObject targetContainer, ItemInsertionPoint itemInsertionPoint = ItemInsertionPoint.Top);

        /// <summary>
        /// addedObject와 서브 LayerDisplayObject들을 target의 위 혹은 아래에 추가 할 때 실행.
        /// </summary>
        /// <param name="isInsertAfter">target의 위에 추가/아래에 추가.</param>
        void AddSibling(LayerDisplayObject addedObject, LayerDisplayObject target, ItemInsertionPosition isInsertAfter);

        /// <summary>
        /// removedObject와 서브 LayerDisplayObject들을 Mac Tree에서 제거 할 때 실행.
        /// </summary>
        void Remove(IList<LayerDisplayObject> removedObject);

        /// <summary>
        /// addedObject와 서브 LayerDisplayObject들을 targetContainer에 추가 할 때 실행.
        /// </summary>
        /// <param name="itemInsertionPoint">addedObject가 들어가게 되는 targetContainer의 Index</param>
        void AddChildren(IList<LayerDisplayObject> addedObject, LayerDisplayObject targetContainer, ItemInsertionPoint itemInsertionPoint = ItemInsertionPoint.Top);

        /// <summary>
        /// addedObject와 서브 LayerDisplayObject들을 target의 위 혹은 아래에 추가 할 때 실행.
        /// </summary>
        /// <param name="isInsertAfter">target의 위에 추가/아래에 추가.</param>
        void AddSiblings(IList<LayerDisplayObject> addedObject, LayerDisplayObject target, ItemInsertionPosition isInsertAfter);
    }
}
