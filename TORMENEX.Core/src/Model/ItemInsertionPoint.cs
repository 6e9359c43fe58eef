/*
 * Two enums pick an end of a list or an index direction.
 */
namespace TORMENEX.Core.Model
{
    public enum ItemInsertionPoint
    {
        Top,    //リストのItemsの先頭
        End,    //リストのItemsの末尾
    }

    public enum ItemInsertionPosition
    {
        Before, 　//リストの先頭からインデックスの位置
        After,　  //リストの末尾からインデックスの位置
    }
}
