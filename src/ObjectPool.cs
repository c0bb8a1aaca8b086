using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Object pool.
/// </summary>
/// <remarks>
/// Optimizes frequent create/destroy of replaceable objects by reusing destroyed
/// instances when possible, optionally growing the pool when necessary.
/// </remarks>
[Author("Alex Sample", Version="v1.0", Email="alex.sample@studio.example")]
public class ObjectPool
{
	/// <summary>
	/// One pool per source object, keyed by the object passed to Instantiate or Prealloc.
	/// </summary>
	private static Dictionary<GameObject, Pool> s_pools = new Dictionary<GameObject, Pool>();

	/// <summary>
	/// Instantiate the specified object, using a <see cref="ObjectPool"/>.
	/// </summary>
	/// <returns>
	/// An instance of the object.
	/// </returns>
	/// <param name='obj'>
	/// Object to instantiate.
	/// </param>
	public static GameObject Instantiate(GameObject obj)
	{
		// A pool whose root went with its scene holds destroyed objects, so a new one replaces it.
		if (!s_pools.ContainsKey(obj) || !s_pools[obj].IsAlive)
		{
			s_pools[obj] = new Pool(obj);
		}

		return s_pools[obj].GetFreeInstance();
	}

	/// <summary>
	/// Destroy the specified instance, using a <see cref="ObjectPool"/>. The object will be
	/// returned to the pool.
	/// </summary>
	/// <param name='obj'>
	/// Instance to destroy.
	/// </param>
	public static void Destroy(GameObject obj)
	{
		PoolableObject poolableObject = obj.GetComponent<PoolableObject>();
		if (poolableObject != null && poolableObject.Pool != null)
		{
			// Cancels a pending delayed return, so the instance is not returned twice.
			poolableObject.StopAllCoroutines();
			poolableObject.Pool.ReturnToPool(obj);
			return;
		}

		//Fallback
		GameObject.Destroy(obj);
	}

	private static IEnumerator HandleDelayedDestroyPooledObject(PoolableObject obj, float t)
	{
		yield return new WaitForSeconds(t);
		obj.Pool.ReturnToPool(obj.gameObject);
	}

	/// <summary>
	/// Destroy the specified instance after a delay, using a <see cref="ObjectPool"/>. . The object will be
	/// returned to the pool.
	/// </summary>
	/// <param name='obj'>
	/// Instance to destroy.
	/// </param>
	/// <param name='t'>
	/// Delay in seconds.
	/// </param>
	public static void Destroy(GameObject obj, float t)
	{
		PoolableObject poolableObject = obj.GetComponent<PoolableObject>();
		if (poolableObject != null && poolableObject.Pool != null)
		{
			// The coroutine runs on the instance itself, so a later immediate Destroy stops it.
			poolableObject.StartCoroutine(HandleDelayedDestroyPooledObject(poolableObject, t));
			return;
		}

		//Fallback
		GameObject.Destroy(obj, t);
	}

	/// <summary>
	/// Prealloc instances of the specified object pool.
	/// </summary>
	/// <param name='obj'>
	/// Object pool.
	/// </param>
	/// <param name='count'>
	/// Count of preallocated instances (clamped to maximum size of existing pool).
	/// </param>
	/// <param name='lockSize'>
	/// If set to <c>true</c> lockSize.
	/// </param>
	/// <param name='reuse'>
	/// If set to <c>true</c> reuse destroyed instances.
	/// </param>
	public static void Prealloc(GameObject obj, int count, bool lockSize, bool reuse) 
	{
		if (!s_pools.ContainsKey(obj) || !s_pools[obj].IsAlive)
		{
			s_pools[obj] = new Pool(obj);
		}

		// Growth is forced on so preallocation works even on a locked pool; a count at or below
		// the current size adds nothing.
		s_pools[obj].CanGrow = true;
		s_pools[obj].Grow(count);
		s_pools[obj].CanGrow = !lockSize;

		s_pools[obj].CanReuse = reuse;
	}
	
