namespace IS.DaldeNia.Platform.Common.Delegates
{
    /// <summary>
    /// A callback with no arguments, run by a DAO at a fixed step (before an operation is committed).
    /// </summary>
    public delegate void SimpleEventHandler();
}
