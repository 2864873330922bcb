using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

 /// <summary>
 /// Holds no behaviour; Start and Update are empty.
 /// </summary>
 public class ModuleItemDrag : MonoBehaviour { 
	 
	 // Use this for initialization 
	 void Start () { 
	 
	 } 
	 
	 // Update is called once per frame 
	 void Update () { 
	 
	 } 
 }
