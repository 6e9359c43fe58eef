/*
 * Describes one node of a tree view: its name, hierarchy level, thumbnail, parent link and
 * observable child collection, together with expanded, editing and selected flags. It can be
 * compared for equality, can be inserted, and raises property-change notifications so bound views
 * can update.
 */
using TORMENEX.Core.Model;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace TORMENEX.Core.Interface
{
    public interface ITreeViewItemContext : IEquatable<ITreeViewItemContext> ,IInsertableItemContext, INotifyPropertyChanged
    {
        //layerId
        int layerId { get; set; }

        //階層
        int Hierarchy { get; set; }

        //ノード名
        string Name { get; set; }

        //ノードサムネイルへのパス
        DrawingPath ThumbnailPath { get; set; }

        //ノードサムネイルの拡張子付きファイル名
        string ThumbnailImage { get; set; }

        //親ノードへの参照
        ITreeViewItemContext Parent { get; set; }



        //子供ノード
        ObservableCollectionEx<ITreeViewItemContext> Children { get; set; }

        //ツリー展開状態
        bool IsExpanded { get; set; }
        
        //編集状態
        bool IsEditing { get; set; }


        //選択中
        bool IsSelected { get; set; }



        ITreeViewItemContext Clone();

        //ドロップ時に実行する処理.
        Action<ITreeViewItemContext, ITreeViewItemContext> DropAction { get; set; }
        
        /// <summary>
        /// The node's context menu entries; as an observable collection, bound views see additions
        /// and removals.
        /// </summary>
        ObservableCollection<IContextMenuItemContext> ContextMenuItemCollection { get; set; }
    }
}
