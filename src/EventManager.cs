/*
 * Acts as a global, static message hub: input, gameplay, UI, network and menu code reach each
 * other only through the static events declared here, so a sender never needs a reference to a
 * receiver. A C# event can be invoked only inside its declaring class, so each event has a public
 * static raiser method below. Most raisers check for subscribers and then pass the caller's
 * arguments straight to the delegate. A few raisers pull a value back and fall back to a fixed
 * default when nothing is subscribed. Others pass a callback that a subscriber may answer. The
 * class keeps no fields besides the static invocation lists, and handlers run in the order they
 * subscribed.
 */
using UnityEngine;
using System;

using BehaviorDesigner.Runtime;

using DaldeRio.Networking;

/// <summary>
/// Declared as a plain class, but every member is static or a nested delegate type, so an instance
/// gives access to nothing; callers use the type name directly.
/// </summary>
public class EventManager {

    /// <summary>
    /// Parameterless handler type used by the plain notifications, such as fire input, the mission,
    /// wave and ally order events, and the application lifecycle events.
    /// </summary>
    public delegate void Event ();
    public delegate void GenericDelegate<T> (T item);
    public delegate void GenericDoubleDelegate<T, Y> (T item1, Y item2);
    /// <summary>
    /// Return-value delegate with no arguments; when several handlers are attached, invoking it
    /// yields only the value returned by the last handler, so the raisers built on it report a
    /// single answer.
    /// </summary>
    public delegate T GenericReturn<T> ();
    public delegate void GenericTripleDelegate<T, Y, Z> (T item1, Y item2, Z item3);
    /// <summary>
    /// Takes and returns the same type; OnRequestSpawnProjectile and OnRequestEnemy use it to hand
    /// in a GameObject and get a GameObject back.
    /// </summary>
    public delegate T ReturnDelegate<T> (T item);
    /// <summary>
    /// Shares its name with the one-type version, but the argument is Y and the result is T, so
    /// ReturnDelegate&lt;int, ProjectileType&gt; maps a projectile type to an int.
    /// </summary>
    public delegate T ReturnDelegate<T, Y> (Y item);
    
    /// <summary>
    /// Any class can add a handler with += and remove it with -=, but only this class can invoke
    /// the event. A handler stays in the static list until it is removed, so a subscriber that
    /// never unsubscribes keeps being called on later raises.
    /// </summary>
    public static event GenericDelegate<float> OnSteeringInputChanged;
    public static event GenericDelegate<float> OnThrottleInputChanged;
    public static event GenericDelegate<float> OnBrakeInputChanged;

    public static event Event OnFireInput;

    public static event Event OnSteeringWheelReleased;

    public static event GenericDelegate<Vector3> OnTouchInputBattleMap;
    public static event GenericDoubleDelegate<Vector3, Vector3> OnDragInputBattleMap;

    /// <summary>
    /// The Set and Changed pairs here, like the zoom and camera yaw pairs below, are separate
    /// events with separate invocation lists; raising one never raises the other.
    /// </summary>
    public static event GenericDelegate<float> OnXAccelerationSet;
    public static event GenericDelegate<float> OnYAccelerationSet;

    public static event GenericDelegate<float> OnXAccelerationChanged;
    public static event GenericDelegate<float> OnYAccelerationChanged;

    public static event GenericDelegate<float> OnZoomChanged;
    public static event GenericDelegate<float> OnSetZoom;

    public static event GenericDelegate<bool> OnFreezeGame;

    /// <summary>
    /// OnRegisterPlayer pushes a Transform out to listeners, while OnRequestPlayer pulls one back
    /// through RequestPlayer; nothing here links the two, so some handler must subscribe to the
    /// second to answer requests.
    /// </summary>
    public static event GenericDelegate<Transform> OnRegisterPlayer;
    public static event GenericReturn<Transform> OnRequestPlayer;

    public static event GenericDelegate<Transform> OnRegisterEnemy;
    public static event GenericDelegate<Transform> OnUnregisterEnemy;

    public static event GenericDelegate<Transform> OnRegisterTargetEnemy;

    public static event GenericDelegate<Transform> OnRegisterAlly;

    public static event Event        OnSaveAllyHealth;

    public static event GenericDelegate<Transform> OnTargetChanged;
    /// <summary>
    /// Carries a callback instead of returning a value: a subscriber is expected to call the
    /// Action&lt;Transform&gt; with its choice, and the raiser does nothing with the callback
    /// itself.
    /// </summary>
    public static event GenericDelegate<Action<Transform>> OnRequestBestVisibleTarget;

    public static event GenericDoubleDelegate<Transform, float> OnRegisterShipSize;

    public static event GenericDelegate<float> OnGunsFired;
    public static event GenericDelegate<float> OnShipRammed;

    public static event GenericDelegate<float> OnCameraYawChanged;
    public static event GenericDelegate<float> OnSetCameraYaw;

