/*
 * Holds a reseller's code, name, postal address and contact details, plus a logo and remarks, as
 * plain string auto-properties with no behaviour.
 */
namespace PelmeLin
{
    public class Reseller
    {
        public string PAR_CODE { get; set; }
        public string PAR_NAME { get; set; }
        /// <summary>
        /// The address comes as three free lines, followed by the separate AREA, CITY, PIN and
        /// STATE fields.
        /// </summary>
        public string PAR_ADD1 { get; set; }
        public string PAR_ADD2 { get; set; }
        public string PAR_ADD3 { get; set; }
        public string AREA { get; set; }
        public string CITY { get; set; }
        public string PIN { get; set; }
        public string STATE { get; set; }
        public string CONTPERS { get; set; }
        public string TEL1 { get; set; }
        public string MOBNO { get; set; }
        public string EMAIL { get; set; }
        public string WEB { get; set; }
        public string LOGO { get; set; }
        public string REMARKS { get; set; }
    }
}