	/// <summary>
	/// Determines if is object is managed by <see cref="ObjectPool"/> system
	/// </summary>
	/// <returns><c>true</c> if is pooled; otherwise, <c>false</c>.</returns>
	/// <param name="obj">Object.</param>
	public static bool IsPooled(GameObject obj)
	{
		PoolableObject poolableObject = obj.GetComponent<PoolableObject>();
		return poolableObject != null && poolableObject.Pool != null;
	}
	
	/// <summary>
	/// Encapsulates an object pool
	/// </summary>
	private class Pool
	{
		private GameObject m_poolRoot;

		public Pool(GameObject obj)
		{
			Object = obj;
			SleepingObjects = new List<GameObject>();
			LiveObjects = new List<GameObject>();

			CanGrow = true;
			CanReuse = false;

			// The root lives in the current scene; once it is destroyed, IsAlive turns false and
			// the pool is replaced on next use.
			m_poolRoot = new GameObject(string.Format("ObjectPool({0})", obj.name));
		}

		/// <summary>
		/// Sleeping instances are parked far off so they stay out of view.
		/// </summary>
		private static Vector3 s_poolLocation = new Vector3(-99999f, -99999f, -99999f);

		public List<GameObject> SleepingObjects { get; private set; }
		public List<GameObject> LiveObjects { get; private set; }

		public GameObject Object { get; private set; }
		public bool CanGrow { get; set; }
		public bool CanReuse { get; set; }
		public int Size { get { return LiveObjects.Count + SleepingObjects.Count; } }
		public bool IsAlive { get { return m_poolRoot != null; } }

		public GameObject GetFreeInstance()
		{
			if (SleepingObjects.Count == 0)
			{
				// Doubles the pool: 3 instances with none sleeping grow to 6, an empty pool grows
				// to 1; nothing is added while CanGrow is false.
				Grow(Mathf.Max(1, Size * 2));
			}

			// With growth locked and reuse on, the oldest live instance is reclaimed and handed
			// out again.
			if (SleepingObjects.Count == 0 && CanReuse && LiveObjects.Count > 0)
			{
				//Pool is full, but we aren't able to grow it, hack into some live object and reset
				//it back to sleeping, so that it can be reused
				//Kind of futile to use a pool when that's the case (better to create each time)
				//but still, allowed...
				ReturnToPool(LiveObjects[0]);
			}

			GameObject newObject = null;

			if (SleepingObjects.Count > 0)
			{
				//There's an available object! Yippeeeeeee
				newObject = SleepingObjects[0];
				// Sleeping instances are handed out oldest first.
				SleepingObjects.RemoveAt(0);
				LiveObjects.Add(newObject);

				Transform transform = newObject.transform;

				//Reset object transform so it's in a 'normal' situation
				transform.position = Vector3.zero;
				// Detached from the pool root, so the instance starts at the world origin with no
				// parent.
				transform.parent = null;

				newObject.SetActive(true);
				// Objects may implement OnDepooled to reset their state; no receiver is required.
				newObject.SendMessage("OnDepooled", SendMessageOptions.DontRequireReceiver);
			}
			//else not possible to allocate new object

			return newObject;
		}

		public void ReturnToPool(GameObject obj)
		{
			// obj must be an instance created by this pool.
			LiveObjects.Remove(obj);
			SleepingObjects.Add(obj);

			Transform transform = obj.transform;
			transform.parent = m_poolRoot.transform;
			transform.position = s_poolLocation;
			obj.SetActive(false);
			obj.SendMessage("OnPooled", SendMessageOptions.DontRequireReceiver);
		}

		public void Grow(int size)
		{
			int currentSize = Size;
			if (size > currentSize && CanGrow)
			{
				for (int i = 0, count = size - currentSize; i < count; i++)
				{
					GameObject gameObject = GameObject.Instantiate(Object);
					// The marker component lets Destroy and IsPooled route the instance back to
					// this pool.
					PoolableObject poolableObject = gameObject.AddComponent<PoolableObject>();
					poolableObject.Pool = this;

					Transform transform = gameObject.transform;
					transform.parent = m_poolRoot.transform;
					transform.position = s_poolLocation;
					gameObject.SetActive(false);
					SleepingObjects.Add(gameObject);
				}
			}
		}
	}
	
	private class PoolableObject : MonoBehaviour
	{
		public Pool Pool;
	}
}
