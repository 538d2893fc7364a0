using System;

namespace IS.DaldeNia.Platform.Core.Data.Interface
{
    /// <summary>
    /// An administrative violation operation; its resolution forms are issued on the resolution's time.
    /// </summary>
    public interface IAdministrativeViolationOperation
    {
        DateTime? GetResolutionCreatingDatetime { get; }
    }
}
