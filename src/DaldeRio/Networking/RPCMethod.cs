/*
 * Marker attribute that can go only on methods; it holds no data and does nothing by itself.
 */
using System;
using UnityEngine;

namespace DaldeRio.Networking {
    [AttributeUsageAttribute(AttributeTargets.Method)]
    public class RPCMethod : PropertyAttribute {
    }

}