    /// <summary>
    /// RequestSpawnProjectile forwards its GameObject to this event and returns whatever the last
    /// handler returns.
    /// </summary>
    public static event ReturnDelegate<GameObject> OnRequestSpawnProjectile;
    public static event GenericDelegate<GameObject> OnDespawnProjectile;

    public static event GenericDelegate<ProjectileType> OnAmmoTypeChanged;

    public static event GenericDoubleDelegate<bool, Health> OnBoardingTriggered;
    public static event GenericDelegate<bool> OnBoardingComplete;
    public static event GenericReturn<bool> OnIsBoardingComplete;

    public static event GenericDelegate<Transform> OnRegisterDestination;
    public static event GenericDelegate<Transform> OnUnregisterDestination;

    public static event Event OnBoardingIsOver;
    
    public static event GenericDoubleDelegate<Transform, float> OnShipInFiringRange;
    public static event Event OnNoShipInFiringRange;

    public static event Event OnTreasureCloseDistance;
    public static event Event OnTreasureMediumDistance;
    public static event Event OnTreasureFarDistance;

    public static event Event OnStartTreasureMission;
    public static event Event OnFireSpecial;

    public static event GenericDelegate<float> OnTimeScaleChanged;

    /// <summary>
    /// The array is passed by reference, so if a handler changes an element, the caller's array
    /// changes too.
    /// </summary>
    public static event GenericDelegate<bool[]> OnFireDirectionsSet;
    public static event GenericDelegate<float> OnPlayerHealthChanged;
    public static event GenericDelegate<float> OnPlayerSailIntegrityChanged;
    public static event GenericDoubleDelegate<float, int> OnPlayerCrewChanged;
    public static event GenericDelegate<float> OnPlayerSpeedChanged;
    public static event GenericDoubleDelegate<float, float> OnCooldownChanged;
    public static event GenericDoubleDelegate<int, bool> OnSailSpeed;
    public static event Event OnPlayerDied;

    public static event GenericDelegate<Vector3> OnDropPickup;
    public static event GenericDoubleDelegate<PickupType, float> OnPickup;

    public static event GenericDelegate<Action<ProjectileType, int>> OnRequestAmmoAmounts;
    /// <summary>
    /// Answers synchronously with a count for one ProjectileType, unlike OnRequestAmmoAmounts
    /// above, which reports through a callback.
    /// </summary>
    public static event ReturnDelegate<int, ProjectileType> OnRequestAmmoAmount;
    public static event GenericDoubleDelegate<ProjectileType, int> OnAmmoUsed;
    public static event GenericDelegate<ProjectileType> OnUseSpecialWeapon;

    public static event GenericDelegate<Action<SpecialType, int>> OnRequestSpecialAmount;
    public static event GenericDoubleDelegate<SpecialType, int> OnSpecialClick;
    public static event GenericDoubleDelegate<SpecialType, int> OnSpecialUsed;
    /// <summary>
    /// Maps a SpecialType to a float through ReturnDelegate&lt;float, SpecialType&gt;;
    /// RequestSpecialDamage raises it.
    /// </summary>
    public static event ReturnDelegate<float, SpecialType> OnRequestSpecialDamage;

    public static event Event OnPlayerLootEnter;
    public static event Event OnPlayerLootExit;
    public static event Event OnShowLoot;
    public static event GenericReturn<InventoryItem[]> OnRequestObtainedLoot;

    public static event Event OnPlayerTreasureEnter;
    public static event Event OnPlayerTreasureExit;
    public static event Event OnShowTreasure;
    public static event Event OnHideTreasure;

    // pvp events
    public static event GenericTripleDelegate<NetworkGameObject, ProjectileType, float> OnNetworkPlayerReceivedDamage;
    public static event GenericDelegate<Transform>     OnNetworkPlayerSpawned;
    public static event GenericDelegate<Transform>     OnNetworkPlayerDestroyed;
    public static event Event                          OnNetworkPlayerRequestRespawn;

    /// <summary>
    /// Unlike the other events, this name has On in the middle rather than at the start; its raiser
    /// is NetworkMatchTimeLeftUpdated.
    /// </summary>
    public static event GenericDelegate<int>                NetworkMatchOnTimeLeftUpdated;

    public static event ReturnDelegate<GameObject>      OnRequestEnemy;

    public static event GenericDelegate<Transform>     OnShipRecycle;
    public static event GenericDelegate<Transform>     OnShipBecameVisible;
    public static event GenericDelegate<Transform>     OnShipBecameInvisible;
    public static event GenericDelegate<Transform>     OnEnemyHit;

    public static event Event OnPreKillPlayer;
    public static event Event OnPlayerKilled;
    public static event GenericDelegate<Transform>  OnEnemyKilled;
    public static event GenericDelegate<Transform>  OnAllyKilled;

    // Wave system

