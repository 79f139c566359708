using System.Collections.Generic;

namespace PelmeLin
{
    /// <summary>
    /// A category tile (getCategory) or a menu entry (More). ORD 0 marks the heading row of a
    /// FAVORDER group.
    /// </summary>
    public class Tables
    {
        public int CCODE { get; set; }
        public string CATEGORY { get; set; }
        public string NAME { get; set; }
        public string PRD_IMAGE { get; set; }
        public int FAVORDER { get; set; }
        public int ORD { get; set; }
    }

    public class TablesGrp : List<Tables>
    {
        public string Heading { get; set; }
    }
}
