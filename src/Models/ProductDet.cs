using System.Collections.Generic;
using System.ComponentModel;

namespace PelmeLin
{
    /// <summary>
    /// A product row of the catalogue (getPrdList, getProducts, Miscsearch, getBanner). BACKCOLOR
    /// highlights an unseen new arrival; clearing it updates the list row.
    /// </summary>
    public class ProductDet : INotifyPropertyChanged
    {
        private string backcolor;

        public event PropertyChangedEventHandler PropertyChanged;

        public string CODE { get; set; }
        public string PRD_CODE { get; set; }
        public string PRD_NAME { get; set; }
        public string CATEGORY { get; set; }
        public string SUBCATG { get; set; }
        public string SUBSUBCATG { get; set; }
        public string IMG { get; set; }
        public string IMG1 { get; set; }
        public string IMG2 { get; set; }
        public string IMG3 { get; set; }
        public int IMGYESNO1 { get; set; }
        public int IMGYESNO2 { get; set; }
        public int IMGYESNO3 { get; set; }
        public string TIMG { get; set; }
        public List<PrdImg> PIMG { get; set; }
        public string MCARTON { get; set; }
        public string INNERPACK { get; set; }
        public decimal RATE { get; set; }
        public decimal MRP { get; set; }
        public decimal DISC { get; set; }
        public int MOQ { get; set; }
        public string PRD_UNIT { get; set; }
        public string PRD_SPEC { get; set; }
        public string YOUTUBE { get; set; }
        public string HSN_SC { get; set; }
        public decimal GSTTAX { get; set; }
        public int INSTOCK { get; set; }
        public string SEARCHTEXT { get; set; }
        public int SEARCHORD { get; set; }

        public string BACKCOLOR
        {
            get => backcolor;
            set
            {
                backcolor = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BACKCOLOR)));
            }
        }
    }

    /// <summary>
    /// One picture of a product; PRD_CODE1 is set on the main picture only.
    /// </summary>
    public class PrdImg
    {
        public string PRD_IMG { get; set; }
        public string PRD_CODE { get; set; }
        public string PRD_CODE1 { get; set; }
    }

    /// <summary>
    /// A group of products under a heading; HeadType tells new arrivals (1) from related ones (2).
    /// </summary>
    public class ProductDetGrp : List<ProductDet>
    {
        public string Heading { get; set; }
        public int HeadType { get; set; }
        public IList<ProductDet> detail => this;
    }
}