    public static event GenericDelegate<int>   OnWaveStart;
    public static event GenericDelegate<int>   OnWaveClear;
    public static event GenericDelegate<int>   OnWaveFailed;
    public static event Event                  OnWaveClearAnimationFinished;
    public static event Event                  OnWaveFailAnimationFinished;
    public static event Event                  OnEmergencyRepairShip;
    public static event Event                  OnRestartEndless;

    // Ally Cmds

    public static event Event                  OnOrderAttack;
    public static event Event                  OnOrderFollow;
    public static event Event                  OnOrderStay;
    public static event Event                  OnOrderTakeCommand;

    // Main
    public static event Event           OnPreMissionComplete;
    public static event Event           OnMissionComplete;
    public static event Event           OnMissionFail;

    public static event GenericDelegate<int>                OnSetCampaign;
    public static event GenericDelegate<int>                OnSetMission;
    /// <summary>
    /// Typed with SharedInt from the imported BehaviorDesigner runtime, while the raiser
    /// SetDifficulty takes a plain int, so handlers receive the value as a SharedInt.
    /// </summary>
    public static event GenericDelegate<SharedInt>          OnSetDifficulty;
    public static event GenericReturn<float>                OnRequestDifficulty;

    public static event Event                               OnLoadNextMission;
    public static event Event                               OnRestartMission;
    public static event Event                               OnLoadMenu;

    public static event Event                               OnDifficultyCompleted;
    public static event Event                               OnShowWinScreen;
    public static event Event                               OnShowFailScreen;

    public static event GenericDelegate<int>                OnFactionChanged;

    public static event GenericDelegate<RectTransform>      OnPlayQuestCompleteEffect;

    // Button drag
    public static event GenericDoubleDelegate<string, bool>  OnKeyDrag;
    public static event Event                                OnKeyPoolRefresh;

    // Commander UI events
    public static event Event OnShowAllyCommandScreen;
    public static event Event OnHideAllyCommandScreen;

    // Camera events
    public static event GenericDelegate<Transform>          OnRegisterCameraPoint;

    public static event Event                               OnLanguageChanged;

    public static event Event                               OnLoadScene;
    public static event Event                               OnApplicationQuit;
    public static event Event                               OnApplicationPaused;
    public static event Event                               OnApplicationLostFocus;
    public static event Event                               OnSaveIAPPurchase;

	/// <summary>
	/// The control-setup events come in request and changed pairs. Their raisers are
	/// GetMovementControl, SetMovementControl, GetCameraControl and SetCameraControl, whose names
	/// do not match the event names.
	/// </summary>
	public static event GenericDelegate<Action<Vector2>>   OnRequestTargettingLocation;
	public static event GenericDelegate<Action<Transform>> OnRequestTarget;

	public static event GenericDelegate<Action<int>>       OnMovementControlSetup;
    public static event GenericDelegate<int>               OnMovementSetupChanged;
	public static event GenericDelegate<Action<int>>       OnRequestRotateControlSetup;
	public static event GenericDelegate<int>               OnRotateControlSetupChanged;



    // Event callers
    // --------------------------------------------------------------------
	
	public static void UpdateSteeringInputChanged( float input )
	{
		// The null check is needed because a C# event with no subscribers is null, and invoking it
		// would throw NullReferenceException; with the check, raising an event nobody listens to
		// does nothing.
		if( OnSteeringInputChanged != null )
		{
			// Handlers run synchronously on the caller's thread, in subscription order; if one
			// throws, the remaining handlers are skipped and the exception propagates to whoever
			// called this method.
			OnSteeringInputChanged( input );
		}
	}

    public static void UpdateThrottleInputChanged( float input )
    {
        if( OnThrottleInputChanged != null )
        {
            OnThrottleInputChanged ( input );
        }
    }

    public static void UpdateBrakeInputChanged( float input )
    {
        if( OnBrakeInputChanged != null )
        {
            OnBrakeInputChanged ( input );
        }
    }

    public static void FireInput()
    {
        if( OnFireInput != null )
        {
            OnFireInput ();
        }
    }

    public static void TouchInputBattleMap( Vector3 input )
    {
        if( OnTouchInputBattleMap != null )
        {
            OnTouchInputBattleMap( input );
        }
    }

    public static void DragInputBattleMap( Vector3 pos, Vector3 pos2 )
    {
        if( OnDragInputBattleMap != null )
        {
            OnDragInputBattleMap( pos, pos2 );
        }
    }

    public static void SetXAcceleration( float input )
    {
        if( OnXAccelerationSet != null )
        {
            OnXAccelerationSet( input );
        }
    }

    public static void SetYAcceleration( float input )
    {
        if( OnYAccelerationSet != null )
        {
            OnYAccelerationSet( input );
        }
    }

    public static void UpdateXAcceleration( float input )
    {
        if( OnXAccelerationChanged != null )
        {
            OnXAccelerationChanged( input );
        }
    }

