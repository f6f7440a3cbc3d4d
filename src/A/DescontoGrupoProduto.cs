/*
 * Looks up a product-group Guid in GrpProdRow and returns that row's CLIDSCGPRD_ID or PEDMIN. If
 * the group is absent it returns Guid.Empty or 0. A just forwards to getServ.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
namespace A
{
    internal class DescontoGrupoProduto
    {
        internal Dictionary<Guid, commerce.DB.CLIDSCGPRD> GrpProdRow { get; set; }

        internal Guid getServ(Guid GrpProd) =>
            GrpProdRow.ContainsKey(GrpProd) ? GrpProdRow[GrpProd].CLIDSCGPRD_ID : Guid.Empty;

        internal Guid A(Guid GrpProd) => getServ(GrpProd);

        internal decimal getMinOrderValue(Guid GrpProd) =>
            GrpProdRow.ContainsKey(GrpProd) ? GrpProdRow[GrpProd].PEDMIN : 0;
    }
}
