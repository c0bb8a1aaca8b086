/*
 * Edit-mode counterpart of ZoneDetector that previews zone looks in the editor. Each frame it
 * moves this object to the scene view camera, tests that position against every Zone collider's
 * bounds and applies the entered zone's settings at once, with no blending. Configure must be
 * called first, since it supplies the scene camera and creates the CameraFog this class writes to.
 * OnDisable puts the camera and transform back and removes that fog, and OnDestroy restores the
 * original skybox.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(ZoneDetector))]
public class ZoneDetectorEditor : MonoBehaviour
{
	private const string sk_skyboxSkyColourName = "_ColorTop";
	private const string sk_skyboxEquatorColourName = "_ColorMid";
	private const string sk_skyboxGroundColourName = "_ColorBot";

	private CameraFog m_cameraFog;
	private Material m_skyboxMaterial;
	private Material m_startSkybox;
	private string m_currentZoneName;
	private Zone m_currentZone;
	/// <summary>
	/// Collected once in Awake, so zones created afterwards are never tested.
	/// </summary>
	private Zone[] m_allZones;
	private List<Zone> m_currentZones = new List<Zone>();
	private Camera m_camera;
	private GameObject m_systemPrefab;
	private float m_startFarClip;
	private Color m_startBGColor = Color.white;
	private Camera m_sceneCam;
	private Vector3 m_startPos = Vector3.zero;
	private Quaternion m_startRot = Quaternion.identity;
	/// <summary>
	/// Overwritten in Awake with the detector's DefaultFarClip.
	/// </summary>
	private float m_defaultFarClipPlane = 150f;

	private DataRef<Shark> m_shark = new DataRef<Shark>();

	/// <summary>
	/// Returns only the CameraFog held from Configure and never searches for one.
	/// </summary>
	CameraFog Fog
	{
		get
		{
			return m_cameraFog;
		}
	}

	void Awake()
	{
		ZoneDetector detector = GetComponent<ZoneDetector>();
		m_defaultFarClipPlane = detector.DefaultFarClip;
		m_allZones = FindObjectsOfType<Zone>();
	}

	/// <summary>
	/// Adds a CameraFog to the child camera unless one is already held, copies the prefab's fog
	/// settings into it, and records the camera and transform state that OnDisable restores.
	/// </summary>
	public void Configure(GameObject systemPrefab, Camera sceneViewCamera)
	{
		m_systemPrefab = systemPrefab;
		m_sceneCam = sceneViewCamera;
		CameraFog prefabFog = m_systemPrefab.GetComponentInChildren<CameraFog>();
		if (m_camera == null)
		{
			m_camera = GetComponentInChildren<Camera>();
		}
		if (m_cameraFog == null)
		{
			m_cameraFog = m_camera.gameObject.AddComponent<CameraFog>();
		}
		m_cameraFog.Configure(prefabFog);
		m_startFarClip = m_camera.farClipPlane;
		m_startBGColor = m_camera.backgroundColor;
		m_startPos = transform.position;
		m_startRot = transform.rotation;
	}

	void OnEnable()
	{
	}

	/// <summary>
	/// Undoes what Configure set up and uses m_camera without a check, so Configure must have run
	/// first.
	/// </summary>
	void OnDisable()
	{
		m_camera.farClipPlane = m_startFarClip;
		m_camera.backgroundColor = m_startBGColor;
		transform.position = m_startPos;
		transform.rotation = m_startRot;
		DestroyImmediate(m_cameraFog);
	}

	void Start()
	{
		if (RenderSettings.skybox)
		{
			m_startSkybox = RenderSettings.skybox;
			m_skyboxMaterial = new Material(RenderSettings.skybox);
			RenderSettings.skybox = m_skyboxMaterial;
		}

		DynamicGI.UpdateEnvironment();
		EnterZone(Zone.Global, string.Empty);
	}

	void OnDestroy()
	{
		EnterZone(Zone.Global, string.Empty);
		// Puts the scene's own skybox back and drops the copy made in Start.
		if (m_skyboxMaterial)
		{
			RenderSettings.skybox = m_startSkybox;
			DestroyImmediate(m_skyboxMaterial);
		}
	}

	/// <summary>
	/// Only the far end of clipRange is used.
	/// </summary>
	public void OnSetFog(Vector2 fogRange, Vector2 clipRange)
	{
		UpdateFogPlanes(fogRange);
		if(m_camera)
			m_camera.farClipPlane = clipRange.y;
	}

	private void OnZoneEnter(Zone zone)
	{
		if (zone)
		{
			Debug.Log("Entered zone: " + zone.gameObject.name);
			EnterZone(zone);
			m_currentZones.Add(zone);
		}
	}

	private void OnZoneExit(Zone zone)
	{
		if (zone)
		{
			Debug.Log("Exited zone: " + zone.gameObject.name);
			m_currentZones.Remove(zone);
			if (m_currentZones.Count > 0 && !m_currentZones.Contains(m_currentZone))
			{
				EnterZone(m_currentZones[0]);
			}
		}
		if (m_currentZones.Count == 0)
		{
			EnterZone(Zone.Global, string.Empty);
		}
	}

	public void EnterZone(Zone zone)
	{
		EnterZone(zone, zone.Name);
	}

	/// <summary>
	/// Applies a zone instantly through the same helpers; a null or already current zone changes
	/// nothing.
	/// </summary>
	private void EnterZone(Zone zone, string name)
	{
		if (zone && zone != m_currentZone)
		{
			UpdateFogColour(zone.FogColour);
			UpdateAmbientColour(zone.AmbientLightColours);
			UpdateFogDensity(zone.FogDensity);
			UpdateFogPlanes(zone.FogPlanes);
			if (m_camera)
			{
				m_camera.farClipPlane = zone.FarClipPlane > 0f ? zone.FarClipPlane : m_defaultFarClipPlane;
			}
			HSVR.CausticManager.CausticBlendFactor = zone.CausticBlendFactor;

			m_currentZone = zone;
		}
	}

	/// <summary>
	/// Follows the scene view camera, so the preview matches what that view sees.
	/// </summary>
	void Update() 
	{
		transform.position = m_sceneCam.transform.position;
		transform.rotation = m_sceneCam.transform.rotation;

		for (int i = 0; i < m_allZones.Length ; i++)
		{
			Zone zone = m_allZones[i];
			Collider zoneCollider = zone.GetComponent<Collider>();
			if(zoneCollider.enabled)
			{
				// Bounds is the collider's axis-aligned box, so a rotated collider is tested as
				// its enclosing box.
				bool isInZone = zoneCollider.bounds.Contains(transform.position);
				if(isInZone)
				{
					// The list changes only through these two checks, so a zone appears in it at
					// most once.
					if(!m_currentZones.Contains(zone))
					{
						OnZoneEnter(zone);
					}
				}
				else
				{
					if(m_currentZones.Contains(zone))
					{
						OnZoneExit(zone);
					}
				}
			}
		}

		if (m_currentZone != null)
		{
			Color fogColour = m_currentZone.FogColour;
			// Same depth ratio as ZoneDetector, taken from this object's height; fog colour and
			// ambient light are written every frame without blending.
			float sharkDepth = Mathf.Abs(50 - transform.position.y);
			float relativeSeaBedLevel = Mathf.Abs(50 - m_currentZone.SeaBedLevel);
			float depthRatio = Mathf.Clamp01(sharkDepth / relativeSeaBedLevel);
			Color depthFogColour = m_currentZone.FogGradient.Evaluate(depthRatio);

			fogColour = depthFogColour;

			Fog.Color = fogColour;

			UpdateAmbientColour(m_currentZone.AmbientLightColours);
		}
	}

	/// <summary>
	/// Only the one camera's background is tinted, not cameras beneath it.
	/// </summary>
	void UpdateFogColour(Color x)
	{
		if(Fog)
			Fog.Color = x;
		if(m_camera)
			m_camera.backgroundColor = x;
	}

	static void UpdateAmbientColour(Zone.AmbientColours x)
	{
		RenderSettings.ambientSkyColor = x.SkyColour;
		RenderSettings.ambientEquatorColor = x.EquatorColour;
		RenderSettings.ambientGroundColor = x.GroundColour;
	}

	void UpdateFogDensity(float x)
	{
		if(Fog)
			Fog.Density = x;
	}
	void UpdateFogPlanes(Vector2 x)
	{
		if(Fog)
		{
			Fog.StartDistance = x.x;
			Fog.EndDistance = x.y;
		}
	}

	static void UpdateCausticBlendFactor(float x)
	{
		HSVR.CausticManager.CausticBlendFactor = x;
	}

	void UpdateFarClipPlane(float x)
	{
		if (m_camera != null)
		{
			m_camera.farClipPlane = x;
		}
	}
}
