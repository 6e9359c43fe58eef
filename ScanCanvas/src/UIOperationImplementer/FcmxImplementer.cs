/*
 * Converts the canvas to FCMX XML text and back, and writes or reads that text through files.
 * Saving builds an FcmxFile from the manager with the four header strings and serializes it.
 * Loading parses the text into a new FcmxFile and returns its header strings through out
 * parameters. Both directions are bracketed by begin and end messages on the manager's message
 * center. A failed load reports false with empty header strings instead of throwing.
 */
using ScanCanvas.Fcmx;
using ScanCanvas.Messages;
using System.IO;
using System.Xml.Linq;

namespace ScanCanvas.UIOperationImplementer
{
    public class FcmxImplementer
    {
        public bool SaveToFile(IManager manager, string fileName, string selectLabelName, string designName, string autherName, string copyright)
        {
            // The file is written only when serialization produced non-empty text, so a failed
            // save leaves any existing file untouched.
            bool saved = SaveToText(manager, selectLabelName, designName, autherName, copyright, out string result);
            if (saved)
            {
                // File.WriteAllText overwrites any existing file, and its exceptions reach the
                // caller uncaught.
                File.WriteAllText(fileName, result);
            }
            return saved;
        }

        public bool SaveToText(IManager manager, string selectLabelName, string designName, string autherName, string copyright, out string result)
        {
            // Assigned first so the out parameter has a value on every return path; it stays empty
            // when ToXml returns null.
            result = "";
            // Begin and End save messages are always paired through the finally block, even when
            // ToXml throws.
            manager.MessageCenter.Send(new FcmxImplementerMessage_BeginSave());
            try
            {
                // The nested initializer sets properties on the FcmxFile's existing
                // FileHeaderSection object rather than assigning a new one.
                XElement xml = new FcmxFile(manager)
                {
                    FileHeaderSection =
                    {
                        SelectLabelName = selectLabelName,
                        DesignName = designName,
                        AuthorName = autherName,
                        CopyrightNotice = copyright
                    }
                }.ToXml(false);

                if (xml == null)
                {
                    return false;
                }
                result = xml.ToString();
                // Text that serializes to an empty string counts as a failure, even though it is
                // already in result.
                return !string.IsNullOrEmpty(result);
            }
            finally
            {
                manager.MessageCenter.Send(new FcmxImplementerMessage_EndSave());
            }
        }

        public bool LoadFromFile(IManager manager, string fileName, out string selectLabelName, out string designName, out string autherName, out string copyright)
        {
            // The file is read before LoadFromText runs, so a read exception propagates before any
            // BeginLoad message is sent.
            return LoadFromText(manager, File.ReadAllText(fileName), out selectLabelName, out designName, out autherName, out copyright);
        }

        public bool LoadFromText(IManager manager, string text, out string selectLabelName, out string designName, out string autherName, out string copyright)
        {
            manager.MessageCenter.Send(new FcmxImplementerMessage_BeginLoad());
            // Ignored while the file loads, and restored in the finally block.
            manager.MessageCenter.AddIgnore((int)SCMessageType.SCObject_ChangeProperty);
            try
            {
                bool loaded = false;
                try
                {
                    XElement xElement = XElement.Parse(text);
                    FcmxFile fcmxFile = new FcmxFile(manager);
                    fcmxFile.FromXml(xElement, true);
                    // The selection state is refreshed once FromXml has populated the canvas.
                    manager.SelectionManager.UpdateSelectionState();
                    selectLabelName = fcmxFile.FileHeaderSection.SelectLabelName;
                    designName = fcmxFile.FileHeaderSection.DesignName;
                    autherName = fcmxFile.FileHeaderSection.AuthorName;
                    copyright = fcmxFile.FileHeaderSection.CopyrightNotice;
                    loaded = true;
                }
                catch
                {
                    // The catch-all turns any parse or FromXml exception into a false result, and
                    // it still assigns every out parameter, as the language requires.
                    selectLabelName = "";
                    designName = "";
                    autherName = "";
                    copyright = "";
                }
                // History is cleared even after a failed load, because FromXml may already have
                // changed the canvas partway through.
                manager.HistoryManager.Clear();
                return loaded;
            }
            finally
            {
                // The ignore is lifted before EndLoad is sent, so listeners handling EndLoad no
                // longer have property-change messages suppressed.
                manager.MessageCenter.RemoveIgnore((int)SCMessageType.SCObject_ChangeProperty);
                manager.MessageCenter.Send(new FcmxImplementerMessage_EndLoad());
            }
        }
    }
}
