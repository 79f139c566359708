namespace PelmeLin
{
    /// <summary>
    /// A sub-category's sub-sub-categories, with its new arrivals: SubCatg one level down.
    /// </summary>
    public class SubSubCatg : SubCatg
    {
        public SubSubCatg(string code, bool modal) : base(code, modal, "SS")
        {
        }
    }
}
