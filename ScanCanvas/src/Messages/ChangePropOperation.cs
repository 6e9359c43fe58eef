namespace ScanCanvas.Messages
{
    /// <summary>
    /// The kind of change a property-change message reports.
    /// </summary>
    public enum ChangePropOperation
    {
        Other,
        Move,
        Rotate,
        Stretch,
        Add,
        Remove,
        Set,
        Ungroup,
        UnionPath,
        Complete,
        SelectionChanged,
        SelectionLocked,
        SCOP_Lock,
        SCOP_SetGroupType,
        SCOP_SetIsFillPage,
        SCOP_ST_SetCutDrawType,
        SCOP_ST_SetIsPierce,
    }
}
