/*
 * Combines the editor state, namely the selection, the group being edited and the canvas settings,
 * into one XML section and back. ToXml reads each part from its manager. FromXml only parses each
 * XML part into its snapshot class and applies nothing to the editor.
 */
using Fcmxcore;

namespace ScanCanvas.Fcmx
{
    public class FcmxEditorSection
    {
        public FcmxEditorSelectionSection EditorSelectionSection { get; private set; }
        public FcmxEditorGroupSelection EditorGroupSelection { get; private set; }
        public FcmxEditorCanvasSection EditorCanvasSection { get; private set; }

        #region XML への変換 

        /// <summary>
        /// XML化
        /// </summary>
        public static EditorSection ToXml(IManager manager)
        {
            // The group is the one open in the current edit mode. When no group is being edited it
            // is null, and it is stored as NoGroupId.
            return new EditorSection
            {
                Selection = FcmxEditorSelectionSection.ToXml(manager.SelectionManager),
                Group = FcmxEditorGroupSelection.ToXml(manager.EditModeManager.EditMode.Group),
                Canvas = FcmxEditorCanvasSection.ToXml(manager.CanvasManager)
            };
        }

        #endregion

        #region XML からの変換

        /// <summary>
        /// XML復元
        /// </summary>
        internal static FcmxEditorSection FromXml(IManager manager, EditorSection editor)
        {
            // Each part is parsed by its own section class. The manager argument is not read here.
            return new FcmxEditorSection
            {
                EditorSelectionSection = FcmxEditorSelectionSection.FromXml(editor.Selection),
                EditorGroupSelection = FcmxEditorGroupSelection.FromXml(editor.Group),
                EditorCanvasSection = FcmxEditorCanvasSection.FromXml(editor.Canvas),
            };
        }

        #endregion
    }
}