    public static void UpdateYAcceleration( float input )
    {
        if( OnYAccelerationChanged != null )
        {
            OnYAccelerationChanged( input );
        }
    }

    public static void ZoomChanged( float input )
    {
        if( OnZoomChanged != null )
        {
            OnZoomChanged( input );
        }
    }

    public static void SetZoom( float zoom )
    {
        if( OnSetZoom != null )
        {
            OnSetZoom ( zoom );
        }
    }
    
    /// <summary>
    /// Only broadcasts the flag; unlike ChangeTimeScale, it never touches Time.timeScale itself, so
    /// any freezing is up to the handlers.
    /// </summary>
    public static void FreezeGame( bool state )
    {
        if( OnFreezeGame != null )
        {
            OnFreezeGame( state );
        }
    }

    public static void SteeringWheelReleased()
    {
        if( OnSteeringWheelReleased != null )
        {
            OnSteeringWheelReleased (  );
        }
    }

    public static void RegisterPlayer( Transform tr )
    {
        if( OnRegisterPlayer != null )
        {
            OnRegisterPlayer( tr );
        }
    }

    /// <summary>
    /// Returns the Transform from the last attached handler, or null when none is attached, so
    /// callers must handle a null player.
    /// </summary>
    public static Transform RequestPlayer()
    {
        if( OnRequestPlayer != null )
        {
            return OnRequestPlayer();
        }

        return null;
    }

    public static void RegisterEnemy( Transform tr )
    {
        if( OnRegisterEnemy != null )
        {
            OnRegisterEnemy ( tr );
        }
    }

    public static void UnregisterEnemy( Transform tr )
    {
        if( OnUnregisterEnemy != null )
        {
            OnUnregisterEnemy ( tr );
        }
    }

    public static void RegisterTargetEnemy( Transform tr )
    {
        if( OnRegisterTargetEnemy != null )
        {
            OnRegisterTargetEnemy ( tr );
        }
    }

    public static void RegisterAlly( Transform tr )
    {
        if( OnRegisterAlly != null )
        {
            OnRegisterAlly ( tr );
        }
    }

    public static void SaveAllyHealth()
    {
        if( OnSaveAllyHealth != null )
        {
            OnSaveAllyHealth ();
        }
    }

    public static void RegisterDestination( Transform tr )
    {
        if( OnRegisterDestination != null )
        {
            OnRegisterDestination( tr );
        }
    }

    public static void UnregisterDestination( Transform tr )
    {
        if( OnUnregisterDestination != null )
        {
            OnUnregisterDestination( tr );
        }
    }

    /// <summary>
    /// Passes the ship and its size together in one call, so a handler receives both values at
    /// once.
    /// </summary>
    public static void RegisterShipSize( Transform tr, float size )
    {
        if( OnRegisterShipSize != null )
        {
            OnRegisterShipSize( tr, size );
        }
    }

    /// <summary>
    /// The callback is only forwarded; if no handler is attached it is never called, so a caller
    /// waiting on it gets neither a reply nor an error.
    /// </summary>
    public static void RequestTargettingPosition( Action<Vector2> callback )
	{
		if( OnRequestTargettingLocation != null )
		{
			OnRequestTargettingLocation( callback );
		}
	}

    public static void TargetChanged( Transform target )
    {
        if( OnTargetChanged != null )
        {
            OnTargetChanged ( target );
        }
    }

    /// <summary>
    /// Same callback pattern as RequestTargettingPosition: with no subscriber, the callback is
    /// dropped without being invoked.
    /// </summary>
    public static void RequestBestVisibleTarget( Action<Transform> callback )
    {
        if( OnRequestBestVisibleTarget != null )
        {
            OnRequestBestVisibleTarget( callback );
            return;
        }
    }

    public static void RequestTarget( Action<Transform> callback )
	{
		if( OnRequestTarget != null )
		{
			OnRequestTarget( callback );
		}
	}

    public static void GunsFired( float intensity )
    {
        if( OnGunsFired != null )
        {
            OnGunsFired ( intensity );
        }
    }

    public static void ShipRammed( float intensity )
    {
        if( OnShipRammed != null )
        {
            OnShipRammed ( intensity );
        }
    }

    public static void CameraYawChanged( float yaw )
    {
        if( OnCameraYawChanged != null )
        {
            OnCameraYawChanged ( yaw );
        }
    }

    public static void SetCameraYaw( float yaw )
    {
        if( OnSetCameraYaw != null )
        {
            OnSetCameraYaw ( yaw );
        }
    }

    /// <summary>
    /// Hands the given object to the handler and returns the handler's result; with no handler it
    /// returns null rather than the input, so the caller must not treat the return value as
    /// spawned.
    /// </summary>
    public static GameObject RequestSpawnProjectile( GameObject projectile )
    {
        if( OnRequestSpawnProjectile != null )
        {
            return OnRequestSpawnProjectile( projectile );
        }

        return null;
    }

