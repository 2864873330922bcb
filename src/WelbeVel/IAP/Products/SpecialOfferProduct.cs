/*
 * A default product that carries a serialized discount, exposed through Discount for
 * ISpecialOffer; nothing here applies the discount to prices.
 */
using UnityEngine;
using WelbeVel.IAP.SpecialOffers;

namespace WelbeVel.IAP.Products
{  
    public class SpecialOfferProduct : DefaultProduct, ISpecialOffer 
    {
        [SerializeField]
        [Header("Special Offer Info")]
        protected float discount;
        public float Discount
        {
            get { return discount;}
            set { discount = value; }
        }
    }
}
