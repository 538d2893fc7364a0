/*
 * Looks up the dictionary name for a special document type, using a fixed table that maps type ids
 * to dictionary row ids.
 */
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTDictionarySpecialDocumentTypeDAO : AbstractDAO<USMTDictionarySpecialDocumentType>
    {
        public USMTDictionarySpecialDocumentTypeDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Returns an empty string when type_Id is null, is not in the switch, or is 1 without
        /// subtype 64. Otherwise it loads the mapped row by id and returns its Name. For example,
        /// type 9 maps to row 4, and type 1 with subtype 64 maps to row 17.
        /// </summary>
        public string GetBySpecialDocumentType(long? type_Id, long? subtype_Id)
        {
            long? id = null;
            if (type_Id.HasValue)
            {
                switch (type_Id.Value)
                {
                    // Type 1 is the only case that depends on the subtype; any other subtype
                    // leaves id null.
                    case 1:
                        if (subtype_Id == 64) { id = 17; }
                        break;
                    case 3:
                        id = 28;
                        break;
                    case 4:
                        id = 7;
                        break;
                    case 5:
                        id = 1;
                        break;
                    case 7:
                        id = 31;
                        break;
                    case 8:
                        id = 15;
                        break;
                    case 9:
                        id = 4;
                        break;
                    case 11:
                        id = 13;
                        break;
                    case 12:
                        id = 18;
                        break;
                    case 13:
                        id = 19;
                        break;
                    case 14:
                        id = 8;
                        break;
                    case 15:
                        id = 14;
                        break;
                    case 16:
                        id = 5;
                        break;
                    case 17:
                        id = 23;
                        break;
                    case 18:
                        id = 9;
                        break;
                    case 19:
                        id = 11;
                        break;
                }
            }

            if (!id.HasValue) { return ""; }
            return GetById(id.Value).Name;
        }
    }
}
