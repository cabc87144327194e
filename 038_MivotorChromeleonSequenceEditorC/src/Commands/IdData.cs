namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// A value together with the id it belongs to (an injection's id or its index, with the data an
    /// undoable grid command keeps for it). Written from the callers in 038.
    /// </summary>
    public class IdData<TId, TData>
    {
        public IdData(TId id, TData data)
        {
            Id = id;
            Data = data;
        }

        public TId Id { get; private set; }

        public TData Data { get; set; }
    }
}
