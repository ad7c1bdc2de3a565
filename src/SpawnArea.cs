/*
 * Spawns random prefabs at random points inside the object's 2D collider bounds, at a rate picked
 * each frame between two limits. Each clone's alpha is scaled by its vertical position, and the
 * clone is destroyed after a fixed time. Each spawn may also start a second, delayed prefab at the
 * same point. The rate range and the collider shape round-trip through level-editor JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TorvoLor.Core;
using TorvoLor.Framework;
using TorvoLor.Adventure;
using TorvoLor.GeneratedCode;
using TorvoLor.LevelCrafter;
using Object = UnityEngine.Object;

public class SpawnArea : MonoBehaviour, IHasCustomLevelEditorData
{
	public List<GameObject> prefabs = new List<GameObject>();
	
	public float spawnPerSecondFrom = 1;
	public float spawnPerSecondTo = 2;
	
	public float alphaFrom = 1;
	public float alphaTo = 1;
	
	public float destroyInstanceAfter = 4;
	
	public List<GameObject> delayedSpawn = new List<GameObject>();
	
	public float delayTime = 0.5f;
	public float destroyDelayedInstanceAfter = 4;
	
	[SerializeField]
	bool checkForCollision;
	
	Collider2D[] _colliderList;
	
	/// <summary>
	/// Holds the fractional spawns carried between frames, so low rates still produce items over
	/// time.
	/// </summary>
	float spawnRemainder;
	
	protected void Start()
	{
        _colliderList = GetComponentsInChildren<Collider2D>();
	}
	
	protected void Update()
	{
		var spawnPerSecond = Mathf.Lerp(spawnPerSecondFrom, spawnPerSecondTo, TorvoLor.Core.Random.value);
		
		// At rate 1.5 and 60 fps with a remainder of 0.98, this gives 0.025 + 0.98 = 1.005, so one
		// item spawns and 0.005 carries over.
		var val = Time.deltaTime * spawnPerSecond + spawnRemainder;
		
		int intVal = (int) val;
		
		Spawn(intVal);
		
		spawnRemainder = val - intVal;
	}
	
	void Spawn(int spawnCount)
	{
		for (int i=0; i<spawnCount; i++)
		{
			SpawnItem();
		}
	}
	
	Transform spawnParent
	{
		get
		{
			var parent = transform;			
			
			// Clones go under the level controller's pool container when a level controller
			// exists, and under this object otherwise.
			if (BaseLevelControllerWithCharacters.Instance != null)
				parent = BaseLevelControllerWithCharacters.Instance.objectPoolContainer;
			
			return parent;				
		}
	} 
	
	void SpawnItem()
	{
		var bounds = transform.GetColliderBounds2D();
		
		var pos = bounds.RandomPoint().WithZ(transform.position.z);
		
		// Rejected points are not retried, so with collision checking on, the effective rate drops
		// by the share of the bounds lying outside the colliders.
		if (checkForCollision)
		{
            if (!_colliderList.OverLapPoint(pos))
                return;
		}
		
		var spawnPosRelative = bounds.GetRelativePositionFromCoords(pos, true);
		
		var prefab = prefabs.PickRandom();

        var clone = GameObjectFactory.GameObject(prefab, pos, null, null, spawnParent, false);
		
		// A relative y of 0.5, with alphaFrom 0 and alphaTo 1, multiplies the clone's alpha by
		// 0.5.
		var amount = Mathf.Lerp(alphaFrom, alphaTo, spawnPosRelative.y);
		
		var spriteRenderer = clone.GetComponent<SpriteRenderer>();
		
		spriteRenderer.color = spriteRenderer.color.WithMultipliedAlpha(amount);
		
		Destroy(clone, destroyInstanceAfter);
		
		// A null pick skips the delayed spawn.
		var delayedPrefab = delayedSpawn.PickRandom();
		
		if (delayedPrefab != null)
		{
			StartCoroutine(SpawnDelayed(delayedPrefab, pos, delayTime));
		}		
	}

	IEnumerator SpawnDelayed(GameObject prefab, Vector3 spawnPos, float time)
	{
        yield return Main.PrefabPool.WaitForSeconds(time);

		var clone = GameObjectFactory.GameObject(prefab, spawnPos, null, null, spawnParent, false);
		
		Destroy(clone, destroyDelayedInstanceAfter);
	}

	[Serializable]
	public class SerializedSpawnArea
	{
		public SavedCollider2D collider2D;
		public float randomFrom;
		public float randomTo;
	}

	public string GetCustomLevelEditorData()
	{
		var data = new SerializedSpawnArea
		{
			collider2D = SavedCollider2D.GetFromGameObject(gameObject),
			randomFrom = spawnPerSecondFrom,
			randomTo = spawnPerSecondTo
		};
		return JsonUtility.ToJson(data);
	}

	public void ApplyCustomLevelEditorData(string jsonData)
	{
		var decoded = JsonUtility.FromJson<SerializedSpawnArea>(jsonData);
		decoded.collider2D.ApplyToGameObject(gameObject);
		spawnPerSecondFrom = decoded.randomFrom;
		spawnPerSecondTo = decoded.randomTo;
	}
}