    public static void DespawnProjectile( GameObject projectile )
    {
        if( OnDespawnProjectile != null )
        {
            OnDespawnProjectile ( projectile );
        }
    }

    public static void AmmoTypeChanged( ProjectileType type )
    {
        if( OnAmmoTypeChanged != null )
        {
            OnAmmoTypeChanged ( type );
        }
    }

    public static void UseSpecialWeapon( ProjectileType type )
    {
        if( OnUseSpecialWeapon != null )
        {
            OnUseSpecialWeapon ( type );
        }
    }

    /// <summary>
    /// Time.timeScale is written before the subscriber check, so the engine's global time scale
    /// changes even when nobody listens. Passing false for bCallEvent changes the scale without
    /// notifying. Example: ChangeTimeScale(0f) sets the scale to 0 and then, if handlers exist,
    /// sends them 0; ChangeTimeScale(1f, false) restores the scale and notifies no one.
    /// </summary>
    public static void ChangeTimeScale( float timeScale, bool bCallEvent = true )
    {
        Time.timeScale = timeScale;

        if( OnTimeScaleChanged != null && bCallEvent )
        {
            OnTimeScaleChanged ( timeScale );
        }
    }

    /// <summary>
    /// The action is forwarded for a subscriber to call with a SpecialType and an amount, possibly
    /// once per type; nothing here counts or checks those calls.
    /// </summary>
    public static void RequestSpecialAmount( Action <SpecialType, int> action )
    {
        if( OnRequestSpecialAmount != null )
        {
            OnRequestSpecialAmount ( action );
        }
    }

    public static void SpecialClicked( SpecialType type, int amount )
    {
        if( OnSpecialClick != null )
        {
            OnSpecialClick( type, amount );
        }
    }

    public static void SpecialUsed( SpecialType type, int amount )
    {
        if( OnSpecialUsed != null )
        {
            OnSpecialUsed ( type, amount );
        }
    }

    /// <summary>
    /// Returns the last handler's damage for the type, or 0 when none is attached, so callers get
    /// zero damage rather than an exception.
    /// </summary>
    public static float RequestSpecialDamage( SpecialType type )
    {
        if( OnRequestSpecialDamage != null )
        {
            return OnRequestSpecialDamage( type );
        }

        return 0.0f;
    }

    public static void BoardingComplete( bool state )
    {
        if( OnBoardingComplete != null )
        {
            OnBoardingComplete ( state );
        }
    }

    /// <summary>
    /// Returns false when no handler answers, which a caller cannot tell apart from a handler that
    /// reports boarding as not complete.
    /// </summary>
    public static bool IsBoardingComplete()
    {
        if( OnIsBoardingComplete != null )
        {
            return OnIsBoardingComplete ();
        }

        return false;
    }
    
    /// <summary>
    /// Forwards the damaged player, the projectile type and the damage amount unchanged to each
    /// handler in one call.
    /// </summary>
    public static void NetworkPlayerReceivedDamage( NetworkGameObject player, ProjectileType type, float damage )
    {
        if( OnNetworkPlayerReceivedDamage != null )
        {
            OnNetworkPlayerReceivedDamage( player, type, damage );
        }
    }
    
    public static void NetworkPlayerSpawned( Transform player )
    {
        if( OnNetworkPlayerSpawned != null )
        {
            OnNetworkPlayerSpawned( player );
        }
    }

    public static void NetworkPlayerDestroyed( Transform player )
    {
        if( OnNetworkPlayerDestroyed != null )
        {
            OnNetworkPlayerDestroyed( player );
        }
    }

    public static void NetworkRequestPlayerRespawn()
    {
        if( OnNetworkPlayerRequestRespawn != null )
        {
            OnNetworkPlayerRequestRespawn();
        }
    }

    /// <summary>
    /// Raises NetworkMatchOnTimeLeftUpdated, the one event whose name differs from the On-prefix
    /// pattern used elsewhere.
    /// </summary>
    public static void NetworkMatchTimeLeftUpdated( int time )
    {
        if( NetworkMatchOnTimeLeftUpdated != null )
        {
            NetworkMatchOnTimeLeftUpdated( time );
        }
    }
    
    /// <summary>
    /// The bool and the enemy's Health component are passed together, so a handler receives both in
    /// the same call.
    /// </summary>
    public static void BoardingTriggered( bool state, Health enemy )
    {
        if( OnBoardingTriggered != null )
        {
            OnBoardingTriggered( state, enemy );
        }
    }
    
    public static void ShipInFiringRange( Transform tr, float size )
    {
        if( OnShipInFiringRange != null )
        {
            OnShipInFiringRange( tr, size );
        }
    }

    public static void NoShipInFiringRange()
    {
        if( OnNoShipInFiringRange != null )
        {
            OnNoShipInFiringRange();
        }
    }

