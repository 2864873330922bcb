/*
 * A treasure map location that fades in as the player comes near. Start collects the materials of
 * the set renderers and makes them transparent. Update turns the player's squared distance into an
 * alpha for all of them and makes the treasure selectable only when it is visible. It also turns
 * the listed transforms to face the camera around the vertical axis. Entering the trigger while
 * targeted records the TreasureID and raises the treasure event.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MissionMap
{
	public class MapTreasure : MapLocation
	{
		public TreasureID TreasureID;

		[SerializeField] RendererGroup[] fadeRenderers;
		[SerializeField] Transform[] faceCameraTransforms;
		MaterialGroup[] fadeMaterials;
		Transform player, mainCam;

		const float FADE_DISTANCE_START = 10000f;
		const float FADE_DISTANCE_MAX = 5000f;
		float distanceFactor;

		bool treasureSelectable;
		public override bool Selectable
		{
			get
			{
				return treasureSelectable;
			}
		}

		[System.Serializable]
		class RendererGroup
		{
			public Renderer[] Renderers;
			public string ShaderColor = "_Color";
		}

		[System.Serializable]
		class MaterialGroup
		{
			public Material Material;
			public Color DefaultColor;
			public string ShaderColor = "_Color";

			public MaterialGroup( Material material, string shaderColor )
			{
				Material = material;
				ShaderColor = shaderColor;
				// Read before Start sets the alpha to zero, so later fades keep the original RGB.
				DefaultColor = material.GetColor( shaderColor );
			}
		}

		protected override void Start()
		{
			base.Start();

			player = MissionMapEvents.RequestPlayer();
			mainCam = Camera.main.transform;

			List<MaterialGroup> materialList = new List<MaterialGroup>();
			for (int i = 0; i < fadeRenderers.Length; i++)
			{
				for (int j = 0; j < fadeRenderers[i].Renderers.Length; j++)
				{
					// Renderer.material returns this renderer's own material instance, so fading
					// does not change the shared material asset.
					materialList.Add( new MaterialGroup( fadeRenderers[i].Renderers[j].material, fadeRenderers[i].ShaderColor ) );
				}
			}

			fadeMaterials = materialList.ToArray();
			for (int i = 0; i < fadeMaterials.Length; i++)
			{
				Color col = fadeMaterials[i].Material.GetColor( fadeMaterials[i].ShaderColor );
				fadeMaterials[i].Material.SetColor( fadeMaterials[i].ShaderColor, new Color(col.r, col.g, col.b, 0f) );
			}
		}

		protected void Update()
		{
			float oldDistanceFactor = distanceFactor;

			// Uses squared distance: factor = (10000 - d²) / 5000, clamped to 0..1. It is 0 from
			// 100 units out and 1 within about 70.7; at 80 units, (10000 - 6400) / 5000 = 0.72.
			// Selectable needs more than 0.01, that is d² under 9950.
			distanceFactor = Mathf.Clamp01( ( Vector3.SqrMagnitude( player.position - _transform.position ) - FADE_DISTANCE_START ) / -FADE_DISTANCE_MAX );

			// Colors are set again only when the factor changes; it starts at 0 with alpha already
			// 0, so nothing is set while the player is far away.
			if( oldDistanceFactor != distanceFactor )
			{
				treasureSelectable = distanceFactor > 0.01f;

				for (int i = 0; i < fadeMaterials.Length; i++)
				{
					Color col = fadeMaterials[i].DefaultColor;
					fadeMaterials[i].Material.SetColor( fadeMaterials[i].ShaderColor, new Color(col.r, col.g, col.b, distanceFactor) );
				}
			}

			for (int i = 0; i < faceCameraTransforms.Length; i++)
			{
				faceCameraTransforms[i].LookAt( mainCam );
				// Keeps only the yaw so the billboards stay upright.
				faceCameraTransforms[i].eulerAngles = new Vector3( 0f, faceCameraTransforms[i].eulerAngles.y, 0f  );
			}
		}

		protected override void TriggerEnter()
		{
			// Unlike the base, there is no isColliding check; clearing isTargeted is what stops a
			// repeat, and the player's position is not saved.
			if( isTargeted )
			{
				isTargeted = false;

				PlayerData.CurrentTreasureID = TreasureID;
				MissionMapEvents.EnterTreasureLocation();
			}
		}
	}
}
