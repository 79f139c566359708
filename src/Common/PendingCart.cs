/*
 * Defines a pending-cart line, the cart that holds those lines, and db. db keeps the cart as one
 * JSON string under the "pendingcart" key of the application's properties. Pages read the cart
 * through db.pendingCart, deserialize and change it, and pass the reserialized JSON to
 * savePendingCart, or drop it with deletePendingCart.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace PelmeLin.Common
{
    /// <summary>
    /// A line of the local pending cart.
    /// </summary>
    public class product
    {
        public string PRDCATSINGLEID { get; set; }
        public string PRD_CODE { get; set; }
        public string PRD_BRD_NO { get; set; }
        public string PRD_NAME { get; set; }
        public string PRD_DESC { get; set; }
        public string PRD_UNIT { get; set; }
        public string PRDGSTRATE { get; set; }
        public decimal PRDMRP { get; set; }
        public string PRD_DP_NO { get; set; }
        public decimal PRD_DP_AMT { get; set; }
        public string IMAGENAME { get; set; }
        /// <summary>
        /// QTY and AMT are kept as text. CartOrder parses AMT as a decimal, and Details writes it
        /// as quantity times PRD_DP_AMT.
        /// </summary>
        public string QTY { get; set; }
        public string BILLDATE { get; set; }
        public string REMARKS { get; set; }
        public string AMT { get; set; }
        public string PRDRETNAME { get; set; }
        public string PRDSTATUS { get; set; }
    }

    public class pendingcart
    {
        /// <summary>
        /// Starts as an empty list, so a new cart serializes with an empty line list rather than
        /// null.
        /// </summary>
        public List<product> favoriles { get; set; } = new List<product>();
    }

    /// <summary>
    /// Keeps the pending cart as JSON in the application's properties.
    /// </summary>
    public class db
    {
        private const string key = "pendingcart";

        public string pendingCart()
        {
            if (Application.Current.Properties.TryGetValue(key, out object json))
                return json.ToString();
            // With nothing stored, an empty cart's JSON is returned, so callers always get
            // something to deserialize.
            return JsonConvert.SerializeObject(new pendingcart());
        }

        public void savePendingCart(string json)
        {
            Application.Current.Properties[key] = json;
            // The write to storage is started but not awaited, so this returns before it
            // completes.
            Application.Current.SavePropertiesAsync();
        }

        public void deletePendingCart()
        {
            Application.Current.Properties.Remove(key);
            Application.Current.SavePropertiesAsync();
        }
    }
}
