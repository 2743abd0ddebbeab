/*
 * Spawns shooting targets along a curve found among this object's children, and keeps a list of
 * live targets so new spawns avoid occupied spots. Awake builds a weighted list of the layer's
 * target types, where each type appears in proportion to its rarity, and a RandomPool draws
 * indices into that list. CreateTarget finds a free random point for stationary types or the curve
 * end for moving types. It then takes a recycled target from the shared per-type pool or creates a
 * new one. RemoveTarget drops a target from the live list and can hand it back to its pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetSpawningLayer : MonoBehaviour {

	public TargetShootingTarget defaultTarget;
	public ShootingTargetType[] targetTypesInLayer;

	/// <summary>
	/// Live targets of this layer, including the default one; used for the count and for spacing
	/// checks.
	/// </summary>
	List<TargetShootingTarget> targets;

	private Curve3D spawnLine;
	private List<ShootingTargetType> targetSpawningFrequency;
	/// <summary>
	/// Created on the first draw and sized to the frequency list; refilled whenever a draw finds it
	/// empty.
	/// </summary>
	private RandomPool targetSpawningPool;

	/// <summary>
	/// Static, so every spawning layer in the scene shares one pool per target type and recycled
	/// targets can be reused by any layer; cleared when the layers are destroyed with their scene.
	/// </summary>
	static Dictionary<ShootingTargetType,ObjectPool> objectPools = null;

	/// <summary>
	/// Cached in Awake from targetTypesInLayer so CreateTarget skips position searches that no type
	/// in this layer could use.
	/// </summary>
	bool canSpawnMovingTargets;
	bool canSpawnStationaryTargets;

	void Awake() {

		// Only the first layer to wake creates the pools; later layers find them already set.
		CreateObjectPools();

		spawnLine = GetComponentInChildren<Curve3D>();

		targets = new List<TargetShootingTarget>();
		targetSpawningFrequency = CreateTargetSpawningFrecuencyList();
		canSpawnMovingTargets = CanSpawnMovingTargets();
		canSpawnStationaryTargets = CanSpawnStationaryTargets();

		// A target already placed in the scene joins the live list so spacing checks include it.
		if( defaultTarget != null ) {
			defaultTarget.SetSpawningLayer(this);
			targets.Add(defaultTarget);
		}
	}
	
	void CreateObjectPools() {

		if( objectPools == null ) {

			objectPools =  new Dictionary<ShootingTargetType,ObjectPool>();

			ShootingTargetType[] types = (ShootingTargetType[])System.Enum.GetValues( typeof(ShootingTargetType) );
			for( int i=0; i<types.Length; ++i ) {
				// None and Skillshot get no pool, so looking either up in objectPools throws
				// KeyNotFoundException.
				if( types[i] != ShootingTargetType.None && types[i] != ShootingTargetType.Skillshot )
					objectPools.Add( types[i], new ObjectPool() );
			}

		}

	}

	public int GetNrofActiveTargets() {
		return targets.Count;
	}

	public Curve3D SpawnLine {
		get { return spawnLine; }
	}

	public bool CreateTarget() {

		Vector3 position = Vector3.zero, positionHint = Vector3.zero;
		// Both candidate positions are sought up front; the chosen type then decides which one is
		// used, so a moving type never lands on the random point.
		bool foundValidPosition = canSpawnStationaryTargets ? TryGetRandomUnoccupiedPosition(out position) : false;
		bool movingTargetsCanSpawn = canSpawnMovingTargets ? TryGetCurveStartPosition(out positionHint) : false;

		if( foundValidPosition || movingTargetsCanSpawn ) {

			// The type choice is limited to kinds whose position was found; None means the bounded
			// draw found no fitting type.
			ShootingTargetType type = GetRandomTargetType(foundValidPosition,movingTargetsCanSpawn);

			if( type != ShootingTargetType.None ) {
				Vector3 usedPosition = TargetShootingTarget.IsMovingTarget(type) ? positionHint : position;

				TargetShootingTarget target = SpawnTargetOfTypeAtPosition( type, usedPosition );
				target.SetSpawningLayer(this);
				targets.Add(target);

				return true;
			}
		}
		
		// too bad, could not find an unused position to spawn the target.
		return false;
	}

	TargetShootingTarget SpawnTargetOfTypeAtPosition(ShootingTargetType type, Vector3 pos) {

		// Pooled targets only get a new position; fresh ones are built by
		// TargetShootingTarget.Create at pos.
		if( objectPools[type].IsEmpty ) {

			return TargetShootingTarget.Create(type,pos);

		} else {

			TargetShootingTarget target = (TargetShootingTarget)objectPools[type].GetObjectFromPool();
			target.transform.position = pos;

			return target;
		}

	}

	/// <summary>
	/// Draws one type from the weighted list with no moving or stationary filter, creating or
	/// refilling the RandomPool as needed.
	/// </summary>
	ShootingTargetType GetRandomTargetType() {
		
		if( targetSpawningPool == null ) {
			targetSpawningPool = new RandomPool(targetSpawningFrequency.Count);
		} else {
			if( targetSpawningPool.IsEmpty() )
				targetSpawningPool.Refill();
		}
		
		return targetSpawningFrequency[targetSpawningPool.GetRandomNumber()];
	}

	ShootingTargetType GetRandomTargetType( bool includeStationaryTargets, bool includeMovingTargets ) {

		// Draws at most as many times as the list has entries, skipping types of an excluded kind.
		// Example: a list of 4 stationary and 3 moving entries with only moving allowed gets 7
		// draws, and if every draw hits a stationary entry, None comes back.
		int maxLoops = targetSpawningFrequency.Count;
		bool typeIsValid = false;

		while(maxLoops>0) {
			maxLoops--;

			if( targetSpawningPool == null ) {
				targetSpawningPool = new RandomPool(targetSpawningFrequency.Count);
			} else {
				if( targetSpawningPool.IsEmpty() )
					targetSpawningPool.Refill();
			}

			int i = targetSpawningPool.GetRandomNumber();

			if( TargetShootingTarget.IsMovingTarget(targetSpawningFrequency[i]) )
				typeIsValid = includeMovingTargets;
			else
				typeIsValid = includeStationaryTargets;

			if( typeIsValid )
				return targetSpawningFrequency[i];

		}

		return ShootingTargetType.None;
	}

	bool TryGetRandomUnoccupiedPosition( out Vector3 position ) {

		bool unoccupiedPositionFound = false;
		// Up to 50 random points on the curve are tried; a point counts as free when no live
		// target lies within 2 units.
		int maxLoops = 50;

		do {
			maxLoops--;

			float spawnPositionDistFromCurveStart = Random.Range(0.0f,1.0f);
			position = spawnLine.GetPointOnCurve(spawnPositionDistFromCurveStart);

			if( !IsAnyTargetCloseToPosition(position,2.0f) )
				unoccupiedPositionFound = true;

		} while( unoccupiedPositionFound == false && maxLoops > 0 );

		return unoccupiedPositionFound;
	}

	bool TryGetCurveStartPosition( out Vector3 position ) {

		// Moving targets always start at parameter 1.0 of the curve and need 5 units of clearance
		// there.
		position = spawnLine.GetPointOnCurve(1.0f);

		if( !IsAnyTargetCloseToPosition(position,5.0f) )
			return true;

		return false;
	}

	bool IsAnyTargetCloseToPosition( Vector3 position, float howClose ) {

		for( int i=0; i<targets.Count; ++i ) {
			Vector3 d = targets[i].transform.position - position;
			// Squared distances avoid a square root: with howClose 2, any target whose squared
			// distance is under 4 counts as close.
			if( d.sqrMagnitude < howClose*howClose ) 
				return true;
		}

		return false;
	}
	
	List<ShootingTargetType> CreateTargetSpawningFrecuencyList() {

		List<ShootingTargetType> targetSpawningFrequency = new List<ShootingTargetType>();

		for( int t=0; t<targetTypesInLayer.Length; ++t ) {
			int rarity = TargetShootingTarget.GetRarity( targetTypesInLayer[t] );	
			// Each type is repeated ceil(rarity * 1.75) times, so higher rarity values give more
			// entries and more draws. Example: rarity 1 gives 2 entries, rarity 2 gives 4, and
			// rarity 3 gives 6 (5.25 rounded up).
			int numOccurences = Mathf.CeilToInt( rarity*1.75f );

			for( int o=0; o<numOccurences; ++o )
				targetSpawningFrequency.Add(targetTypesInLayer[t]);
		}
		
		return targetSpawningFrequency;
	}

	bool CanSpawnMovingTargets() {

		for( int t=0; t<targetTypesInLayer.Length; ++t ) {
			if( TargetShootingTarget.IsMovingTarget(targetTypesInLayer[t]) ) {
				return true;
			}
		}

		return false;
	}

	bool CanSpawnStationaryTargets() {

		for( int t=0; t<targetTypesInLayer.Length; ++t ) {
			if( !TargetShootingTarget.IsMovingTarget(targetTypesInLayer[t]) ) {
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// With returnToPool true the target goes to the shared pool of its type, where
	/// SpawnTargetOfTypeAtPosition can reuse it.
	/// </summary>
	public void RemoveTarget( TargetShootingTarget target, bool returnToPool ) {
		targets.Remove(target);

		if( returnToPool ) {
			objectPools[target.targetType].AddObjectToPool(target);
		}
	}

	void OnDestroy() {
		// Clearing the static field lets the first layer of the next scene build fresh pools.
		objectPools = null;
	}

}
