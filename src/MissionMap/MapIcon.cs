/*
 * Caches its transform in Awake for map icon subclasses to use.
 */
using UnityEngine;

namespace MissionMap
{
	public class MapIcon : MonoBehaviour
	{
		[HideInInspector] public Transform _transform;


		protected virtual void Awake ()
		{
			_transform = transform;
		}

		protected virtual void Start ()
		{

		}
	}
}
