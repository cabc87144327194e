/*
 * Captures a sheet object as an XML string, together with its id and undo/redo ids, when
 * constructed, and rebuilds a new object from that string each time SheetObject is read. Writing
 * and reading both define the same serialization condition, and every rebuilt object gets the
 * stored ids back.
 */
using System;
using System.Xml;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
  public class SheetObjectCommandValue
  {
    readonly string m_ObjectId;
    readonly string m_SerializedObjectStream;
    readonly Guid m_UndoRedoId;
    readonly Guid m_FirstSubElementUndoRedoId = Guid.Empty;

    public SheetObjectCommandValue(ISheetObject sheetObject)
    {
      // The argument must be a SheetObject, since the undo/redo ids are read from that class.
      SheetObject internalSheetObject = sheetObject as SheetObject;
      m_ObjectId = sheetObject.Id;
      m_UndoRedoId = internalSheetObject.UndoRedoId;
      m_FirstSubElementUndoRedoId = internalSheetObject.FirstSubElementUndoRedoId;
      m_SerializedObjectStream = SerializeSheetObject(sheetObject);
    }

    public string ObjectId
    {
      get { return m_ObjectId; }
    }

    public Guid UndoRedoId
    {
      get { return m_UndoRedoId; }
    }

    public Guid FirstSubElementUndoRedoId
    {
      get { return m_FirstSubElementUndoRedoId; }
    }

    public ISheetObject SheetObject
    {
      // Each read deserializes again, so every caller gets its own instance, and changing it
      // leaves the stored stream untouched.
      get { return DeserializeSheetObject(); }
    }

    private ISheetObject DeserializeSheetObject()
    {
      if (String.IsNullOrEmpty(m_SerializedObjectStream)) return null;

      XmlDocument document = new XmlDocument();
      document.LoadXml(m_SerializedObjectStream);

      CmDataReader dataReader = new CmDataReader(document, SheetDescription.GetKnownTypes());
      // This define must match the one in SerializeSheetObject, so conditional members are read
      // the way they were written.
      dataReader.Conditions.AddDefine("ClipboardSerializationCondition",
        "ClipboardSerializationCondition");

      ISheetObject restoredSheetObject = dataReader.Source.ReadKnownObject<ISheetObject>("SheetObject");

      // make sure that ID and Undo/Redo ID is constant
      SheetObject internalSheetObject = restoredSheetObject as SheetObject;
      internalSheetObject.Id = ObjectId;
      internalSheetObject.UndoRedoId = UndoRedoId;
      internalSheetObject.FirstSubElementUndoRedoId = FirstSubElementUndoRedoId;

      return restoredSheetObject;
    }

    private static string SerializeSheetObject(ISheetObject sheetObject)
    {
      CmDataWriter dataWriter = new CmDataWriter();
      dataWriter.Conditions.AddDefine("ClipboardSerializationCondition",
        "ClipboardSerializationCondition");
      dataWriter.Target.WriteObject("SheetObject", sheetObject);
      // InnerXml holds the whole document as one string, which DeserializeSheetObject loads back
      // with LoadXml.
      return dataWriter.XmlDocument.InnerXml;
    }
  }
}
