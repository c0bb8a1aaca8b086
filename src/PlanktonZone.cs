/*
 * Spawns pooled plankton at random points in a box around this object, one after every
 * m_numFramesPerSpawn frames while the main game is in its InGame state. Each spawn is parented
 * under a single created "Plankton" root. When the state leaves InGame, every child of that root
 * is returned to the pool once. The root carries a Mover that sways it on a sine path in X and Z,
 * so all parented plankton move with it.
 */
using UnityEngine;
using System.Collections;

[Author("Sam Taylor", Version = "v1.0", Email = "sam.taylor@studio.example")]
public class PlanktonZone : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Size of emitter zone")]
    private float m_size;

    [SerializeField]
    [Tooltip("Offset from the position to emit, relative to emitter size")]
    private Vector3 m_offset;

    [SerializeField]
    [Tooltip("Prefab to spawn")]
    private GameObject m_planktonPrefab;

    [SerializeField]
    [Tooltip("Maximum amount of prefabs to spawn")]
    private int m_planktonCount = 100;

    [SerializeField]
    [Tooltip("How many frames to wait between spawns")]
    private int m_numFramesPerSpawn = 15;

	[Tooltip("Speed the plankton sway around")]
	[SerializeField]
	private float m_moveSpeed = 1.0f;

    [SerializeField]
    [Tooltip("Amount the plankton sway around")]
    private float m_movePower = 10;

    /// <summary>
    /// Sets its object's world position each frame to the sines of two phases on X and Z, each in
    /// -1..1, with Y fixed at 0. The phases start at random values in 0..1 so they are out of step.
    /// </summary>
    private class Mover : MonoBehaviour
    {
        private float m_timeX;
		private float m_timeZ;
        public float Speed { get; set; }
		public float Power { get; set; }

		private void Start(){
			m_timeX = Random.Range(0.0f, 1.0f);
			m_timeZ = Random.Range(0.0f, 1.0f);
		}

        private void Update()
        {
			m_timeX += GameTime.deltaTime * Speed;
			m_timeZ += GameTime.deltaTime * Speed;

			// The loops keep each phase below 2π even after a long frame.
			while(m_timeX > Mathf.PI * 2){
				m_timeX -= Mathf.PI * 2;
			}

			while(m_timeZ > Mathf.PI * 2){
				m_timeZ -= Mathf.PI * 2;
			}

			transform.position = new Vector3(Mathf.Sin(m_timeX), 0, Mathf.Sin(m_timeZ));
        }
    }

    private Transform m_planktonRoot = null;

    private void Start()
    {
        // Fills the pool up front with m_planktonCount copies so that later Instantiate calls draw
        // from it.
        ObjectPool.Prealloc(m_planktonPrefab, m_planktonCount, true, true);
        m_planktonRoot = new GameObject("Plankton").transform;

        Mover mover = m_planktonRoot.gameObject.AddComponent<Mover>();
        mover.Speed = m_moveSpeed;
        mover.Power = m_movePower;

        StartCoroutine(UpdatePlankton());
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    private bool m_isActive = false;

    private IEnumerator UpdatePlankton()
    {
        while(true)
        {
            // Max(1, …) makes a zero or negative setting still wait one frame per spawn, so the
            // loop never spins without yielding.
            for(int i = 0; i < Mathf.Max(1, m_numFramesPerSpawn); i++) {
                yield return null;
            }

            // One spawn happens per interval while in game; SpawnPlankton does nothing when the
            // pool returns null.
            if(GameSingleton<MainGame>.Instance.CurrentState == MainGame.GameState.InGame)
            {
                SpawnPlankton();
                m_isActive = true;
            }
            else if(m_isActive)
            {
                // We just stopped. Destroy all spawns
                m_isActive = false;

                // The children are copied into a list first, so the pool calls run after
                // enumeration of the root's children has finished.
                var spawns = new System.Collections.Generic.List<GameObject>();
                foreach(var spawn in m_planktonRoot) {
                    spawns.Add(((Transform)spawn).gameObject);
                }
                spawns.ForEach(p => ObjectPool.Destroy(p));
            }
        }
    }

    private void SpawnPlankton()
    {
        GameObject plankton = ObjectPool.Instantiate(m_planktonPrefab);
        if(plankton != null)
        {
            // Each axis is -1..1, then the offset is added and the result is scaled by half the
            // size; e.g. size 10, offset y 1 and random y 0.5 give (0.5 + 1) × 5 = 7.5 local units
            // before TransformPoint converts to world space.
            Vector3 randomPos = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
            randomPos += m_offset;
            randomPos *= m_size / 2.0f;

            randomPos = transform.TransformPoint(randomPos);
            plankton.transform.position = randomPos;

            plankton.transform.SetParent(m_planktonRoot);
        }
    }

    private void OnDrawGizmosSelected()
    {
        // Preview sphere with a radius of half the zone size.
        var pos = m_offset*m_size;
        pos = transform.TransformPoint(pos);
        Gizmos.DrawWireSphere(pos, m_size/2.0f);
    }
}
