using System;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A form (special document) of a block, with its history of states.
    /// </summary>
    public class SpecialDocument : DomainObject
    {
        public int Number { get; set; }

        public bool? NoUSMT { get; set; }

        public long? SpecialDocumentBlock_Id { get; set; }

        public SpecialDocumentBlock SpecialDocumentBlock { get; set; }

        public ICollection<SpecialDocumentState> SpecialDocumentState { get; set; }

        public ICollection<OperationSpecialDocument> OperationSpecialDocument { get; set; }

        /// <summary>
        /// The newest state: latest ChangeDate, then the higher level of its type.
        /// </summary>
        public SpecialDocumentState CurrentState
        {
            get { return SpecialDocumentState.OrderByDescending(x => x.ChangeDate).ThenByDescending(x => x.SpecialDocumentStateType == null ? 0 : x.SpecialDocumentStateType.Level).FirstOrDefault(); }
        }

        /// <summary>
        /// The state with the latest ChangeDate.
        /// </summary>
        public SpecialDocumentState CurrentStateByChangedate
        {
            get { return SpecialDocumentState.OrderByDescending(x => x.ChangeDate).FirstOrDefault(); }
        }

        /// <summary>
        /// The newest state of type Issued (the issue of the form), or null.
        /// </summary>
        public SpecialDocumentState CurrentStateByGave
        {
            get { return SpecialDocumentState.Where(x => x.SpecialDocumentStateType_Id == (long)IS.DaldeNia.Platform.Core.Data.Enum.SpecialDocumentStateTypeEnum.Issued).OrderByDescending(x => x.ChangeDate).FirstOrDefault(); }
        }

        public string FormattedNumber
        {
            get { return Number.ToString(); }
        }

        public string SerieNumber
        {
            get { return (SpecialDocumentBlock == null ? "" : SpecialDocumentBlock.Serie + " ") + FormattedNumber; }
        }

        public SpecialDocument()
        {
            SpecialDocumentState = new List<SpecialDocumentState>();
            OperationSpecialDocument = new List<OperationSpecialDocument>();
        }
    }
}
