/*
 * Abstract MonoBehaviour base that only holds a UI Image reference.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WelbeVel.UI;

public abstract class KeyItem : MonoBehaviour {

	public Image image;
}
