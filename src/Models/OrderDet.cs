/*
 * Plain data holder for an order or an order line: order number and date, user, quantities,
 * amount, product fields and status texts, with no behaviour.
 */
namespace PelmeLin
{
    /// <summary>
    /// An order (getBooking summary) or one of its lines (getBooking details).
    /// </summary>
    public class OrderDet
    {
        public int ORDNO { get; set; }
        public string BILLDATE { get; set; }
        public string USERNAME { get; set; }
        public int QTY { get; set; }
        public int QUANTITY { get; set; }
        public decimal AMOUNT { get; set; }
        public string COMMENT { get; set; }
        public int SER_NO { get; set; }
        public string PRD_CODE { get; set; }
        public string PRD_NAME { get; set; }
        public string IMAGENAME { get; set; }
        public string PRDSTATUS { get; set; }
        /// <summary>
        /// ColorConverter turns this STATUS into the colour in which the line's remarks are shown.
        /// </summary>
        public string STATUS { get; set; }
        public string REMARKS { get; set; }
    }
}
