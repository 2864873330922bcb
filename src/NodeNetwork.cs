/*
 * Keeps a list of navigation nodes, each bound to a Transform and to the Transforms it connects
 * to. GetNode looks a node up by Transform reference. GenerateNodesFromDummies rebuilds the list
 * from the Transforms found under this object's root, keeping only those whose names match the
 * keys, whose positions lie inside one of this object's BoxColliders and whose positions no kept
 * node already has. Generation fills in no connections.
 */
using UnityEngine;

public class NodeNetwork : MonoBehaviour
{
    [System.Serializable]
    public class Node
    {
        public Transform myTransform;
        /// <summary>
        /// GenerateNodesFromDummies leaves this at its empty default.
        /// </summary>
        public Transform[] NodeConnections = new Transform[0];
    }

    public Node[] Nodes = new Node[0];

    /// <summary>
    /// Gets the node.
    /// </summary>
    /// <returns>The node.</returns>
    /// <param name="nodeToFind">Node to find.</param>
    public Node GetNode(Transform nodeToFind) {
        Node node = null;
        foreach (Node n in Nodes) {
            if (n.myTransform == nodeToFind) {
                node = n;
                break;
            }
        }
        // When no node matches, the method logs an error and returns null, so callers must check
        // for null.
        if (node == null)
			Debug.LogError ("Node can't be found!");
        return node;
    }


    /// <summary>
    /// Generates the nodes from dummies.
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="ignoreKey">Ignore key.</param>
    public void GenerateNodesFromDummies(string key, string ignoreKey) {
        BoxCollider[] boxCols = this.GetComponents<BoxCollider> ();

        // Every earlier node is discarded, together with the connections set on it.
        Nodes = new Node[0];

        // The search covers the whole root hierarchy, including the root itself.
        Transform[] transforms = this.transform.root.gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform t in transforms) {
            if (t.name.Contains (key) && !t.name.Contains (ignoreKey)) {
                //check if it inside our box collider
                bool inRange = false;
                foreach (BoxCollider boxCol in boxCols) {
                    // With no BoxCollider on this object, no Transform is ever in range and Nodes
                    // stays empty.
                    if (boxCol.bounds.Contains (t.position)) {
                        inRange = true;
                        break;
                    }
                }

                if (!inRange)
                    continue;

                //check if it already exists
                bool exists = false;
                foreach (Node n in Nodes) {
                    if (n == null)
                        continue;
                    // Unity's Vector3 equality ignores tiny float differences, so dummies at
                    // practically the same spot become one node, owned by the first one found.
                    if (n.myTransform.position == t.position) {
                        exists = true;
                        break;
                    }
                }
                if (!exists) {
                    Debug.Log ("Create Node");
                    var node = new Node ();
                    node.myTransform = t;
                    Nodes = WelbeVel.Utility.UtilityFunctions.Add (Nodes, node);
                }
            }
        }
    }
}