    public static void TreasureCloseDistance()
    {
        if( OnTreasureCloseDistance != null )
        {
            OnTreasureCloseDistance();
        }
    }
    
    public static void TreasureMediumDistance()
    {
        if( OnTreasureMediumDistance != null )
        {
            OnTreasureMediumDistance();
        }
    }
    
    public static void TreasureFarDistance()
    {
        if( OnTreasureFarDistance != null )
        {
            OnTreasureFarDistance();
        }
    }

    public static void StartTreasureMission()
    {
        if( OnStartTreasureMission != null )
        {
            OnStartTreasureMission();
        }
    }
    
    public static void BoardingIsOver()
    {
        if( OnBoardingIsOver != null )
        {
            OnBoardingIsOver();
        }
    }
    
    public static void FireSpecial()
    {
        if( OnFireSpecial != null )
        {
            OnFireSpecial();
        }
    }
    
    public static void PreMissionComplete()
    {
        if( OnPreMissionComplete != null )
        {
            OnPreMissionComplete();
        }
    }

    public static void MissionComplete()
    {
        if( OnMissionComplete != null )
        {
            OnMissionComplete();
        }
    }

    public static void MissionFail()
    {
        if( OnMissionFail != null )
        {
            OnMissionFail();
        }
    }

    /// <summary>
    /// Spelled SetCampain while the event is OnSetCampaign; callers must use the method's spelling.
    /// </summary>
    public static void SetCampain( int value )
    {
        if( OnSetCampaign != null )
        {
            OnSetCampaign( value );
        }
    }

    public static void SetMission( int value )
    {
        if( OnSetMission != null )
        {
            OnSetMission( value );
        }
    }

    /// <summary>
    /// The int argument becomes the SharedInt that OnSetDifficulty declares when it is passed to
    /// the handlers.
    /// </summary>
    public static void SetDifficulty( int value )
    {
        if( OnSetDifficulty != null )
        {
            OnSetDifficulty( value );
        }
    }

    /// <summary>
    /// Falls back to 1.0 when no handler answers; with several handlers, only the last one's value
    /// is returned.
    /// </summary>
    public static float RequestDifficulty()
    {
        if( OnRequestDifficulty != null )
        {
            return OnRequestDifficulty();
        }
        return 1.0f;
    }

    public static void LoadNextMission()
    {
        if( OnLoadNextMission != null )
        {
            OnLoadNextMission();
        }
    }

    public static void RestartMission()
    {
        if( OnRestartMission != null )
        {
            OnRestartMission();
        }
    }

    public static void LoadMenu()
    {
        if( OnLoadMenu != null )
        {
            OnLoadMenu();
        }
    }

    public static void DifficultyCompleted()
    {
        if( OnDifficultyCompleted != null )
        {
            OnDifficultyCompleted();
        }
    }

    public static void ShowWinScreen()
    {
        if( OnShowWinScreen != null )
        {
            OnShowWinScreen();
        }
    }

    public static void ShowFailScreen()
    {
        if( OnShowFailScreen != null )
        {
            OnShowFailScreen();
        }
    }

    public static void FactionChanged( int index )
    {
        if( OnFactionChanged != null )
        {
            OnFactionChanged( index );
        }
    }

    public static void PlayQuestCompleteEffect( RectTransform questPosition )
    {
        if( OnPlayQuestCompleteEffect != null )
        {
            OnPlayQuestCompleteEffect( questPosition );
        }
    }

    /// <summary>
    /// Passes the string and the flag through unchanged; this method does not check the string for
    /// null or empty.
    /// </summary>
    public static void KeyDrag( string _string, bool _bool )
    {
        if( OnKeyDrag != null )
        {
            OnKeyDrag( _string, _bool );
        }
    }

    public static void KeyPoolRefresh()
    {
        if( OnKeyPoolRefresh != null )
        {
            OnKeyPoolRefresh();
        }
    }

    public static void ShowAllyCommandScreen()
    {
        if( OnShowAllyCommandScreen != null )
        {
            OnShowAllyCommandScreen();
        }
    }

    public static void HideAllyCommandScreen()
    {
        if( OnHideAllyCommandScreen != null )
        {
            OnHideAllyCommandScreen();
        }
    }

    /// <summary>
    /// Each handler receives the caller's array itself, not a copy.
    /// </summary>
    public static void FireDirectionsSet( bool[] directions )
    {
        if( OnFireDirectionsSet != null )
        {
            OnFireDirectionsSet( directions );
        }
    }

    public static void PlayerHealthChanged( float amount )
    {
        if( OnPlayerHealthChanged != null )
        {
            OnPlayerHealthChanged( amount );
        }
    }

    public static void PlayerSailIntegrityChanged( float amount )
    {
        if( OnPlayerSailIntegrityChanged != null )
        {
            OnPlayerSailIntegrityChanged( amount );
        }
    }

