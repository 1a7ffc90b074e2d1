/*
 * Holds one price change built from a detail row by GetInfo. UpdItemLastPrice consumes it, using
 * matecode, currentprice and cry_name. GetInfo never sets supplier or matename.
 */
using System;

namespace Mirorel.OA.InterfaceService.Models
{
    public class ProcurementPriceOrder
    {
        public string supplier_code { get; set; }
        public string supplier { get; set; }
        public string matecode { get; set; }
        public string matename { get; set; }
        public decimal? currentprice { get; set; }
        public decimal? lastprice { get; set; }
        public DateTime? effectivedate { get; set; }
        public string remarks { get; set; }
        public string flow { get; set; }
        public string unit_name { get; set; }
        public string cry_name { get; set; }
        public string sqr_name { get; set; }
        public string price_type { get; set; }
        public int? FStartQty { get; set; }
        public int? FEndQty { get; set; }
    }
}
