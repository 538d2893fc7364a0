/*
 * Reads inspector rows from the vwInspector view with raw SQL. GetById and GetAll are overridden
 * so they query the view as well.
 */
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class InspectorViewDAO:AbstractDAO<InspectorView>
    {
        public InspectorViewDAO(UnitOfWorkBase context):base(context)
        {

        }

        public override InspectorView GetById(long Id)
        {
            // The doubled braces remain as {0} after interpolation, so Id is passed as a separate
            // argument rather than written into the text. Single throws if no row matches.
            return _unitOfWork.ExecuteQuery<InspectorView>($@"SELECT * FROM vwInspector WHERE Id = {{0}}", Id).Single();
        }

        public override List<InspectorView> GetAll()
        {
            // The % wildcards exclude any login that contains the marker text anywhere.
            return _unitOfWork.ExecuteQuery<InspectorView>($@"SELECT * FROM vwInspector WHERE Login NOT LIKE {{0}}", "%Автоматический%").ToList();
        }

        public List<InspectorView> Get(long? inspectorate_Id)
        {
            // Unlike the filtered branch, the null branch applies no login filter, so marker
            // accounts are included.
            if (inspectorate_Id == null)
            {
                return _unitOfWork.ExecuteQuery<InspectorView>($@"SELECT * FROM vwInspector").ToList();
            }
            else
            {
                return _unitOfWork.ExecuteQuery<InspectorView>($@"SELECT * FROM vwInspector WHERE Inspectorate_Id = {{0}} AND Login NOT LIKE {{1}}", inspectorate_Id, "%Автоматический%").ToList();
            }
        }
    }
}
