/*
 * Builds store buttons at startup. Awake takes every product from the IAPManager singleton and
 * keeps the DefaultProduct entries flagged ShowUI whose runtime type is among the configured type
 * names, or all of them when no names are configured. It sorts them and instantiates one copy of
 * Prefab per product under SpawnParent. Sorting is a price sort followed by OrderList. Each
 * spawned IAPButtonDefault is handed its product and recorded in CurrentProducts. OrderList,
 * CreateButtons and CreateIAPButton are virtual, so subclasses can replace the ordering or the way
 * buttons are made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WelbeVel.IAP.Products;
using WelbeVel.Utility;

namespace WelbeVel.IAP.UI
{
    public class IAPLoadUIPrefabs : MonoBehaviour
    {
        public enum OrderByType
        {
            Ascend,
            Descend
        }

        public enum OrderPropertyType
        {
            Price,
            Name,
            Id
        }

        protected List<IAPButtonDefault> currentProducts = new List<IAPButtonDefault>();

        /// <summary>
        /// Type names resolved with Type.GetType in Awake; an empty array turns the type filter
        /// off.
        /// </summary>
        [IAPType]
        public string[] Types;

        public OrderPropertyType OrderProperty;
        public OrderByType OrderBy;

        /// <summary>
        /// Filled by CreateIAPButton with one entry per spawned prefab, in spawn order, so it
        /// follows the sorted order from Awake.
        /// </summary>
        public List<IAPButtonDefault> CurrentProducts
        {
            get
            {
                return currentProducts;
            }
        }

        public GameObject Prefab;
        public Transform SpawnParent;

        protected virtual void Awake()
        {
            // Without a prefab nothing is spawned and CurrentProducts stays empty.
            if (Prefab == null)
            {
                Debug.LogError("IAPButtonPrefab is NULL");
                return;
            }

            if (SpawnParent == null)
            {
                // With no parent assigned, buttons are spawned as children of this object.
                SpawnParent = transform;
            }

            var types = new Type[(Types.Length)];

            for (int i = 0; i < Types.Length; i++)
            {
                // Type.GetType yields null for a name it cannot resolve; since a product's
                // GetType() is never null, such an entry matches nothing.
                types[i] = Type.GetType(Types[i]);
            }

            var pr = Singleton<IAPManager>.Instance.GetAllProducts();

            var products = new List<DefaultProduct>();

            for (int i = 0; i < pr.Length; i++)
            {
                // Products that are not DefaultProduct are dropped, as are those with ShowUI off.
                var product = pr[i] as DefaultProduct;

                if (product != null && product.ShowUI)
                {
                    if (Types.Length == 0)
                    {
                        products.Add(product);
                    }
                    else if (types.Contains(product.GetType()))
                    {
                        products.Add(product);
                    }
                }
            }
            
            // OrderList then orders by OrderProperty; this price sort only breaks its ties.
            switch (OrderBy)
            {
                case OrderByType.Ascend:
                    products = products.OrderBy(x => x.Price).ToList();
                    break;
                case OrderByType.Descend:
                    products = products.OrderByDescending(x => x.Price).ToList();
                    break;
            }
            // Example with Ascend and Name: X("b", price 3), Y("a", 2), Z("b", 1) are first
            // price-sorted to Z, Y, X; the name sort then gives Y, Z, X, with Z kept ahead of X by
            // the earlier price order.
            products = OrderList(products);

            CreateButtons(products);
        }

        /// <summary>
        /// Returns a new sorted list for each known OrderBy and OrderProperty pair; an enum value
        /// outside these cases falls through and returns the input list unchanged.
        /// </summary>
        protected virtual List<DefaultProduct> OrderList(List<DefaultProduct> products)
        {
            switch (OrderBy)
            {
                case OrderByType.Ascend:
                    switch (OrderProperty)
                    {
                        case OrderPropertyType.Price:
                            return products.OrderBy(x => x.Price).ToList();
                        case OrderPropertyType.Name:
                            // Sorts on the name property with the default string comparer, not on
                            // ID.
                            return products.OrderBy(x => x.name).ToList();
                        case OrderPropertyType.Id:
                            return products.OrderBy(x => x.ID).ToList();
                    }
                    break;
                case OrderByType.Descend:
                    switch (OrderProperty)
                    {
                        case OrderPropertyType.Price:
                            return products.OrderByDescending(x => x.Price).ToList();
                        case OrderPropertyType.Name:
                            return products.OrderByDescending(x => x.name).ToList();
                        case OrderPropertyType.Id:
                            return products.OrderByDescending(x => x.ID).ToList();
                    }
                    break;
            }

            return products;
        }

        protected virtual void CreateButtons(List<DefaultProduct> products)
        {
            foreach (var item in products)
            {
                CreateIAPButton(item);
            }
        }


        protected virtual void CreateIAPButton(IAPProduct product)
        {
            var go = Instantiate(Prefab.gameObject, SpawnParent);
            go.name = product.ID;
            
            // The cast throws InvalidCastException if the prefab root has a plain Transform, so
            // Prefab must be a UI object.
            var rect = (RectTransform)go.transform;
            rect.ResetLocalRectTransform();

            // The button may sit on the root or on a child; the root is checked first.
            var iapButton = go.GetComponent<IAPButtonDefault>() ?? go.GetComponentInChildren<IAPButtonDefault>();
            
            if (iapButton != null)
            {
                iapButton.SetProduct(product);
            }

            currentProducts.Add(iapButton);
        }
    }
}