    /// <summary>
    /// The current crew value is a float and the maximum is an int; both reach the handlers exactly
    /// as given.
    /// </summary>
    public static void PlayerCrewChanged( float value, int max )
    {
        if( OnPlayerCrewChanged != null )
        {
            OnPlayerCrewChanged( value, max );
        }
    }

    public static void PlayerSpeedChanged( float amount )
    {
        if( OnPlayerSpeedChanged != null )
        {
            OnPlayerSpeedChanged( amount );
        }
    }

    /// <summary>
    /// Forwards the two floats in the order time, then remaining; a handler that swaps them would
    /// read the wrong one.
    /// </summary>
    public static void CooldownChanged( float time, float remaining )
    {
        if( OnCooldownChanged != null )
        {
            OnCooldownChanged( time, remaining );
        }
    }

    public static void SailSpeed( int SailType, bool active )
    {
        if( OnSailSpeed != null )
        {
            OnSailSpeed( SailType, active );
        }
    }

    public static void PlayerDied()
    {
        if( OnPlayerDied != null )
        {
            OnPlayerDied();
            
        }
    }

    public static void DropPickup( Vector3 position )
    {
        if( OnDropPickup != null )
        {
            OnDropPickup( position );
        }
    }

    public static void Pickup( PickupType type, float value ) 
    {
        if( OnPickup != null )
        {
            OnPickup( type, value );
        }
    }

    /// <summary>
    /// The action is handed to subscribers, which may call it any number of times; with no
    /// subscriber it is never called.
    /// </summary>
    public static void RequestAmmoAmounts( Action<ProjectileType, int> action )
    {
        if( OnRequestAmmoAmounts != null )
        {
            OnRequestAmmoAmounts( action );
        }
    }

    /// <summary>
    /// Returns the count from the last attached handler, or 0 when none is attached, so a missing
    /// inventory reads as empty.
    /// </summary>
    public static int RequestAmmoAmount( ProjectileType type )
    {
        if( OnRequestAmmoAmount != null )
        {
            return OnRequestAmmoAmount( type );
        }

        return 0;
    }

    public static void AmmoUsed( ProjectileType type, int value )
    {
        if( OnAmmoUsed != null )
        {
            OnAmmoUsed( type, value );
        }
    }

    public static void PlayerLootEnter()
    {
        if( OnPlayerLootEnter != null )
        {
            OnPlayerLootEnter();
        }
    }

    public static void PlayerLootExit()
    {
        if( OnPlayerLootExit != null )
        {
            OnPlayerLootExit();
        }
    }

    public static void ShowLoot()
    {
        if( OnShowLoot != null )
        {
            OnShowLoot();
        }
    }

    /// <summary>
    /// Returns null, not an empty array, when nothing answers, so callers must check for null
    /// before looping over the result.
    /// </summary>
    public static InventoryItem[] RequestObtainedLoot()
    {
        if( OnRequestObtainedLoot != null )
        {
            return OnRequestObtainedLoot();
        }
        return null;
    }

    public static void PlayerTreasureEnter()
    {
        if( OnPlayerTreasureEnter != null )
        {
            OnPlayerTreasureEnter();
        }
    }

    public static void PlayerTreasureExit()
    {
        if( OnPlayerTreasureExit != null )
        {
            OnPlayerTreasureExit();
        }
    }

    public static void ShowTreasure()
    {
        if( OnShowTreasure != null )
        {
            OnShowTreasure();
        }
    }

    public static void HideTreasure()
    {
        if( OnHideTreasure != null )
        {
            OnHideTreasure();
        }
    }

    /// <summary>
    /// Like RequestSpawnProjectile, this returns null rather than the passed object when no handler
    /// is attached.
    /// </summary>
    public static GameObject RequestEnemy( GameObject enemy )
    {
        if( OnRequestEnemy != null )
        {
            return OnRequestEnemy( enemy );
        }

        return null;
    }

    public static void ShipRecycle( Transform ship )
    {
        if( OnShipRecycle != null )
        {
            OnShipRecycle( ship );
        }
    }

    public static void ShipBecameVisible( Transform enemy )
    {
        if( OnShipBecameVisible != null )
        {
            OnShipBecameVisible( enemy );
        }
    }

    public static void ShipBecameInvisible( Transform enemy )
    {
        if( OnShipBecameInvisible != null )
        {
            OnShipBecameInvisible( enemy );
        }
    }

    public static void EnemyHit( Transform enemy )
    {
        if( OnEnemyHit != null )
        {
            OnEnemyHit( enemy );
        }
    }

    public static void PreKillPlayer()
    {
        if( OnPreKillPlayer != null )
        {
            OnPreKillPlayer();
        }
    }

    public static void PlayerKilled()
    {
        if( OnPlayerKilled != null )
        {
            OnPlayerKilled();
        }
    }

