using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Messages;

namespace ScanCanvas.Group
{
//-------------------------------------------------------------
// 레이어 매니저.
//
/// <summary>
/// 레이어 매니저 클래스
/// </summary>
public class LayerManager : ManagerBase, ILayerManager
{
    /// <summary>
    /// 레이어 인덱스 변화량
    /// </summary>
    public const int LAYER_INDEX_DELTA = 1000;

    /// <summary>
    /// 레이어 컬렉션
    /// </summary>
    public ICollection2<ILayer> Layers => LayerCollection;

    /// <summary>
    /// 그룹 매니저 인터페이스
    /// </summary>
    public IGroupManager GroupManagerIntf{ get; private set; }

    //- 내부 포멧 -
    protected ICollection2<ILayer> LayerCollection{ get; private set; }

    public LayerManager()
    {
        LayerCollection = new Collections.Collections<ILayer>(ItemOrder);

        // The constructor creates one default layer, so a new manager never starts with an empty
        // layer list; Owner is not set yet at this point, so no message is sent for it.
        this.mSelected = Create("Layer_0");
    }

    /// <summary>
    /// 선택된 레이어를 반환 한다.
    /// </summary>
    public ILayer Selected
    {
        get { return this.mSelected; }
        // The setter sends LayerSelected and only then stores the value, so listeners still see
        // the previous selection while handling the message.
        set { this.CallNoticeEvent((int)ScanCanvas.Messages.MessageId.LayerSelected, value, value); }
    }

    private static int mLayerId = 100000;
    ILayer mSelected;

    /// <summary>
    /// 레이어를 생성한다.
    /// </summary>
    public ILayer Create(string name)
    {
        // Layer ids come from a static counter shared by every manager, so ids stay unique across
        // instances and are never reused after removal.
        ILayer layer = new Layer(this, name, mLayerId++);

        // LayerCreate is sent before the layer is in the collection and LayerCreated after it;
        // both keep the current selection, so a new layer is not selected automatically.
        CallNoticeEvent((int)ScanCanvas.Messages.MessageId.LayerCreate, layer, this.mSelected);

        LayerCollection.Add(layer);

        CallNoticeEvent((int)ScanCanvas.Messages.MessageId.LayerCreated, layer, this.mSelected);

        return layer;
    }

    /// <summary>
    /// Id와 일치하는 레이어를 찾는다.
    /// </summary>
    /// <param name="Id"> Id</param>
    /// <returns> 찾은 레이어</returns>
    public ILayer Find(int Id)
    {
        return LayerCollection.Find(Id);
    }

    /// <summary>
    /// 오브젝트 테스트
    /// 해당 오브젝트를 포함하고 있는 레이어 찾기
    /// </summary>
    /// <param name="objId"> 오브젝트 Id</param>
    /// <returns> 찾은 레이어</returns>
    public ILayer FindLayer(int objId)
    {
        ILayer target = null;
        foreach(ILayer layer in LayerCollection.Items)
        {
            foreach (IScanCanvasObject obj in layer.Items.Items)
            {
                if (obj.Id == objId)
                {
                    target = layer;
                    break;
                }

                // Grouped shapes are searched recursively; the callback returns false once a match
                // is found, which stops further descent.
                ScanCanvas.Group.GroupManager.CheckNestedObject(obj.AsGroup(), (IGroup g, IFreeForm f) =>
                {
                    if (g?.Id == objId || f?.Id == objId)
                        target = layer;

                    return (target == null);
                });
            }

            // The inner break leaves only the shape loop, so this check is needed to stop the
            // outer loop too.
            if (target != null)
                break;
        }

        return target;
    }

    /// <summary>
    /// 오브젝트의 Id를 가지고 객체를 찾는다.
    /// </summary>
    /// <param name="obj"> 찾고자 하는 객체</param>
    /// <returns> 찾은 레이어</returns>
    public ILayer Find(IScanCanvasObject obj)
    {
        ILayer target = null;
        foreach(ILayer layer in LayerCollection.Items)
        {
            if (layer.Exists(obj))
            {
                target = layer;
                break;
            }
        }

        return target;
    }

