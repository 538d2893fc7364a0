using System.Collections.Generic;

namespace IS.DaldeNia.Platform.Core.Data.Interface
{
    /// <summary>
    /// An operation that may be a checkup, whose linked checkup operation's forms are issued with it.
    /// </summary>
    public interface ITempRegistrationOperation
    {
        bool IsCheckup { get; }

        long? GetCheckupId { get; }

        IEnumerable<SpecialDocument> GetCheckupSpecialDocument { get; }
    }
}
