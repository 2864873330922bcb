/*
 * An enemy or tutorial ship on the map, built on MapCharacter. SpawnShip fetches its mesh and
 * enables its colliders. When a non-tutorial ship reaches its destination, it disables itself and
 * plays its spawn tween backwards. After the tween's duration it stops its agent, returns the mesh
 * to the pool and reports completion. The tutorial ship skips deactivation, the animations and
 * pause handling.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;

namespace MissionMap
{
	public class MapShip : MapCharacter
	{
		public EnemyShipData ShipData;

		public DOTweenAnimation ShipSpawnAnim;

		bool animComplete;

		Collider[] colliders;

		const string COLLISION_LAYER = "MapEnemy";
		int collisionLayerIndex;

		// for spawning
		public bool IsTutorialShip = false;

		protected override void Awake()
		{
			collisionLayerIndex = LayerMask.NameToLayer( COLLISION_LAYER );
			base.Awake();
			colliders = GetComponentsInChildren<Collider>();
			// Non-tutorial ships start with colliders off until SpawnShip turns them on.
			if(!IsTutorialShip)
			{
				SetShipActive( false );
			}
		}

		bool pathCoroutineStarted = false;
		float animDuration;
		public override void OnWithinStoppingDistance()
		{
			if(IsTutorialShip)
				return;
			
			SetShipActive(false);
			MissionMapEvents.ShipBecameInactive( transform );
			ShipSpawnAnim.DOPlayBackwards();

			// Base Update calls this every frame while in range, so this flag keeps only one
			// delayed completion running.
			if (!pathCoroutineStarted)
			{
				animDuration = ShipSpawnAnim.duration;
				StartCoroutine("DelayPathComplete");
			}
		}

		public void SetShipActive( bool active )
		{
			// do not want tutorialShip to be set inactive
			if(!active && IsTutorialShip)
				return;

            foreach(var col in colliders)
            {
                col.enabled = active;
            }

			if(active == true)
			{
				MissionMapEvents.ShipBecameActive( transform );
			}
			
			// no sails if inactive
			if(!active)
			{
				sailsActive = false;
			}
		}

		public void SpawnShip()
		{
			// The ship type's name is the pool key; DelayPathComplete uses the same key when it
			// returns the mesh.
			SpawnMesh( ShipData.ShipType.ToString(), collisionLayerIndex, ShipData.Faction);
			SetShipActive( true );
		}

        public void ForceScale()
        {
            // Stopped by name, the same way it was started, so a pending return to the pool is
            // cancelled.
            StopCoroutine("DelayPathComplete");
            pathCoroutineStarted = false;
            MeshParent.DOScale(2.5f, 0.5f);
        }

		public void PlaySpawnAnimation()
		{
			if(IsTutorialShip)
				return;

			// Rewinding first makes the tween replay from its start, even after it was played
			// backwards.
			ShipSpawnAnim.DORewind();
			ShipSpawnAnim.DOPlayForward();
		}
		public void SkipSpawnAnimation()
		{
			// tutorial ship has no animation to speak of 
			if(IsTutorialShip)
				return;

			ShipSpawnAnim.DOComplete();

		}

		public void PlayDespawnAnimation()
		{
		}

		void InstantiateNewShip()
		{
		}

		IEnumerator DelayPathComplete()
		{
			pathCoroutineStarted = true;
			float remainingTime = animDuration;
			// Counts the tween's duration down by frame time, one frame per loop pass.
			while (remainingTime > 0.0f)
			{
				yield return null;
				remainingTime -= Time.deltaTime;
			}
			if (!IsTutorialShip)
			{
				navAgent.Stop();
				MissionMapEvents.SendToShipPool(shipMesh, ShipData.ShipType.ToString());
				MissionMapEvents.ShipPathComplete( transform );
			}
			pathCoroutineStarted = false;
		}

		protected override void OnMapPaused(bool _paused)
		{
			if(IsTutorialShip)
				return;
				
			// Pausing also pauses the spawn tween, and resuming continues it, so the despawn
			// timing follows the map pause.
			base.OnMapPaused(_paused);
			if( paused )
			{
				ShipSpawnAnim.DOPause();
			}
			else
			{
				ShipSpawnAnim.DOPlay();
			}
		}
	}
}