    /// <summary>
    /// Passes the killed ship's Transform, so a handler can, for example, remove that ship from its
    /// own lists.
    /// </summary>
    public static void EnemyKilled( Transform tr )
    {
        if( OnEnemyKilled != null )
        {
            OnEnemyKilled( tr );
        }

    }

    public static void AllyKilled( Transform tr )
    {
        if( OnAllyKilled != null )
        {
            OnAllyKilled( tr );
        }
    }

    /// <summary>
    /// The wave index is forwarded as given; nothing here checks its range or the order in which
    /// waves start, clear or fail.
    /// </summary>
    public static void WaveStart( int index )
    {
        if( OnWaveStart != null )
        {
            OnWaveStart( index );
        }
    }

    public static void WaveClear( int index )
    {
        if( OnWaveClear != null )
        {
            OnWaveClear( index );
        }
    }

    public static void WaveFailed( int index )
    {
        if( OnWaveFailed != null )
        {
            OnWaveFailed( index );
        }
    }

    public static void WaveClearAnimationFinished()
    {
        if( OnWaveClearAnimationFinished != null )
        {
            OnWaveClearAnimationFinished();
        }
    }

    public static void WaveFailAnimationFinished()
    {
        if( OnWaveFailAnimationFinished != null )
        {
            OnWaveFailAnimationFinished();
        }
    }

    public static void EmergencyRepairShip()
    {
        if( OnEmergencyRepairShip != null )
        {
            OnEmergencyRepairShip();
        }
    }

    public static void RestartEndless()
    {
        if( OnRestartEndless != null )
        {
            OnRestartEndless();
        }
    }

    public static void OrderAttack()
    {
        if( OnOrderAttack != null )
        {
            OnOrderAttack ();
        }
    }

    public static void OrderFollow()
    {
        if( OnOrderFollow != null )
        {
            OnOrderFollow ();
        }
    }

    public static void OrderStay()
    {
        if( OnOrderStay != null )
        {
            OnOrderStay ();
        }
    }

    public static void OrderTakeCommand()
    {
        if( OnOrderTakeCommand != null )
        {
            OnOrderTakeCommand ();
        }
    }
    
    public static void RegisterCameraPoint( Transform tr )
    {
        if( OnRegisterCameraPoint != null )
        {
            OnRegisterCameraPoint( tr );
        }
    }
    
    /// <summary>
    /// Raises OnRequestRotateControlSetup. Unlike GetMovementControl it has no fallback, so with no
    /// handler the callback is never invoked.
    /// </summary>
    public static void GetCameraControl ( Action<int> callback )
    {
        if( OnRequestRotateControlSetup != null )
        {
            OnRequestRotateControlSetup ( callback );
        }
    }

    /// <summary>
    /// Raises OnRotateControlSetupChanged with the given value; nothing is stored here.
    /// </summary>
    public static void SetCameraControl ( int controls )
    {
        if( OnRotateControlSetupChanged != null )
        {
            OnRotateControlSetupChanged ( controls );
        }
    }

    public static void LoadScene()
    {
        if( OnLoadScene != null )
        {
            OnLoadScene ();
        }
    }

    public static void ApplicationQuit()
    {
        if( OnApplicationQuit != null )
        {
            OnApplicationQuit ();
        }
    }

    public static void ApplicationPause()
    {
        if( OnApplicationPaused != null )
        {
            OnApplicationPaused ();
        }
    }

    public static void ApplicationLostFocus()
    {
        if( OnApplicationLostFocus != null )
        {
            OnApplicationLostFocus ();
        }
    }

    /// <summary>
    /// Like the other lifecycle raisers above, this only notifies; any saving is done by the
    /// handlers.
    /// </summary>
    public static void SaveIAPPurchase()
    {
        if( OnSaveIAPPurchase != null )
        {
            OnSaveIAPPurchase ();
        }
    }

    public static void LanguageChanged()
    {
        if( OnLanguageChanged != null )
        {
            OnLanguageChanged();
        }
    }

    /// <summary>
    /// The only raiser with an else branch: when nothing answers, the callback is invoked at once
    /// with 1, so a caller always receives a value. Example: with no subscribers,
    /// GetMovementControl(v =&gt; mode = v) sets mode to 1 before returning.
    /// </summary>
    public static void GetMovementControl( Action<int> callback )
    {
        if( OnMovementControlSetup != null )
        {
            OnMovementControlSetup( callback );
        }
        else
        {
            callback( 1 );
        }
    }

    /// <summary>
    /// Raises OnMovementSetupChanged without storing the value, so a later GetMovementControl
    /// answers only through an OnMovementControlSetup handler or else falls back to 1.
    /// </summary>
    public static void SetMovementControl( int controls )
    {
        if( OnMovementSetupChanged != null )
        {
            OnMovementSetupChanged( controls );
        }
    }
}
