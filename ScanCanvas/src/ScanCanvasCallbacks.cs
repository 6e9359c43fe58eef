namespace ScanCanvas
{
    /// <summary>
    /// Called for each object of a walk through nested containers; returning false stops the
    /// walks that honour it.
    /// </summary>
    public delegate bool CheckObjectCallback(IScanCanvasObject obj);

    /// <summary>
    /// Called for each object of a walk through nested containers with the object as a group or
    /// as a free form, the other being null; returning false stops the walks that honour it.
    /// </summary>
    public delegate bool CheckGroupOrFormCallback(IGroup group, IFreeForm form);

    /// <summary>
    /// Called for each object on the canvas.
    /// </summary>
    public delegate void GetAllObjectsCallback(IScanCanvasObject obj);

    /// <summary>
    /// Called for each layer or group of an ordered walk; depth counts the nesting. The result
    /// is handed to the calls for the container's members as their container.
    /// </summary>
    public delegate object ContainerCallback(int depth, object container, Group.OrderedContainerInfo info);
}
