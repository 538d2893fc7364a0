/*
 * Records one state of a form at a date, with its type and the inspector who set it.
 * SpecialDocument reads its list of these states to pick the current one, so ChangeDate and the
 * type's Level decide which state wins.
 */
using System;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A state of a form from a date on, set by an inspector.
    /// </summary>
    public class SpecialDocumentState : DomainObject
    {
        public DateTime? ChangeDate { get; set; }

        public long? SpecialDocumentStateType_Id { get; set; }

        public SpecialDocumentStateType SpecialDocumentStateType { get; set; }

        public long? Inspector_Id { get; set; }

        public Inspector Inspector { get; set; }

        public long? SpecialDocument_Id { get; set; }

        public SpecialDocument SpecialDocument { get; set; }

        public SpecialDocumentState()
        {
        }

        /// <summary>
        /// Sets only the ids and leaves the type object null, so SpecialDocument.CurrentState ranks
        /// this state at level 0. Of two states with the same date, one whose loaded type has level
        /// 2 comes first.
        /// </summary>
        public SpecialDocumentState(DateTime changeDate, long specialDocumentStateType_Id)
        {
            ChangeDate = changeDate;
            SpecialDocumentStateType_Id = specialDocumentStateType_Id;
        }

        public SpecialDocumentState(DateTime changeDate, long specialDocumentStateType_Id, SpecialDocument specialDocument,
            SpecialDocumentStateType specialDocumentStateType, Inspector inspector)
            : this(changeDate, specialDocumentStateType_Id)
        {
            SpecialDocument = specialDocument;
            SpecialDocumentStateType = specialDocumentStateType;
            Inspector = inspector;
        }
    }
}