    /// <summary>
    /// Id에 해당되는 레이어를 찾아서 제거한다.
    /// </summary>
    /// <param name="Id"> 레이어 Id</param>
    public void Remove(int Id)
    {
        this.Remove(this.Find(Id));
    }

    /// <summary>
    /// 레이어를 제거 한다.
    /// </summary>
    /// <param name="item"> 레이어</param>
    public void Remove(ILayer item)
    {
        if (item == null)
            return;

        // 레이어 디스포즈 처리
        foreach(IScanCanvasObject obj in item.Items.Items)
        {
            // 자유곡선 디스포즈
            IFreeForm freeForm = obj.AsFreeForm();

            if (freeForm != null)
                Owner.CanvasManager.Remove(freeForm.GetFigure());
            else
            {
                IGroup group = obj.AsGroup();
                ScanCanvas.Group.GroupManager.CheckNestedObject(group, (IGroup g, IFreeForm f) =>
                {
                    if (f != null)
                        Owner.CanvasManager.Remove(f.GetFigure());

                    return true;
                });

                // Non-freeform items are handed to the group tree removal; their nested freeforms
                // are removed from the canvas first.
                Owner.GroupManager.RemoveFromGroupTree(group);
            }
        }
        item.Items.Clear();

        // The neighbour index is taken before removal, so after removal it points at the layer
        // that was below the removed one; removing the first layer gives -1, which is clamped to
        // 0.
        int nxt = this.LayerCollection.Items.IndexOf(item) - 1;
        Layers.Remove(item);

        if (nxt < 0)
            nxt = 0;
        if (nxt >= this.LayerCollection.Items.Count)
            nxt = this.LayerCollection.Items.Count - 1;

        ILayer nxtLayer = null;
        // When the last layer is gone, nxt stays -1 and the selection becomes null.
        if (nxt > -1)
            nxtLayer = this.LayerCollection.Items[nxt];

        CallNoticeEvent((int)ScanCanvas.Messages.MessageId.LayerRemoved, item, nxtLayer);
    }

    private void CallNoticeEvent(int id, ILayer targetLayer, ILayer nextSelect)
    {
        Owner?.MessageCenter.Send(new ScanCanvas.Messages.LayerMessage_Base(id, targetLayer));
        // Every notice also changes the selection, so Create, Remove and the Selected setter all
        // select through this one path.
        this.mSelected = nextSelect;
    }

    public void SetOwner(IManager manager) => Owner = manager;

    /// <summary>
    /// 레이어를 지정된 위치로 이동 시킨다.
    /// </summary>
    /// <param name="index"> 대상 위치</param>
    /// <param name="item"> 대상 레이어</param>
    public void Move(int index, ILayer item)
    {
        // 모든 도형 객체 인덱스 변경
        int oldIdx = LayerCollection.Items.IndexOf(item);
        // The item is taken out before LayerCollection.Move reinserts it, so it never appears twice;
        // afterwards all z-indices are recomputed.
        if (oldIdx > -1)
            LayerCollection.Items.RemoveAt(oldIdx);

        // 컬렉션 인덱스 재설정
        index = LayerCollection.Move(index, item);

        ScanCanvas.Group.ZIndexSolver.Sort(Owner);
    }

    public IScanCanvasObject FindScanCanvasObjectByName(string name)
    {
        foreach(ILayer layer in LayerCollection.Items)
        {
            IScanCanvasObject obj = layer.FindScanCanvasObjectByName(name);
            if (obj != null)
                return obj;
        }

        return null;
    }

    /// <summary>
    /// 레이어에 등록된 모든 레이어를 초기화 하는 메서드
    /// </summary>
    public void Clear()
    {
        // Removal runs on the UI context because it removes canvas figures.
        Owner.UIContext.Invoke(() =>
        {
            // remove child
            while (LayerCollection.Items.Count > 0)
            {
                LayerCollection.Items.First().Clear();
                this.Remove(LayerCollection.Items.First());
            }
        });
    }
}
}
