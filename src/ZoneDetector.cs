/*
 * Drives the underwater look of the scene from trigger zones this object passes through: fog
 * colour, density and planes, ambient light, caustic factor and camera far clip. Each setting has
 * a ZoneBlendable that Start wires with an equality test, a lerp and a callback that pushes values
 * into CameraFog, RenderSettings, the caustic manager or the camera. EnterZone hands each blender
 * a target plus a getter for the live value, and Update steps all of them every frame with their
 * own blend times. Trigger callbacks keep a list of overlapping zones so that leaving one falls
 * back to another or to Zone.Global. EnterZoneImmediate snaps everything to Global at start, on
 * destroy and after the results screen, and Update periodically retints the fog by the shark's
 * depth.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ZoneDetector : MonoBehaviour
{
	private const string sk_skyboxSkyColourName = "_ColorTop";
	private const string sk_skyboxEquatorColourName = "_ColorMid";
	private const string sk_skyboxGroundColourName = "_ColorBot";

	[Tooltip("How long to take to blend between fog colours")]
	[SerializeField] private float m_fogColourBlendTime;
	[Tooltip("How long to take to blend between ambient light colours")]
	[SerializeField] private float m_ambientColourBlendTime;
	[SerializeField, Tooltip("How long to take to blend between fog density")] private float m_fogDensityBlendTime;
	[SerializeField, Tooltip("How long to take to blend between fog planes")] private float m_fogPlaneBlendTime;
	[SerializeField, Tooltip("How long to take to blend between caustic factors")] private float m_causticBlendTime;
	[Tooltip("How long to take to blend between far clip planes")]
	[SerializeField] private float m_farClipBlendTime;
	[SerializeField, Tooltip("The default far clip plane to be used in the camera")]
	private float m_defaultFarClipPlane = 150f;

	/// <summary>
	/// Filled lazily by the Fog property; Unity's null check treats a destroyed component as empty,
	/// so the next access searches Camera.main again.
	/// </summary>
	private CameraFog m_cameraFog;
	private Material m_skyboxMaterial;
	private string m_currentZoneName;
	private Zone m_currentZone;
	/// <summary>
	/// Frames since the last depth-based fog refresh in Update, compared against
	/// sk_fogDepthWaitForFrames.
	/// </summary>
	private int m_fogDepthWaitForFramesCounter;

	/// <summary>
	/// One blender per environment setting; Start gives each a comparison, an interpolation and an
	/// output callback, and Update steps each with its matching blend time.
	/// </summary>
	private ZoneBlendable<float> m_fogDensity = new ZoneBlendable<float>();
	private ZoneBlendable<Color> m_fogColour = new ZoneBlendable<Color>();
	private ZoneBlendable<Zone.AmbientColours> m_ambientColour = new ZoneBlendable<Zone.AmbientColours>();
	private ZoneBlendable<Vector2> m_fogPlanes = new ZoneBlendable<Vector2>();
	private ZoneBlendable<float> m_causticBlendFactor = new ZoneBlendable<float>();
	private ZoneBlendable<float> m_farClipPlane = new ZoneBlendable<float>();
	private List<Zone> m_currentZones = new List<Zone>();
	private ZoneDebugOption m_debugOption;
	/// <summary>
	/// Camera and shark are reached through DataRef, and each use first checks IsValid, so either
	/// may be absent.
	/// </summary>
	private DataRef<Camera> m_camera = new DataRef<Camera>();

	private const int sk_fogDepthWaitForFrames = 10;

	private DataRef<Shark> m_shark = new DataRef<Shark>();

	public Zone CurrentZone { get { return m_currentZone; } }
	/// <summary>
	/// Used whenever a zone's FarClipPlane is zero or less; ZoneDetectorEditor reads it in Awake.
	/// Update replaces a negative value with the camera's current far clip once the camera is
	/// valid.
	/// </summary>
	public float DefaultFarClip { get { return m_defaultFarClipPlane; } set { m_defaultFarClipPlane = value; } }

	CameraFog Fog
	{
		get
		{
			// Retries the Camera.main lookup on every access until a CameraFog is found, so
			// callers must cope with null, as the Update* helpers and the blend getters do.
			if (!m_cameraFog && Camera.main) m_cameraFog = Camera.main.GetComponent<CameraFog>();
			return m_cameraFog;
		}
	}

	void Start()
	{
		// Each blender gets an equality test and a lerp, then its SetValueCB is pointed at the
		// matching Update* method below; EnterZoneImmediate calls those same methods directly to
		// snap values.
		m_fogColour.Setup(
			delegate(Color a, Color b)
			{
				return a == b;
			},
			delegate(Color a, Color b, float t)
			{
				return Color.Lerp(a, b, t);
			});

		m_fogColour.SetValueCB = UpdateFogColour;

		m_ambientColour.Setup((Zone.AmbientColours a, Zone.AmbientColours b) =>
		{
			return a == b;
		},
		(Zone.AmbientColours a, Zone.AmbientColours b, float t) =>
		{
			return Zone.AmbientColours.Lerp(a, b, t);
		});

		m_ambientColour.SetValueCB = UpdateAmbientColour;

		m_fogDensity.Setup((float a, float b) =>
			{
				return a == b;
			},
			(float a, float b, float t) =>
			{
				return Mathf.Lerp(a, b, t);
			}
		);

		m_fogDensity.SetValueCB = UpdateFogDensity;

		m_fogPlanes.Setup((Vector2 a, Vector2 b) =>
			{
				return a.x == b.x && a.y == b.y;
			},
			(Vector2 a, Vector2 b, float t) =>
			{
				return Vector2.Lerp(a, b, t);
			}
		);

		m_fogPlanes.SetValueCB = UpdateFogPlanes;

		m_causticBlendFactor.Setup((float a, float b) =>
			{
				return a == b;
			},
			(float a, float b, float t) =>
			{
				return Mathf.Lerp(a, b, t);
			}
		);

		m_causticBlendFactor.SetValueCB = UpdateCausticBlendFactor;

		m_farClipPlane.Setup((float a, float b) =>
			{
				return a == b;
			},
			(float a, float b, float t) =>
			{
				return Mathf.Lerp(a, b, t);
			}
		);

		m_farClipPlane.SetValueCB = UpdateFarClipPlane;

		// Swaps in a copy of the skybox material, so runtime edits change the copy rather than the
		// shared asset.
		if (RenderSettings.skybox)
		{
			m_skyboxMaterial = new Material(RenderSettings.skybox);
			RenderSettings.skybox = m_skyboxMaterial;
		}

		// Regenerates environment lighting from the current skybox and ambient settings.
		DynamicGI.UpdateEnvironment();

		m_debugOption = new ZoneDebugOption(this);
		DebugMenu.AddMenuOption(m_debugOption);

		// The current zone is still null here, so after the snap EnterZone also hands Global to
		// the blenders and records it as current; it has to follow the Setup calls above.
		EnterZoneImmediate(Zone.Global, string.Empty);

		MessageSystem.Receive(Message.ID.EndGame, OnEndGame);
		MessageSystem.Receive(Message.ID.ExitResults, OnExitResults);
	}

	/// <summary>
	/// Debug menu entry labelled "Reload Env Zone"; selecting it passes the detector's current zone
	/// back into EnterZone.
	/// </summary>
	private class ZoneDebugOption : DebugMenu.Menu.Option
	{
		private ZoneDetector m_detector;

		public ZoneDebugOption(ZoneDetector detector)
		{
			m_detector = detector;
		}

		public override void Select(DebugMenu menu)
		{
			m_detector.EnterZone(m_detector.CurrentZone);
		}

		public override string ToString()
		{
			return "Reload Env Zone";
		}
	}

	void OnDestroy()
	{
		// Snaps back to Global so the shared RenderSettings and fog do not keep the last zone's
		// look, then unregisters the message handlers and the menu option.
		EnterZoneImmediate(Zone.Global, string.Empty);

		MessageSystem.StopReceiving(Message.ID.EndGame, OnEndGame);
		MessageSystem.StopReceiving(Message.ID.ExitResults, OnExitResults);
		DebugMenu.RemoveMenuOption(m_debugOption);
	}

	/// <summary>
	/// EnterZone runs before the add and ignores a zone that is already current, but the list still
	/// gains one entry on each enter.
	/// </summary>
	void OnTriggerEnter(Collider other) 
	{
		Zone zone = other.GetComponent<Zone>();
		if (zone)
		{
			EnterZone(zone);
			m_currentZones.Add(zone);
		}
	}

	/// <summary>
	/// The list keeps entry order. Example: enter A then B (current B); leaving B leaves [A], and
	/// since B is no longer listed A is entered; leaving A first leaves [B] and nothing changes.
	/// Remove drops only one occurrence.
	/// </summary>
	void OnTriggerExit(Collider other) 
	{
		Zone zone = other.GetComponent<Zone>();
		if (zone)
		{
			m_currentZones.Remove(zone);
			if (m_currentZones.Count > 0 && !m_currentZones.Contains(m_currentZone))
			{
				EnterZone(m_currentZones[0]);
			}
		}
		// Runs even when the collider carries no Zone, so any trigger exit with an empty list
		// re-enters Global, which EnterZone ignores if Global is already current.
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
	/// Only a non-null zone different from the current one starts blends. Each Set gets the target
	/// and a getter for the live value the blend starts from; without fog or a camera the getter
	/// falls back to a fixed value.
	/// </summary>
	private void EnterZone(Zone zone, string name)
	{
		if (zone && zone != CurrentZone)
		{
			m_fogColour.Set(zone.FogColour, () =>
			{
				// Without a fog component the blend starts from the zone's own colour.
				return Fog ? Fog.Color : zone.FogColour;
			});

			m_ambientColour.Set(new Zone.AmbientColours(zone.AmbientLightColours), () =>
			{
				return new Zone.AmbientColours(RenderSettings.ambientSkyColor, RenderSettings.ambientEquatorColor, RenderSettings.ambientGroundColor);
			});

			m_fogDensity.Set(zone.FogDensity, () =>
			{
				return Fog ? Fog.Density : 1f;
			});

			m_fogPlanes.Set(zone.FogPlanes, ()=> {
				return Fog ? new Vector2(Fog.StartDistance, Fog.EndDistance) : Vector2.zero;
			});

			m_causticBlendFactor.Set(zone.CausticBlendFactor, ()=>
			{
				return HSVR.CausticManager.CausticBlendFactor;
			});

			// A zero or negative FarClipPlane means the default: FarClipPlane 0 with the default
			// 150 blends toward 150.
			m_farClipPlane.Set(zone.FarClipPlane > 0f ? zone.FarClipPlane : m_defaultFarClipPlane, ()=>
			{
				return (m_camera.IsValid && m_camera.Data) ? m_camera.Data.farClipPlane : m_defaultFarClipPlane;
			});

			// Unity cannot start a coroutine on an inactive object, so in that case EnterLocation
			// is sent at once instead of halfway through the fog colour blend.
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine(SendZoneChangeDelayed(m_fogColourBlendTime * 0.5f, name));
			}
			else
			{
				MessageSystem.Send(Message.ID.EnterLocation, new Message.Payload.EnterLocation(name), true);
			}

			m_currentZone = zone;
		}
	}

	/// <summary>
	/// Example: m_fogColourBlendTime of 2 gives a 1 second wait before EnterLocation is sent with
	/// the zone name.
	/// </summary>
	IEnumerator SendZoneChangeDelayed(float waitTime, string zoneName)
	{
		yield return new WaitForSeconds(waitTime);
		MessageSystem.Send(Message.ID.EnterLocation, new Message.Payload.EnterLocation(zoneName), true);
	}

	/// <summary>
	/// Writes every setting directly, then calls EnterZone so the blenders get the same targets and
	/// the zone becomes current; if it is already current, only the snap happens. A null zone is
	/// logged and skipped.
	/// </summary>
	private void EnterZoneImmediate(Zone zone, string name)
	{
		if (zone == null)
		{
			Debug.LogWarningFormat("Attempting to enter zone \"{0}\" with null data", name);
			return;
		}
		UpdateFogColour(zone.FogColour);
		RenderSettings.ambientSkyColor = zone.AmbientLightColours.SkyColour;
		RenderSettings.ambientEquatorColor = zone.AmbientLightColours.EquatorColour;
		RenderSettings.ambientGroundColor = zone.AmbientLightColours.GroundColour;
		UpdateFogDensity(zone.FogDensity);
		UpdateFogPlanes(zone.FogPlanes);
		if (m_camera.IsValid)
		{
			m_camera.Data.farClipPlane = zone.FarClipPlane > 0f ? zone.FarClipPlane : m_defaultFarClipPlane;
		}
		HSVR.CausticManager.CausticBlendFactor = zone.CausticBlendFactor;

		EnterZone(zone, name);
	}

	void Update() 
	{
		// A negative default means take the far clip from the camera once it is available.
		if (m_defaultFarClipPlane < 0 && m_camera.IsValid)
		{
			m_defaultFarClipPlane = m_camera.Data.farClipPlane;
		}
		// The counter climbs by one each frame until it reaches sk_fogDepthWaitForFrames while a
		// zone is current; the refresh resets it, so with 10 the refresh runs on every eleventh
		// frame.
		if (m_fogDepthWaitForFramesCounter >= sk_fogDepthWaitForFrames && m_currentZone)
		{
			if (m_currentZone != null)
			{
				m_fogDepthWaitForFramesCounter = 0;
				Color fogColour = m_currentZone.FogColour;
				if (m_shark.IsValid)
				{
					 // Depth is measured from y = 50. Example: shark at y 20 and SeaBedLevel -50
					 // give 30 / 100, so the gradient is sampled at 0.3; at or below the sea bed
					 // the ratio clamps to 1.
					 float sharkDepth = Mathf.Abs(50 - m_shark.Data.transform.position.y);
					 float relativeSeaBedLevel = Mathf.Abs(50 - m_currentZone.SeaBedLevel);
					 float depthRatio = Mathf.Clamp01(sharkDepth / relativeSeaBedLevel);
					 Color depthFogColour = m_currentZone.FogGradient.Evaluate(depthRatio);
	
					 fogColour = depthFogColour;
	
					 // The depth colour becomes a new blend target and ambient light is
					 // re-targeted at the zone's own colours, so both blend rather than snap.
					 m_fogColour.Set(fogColour, () =>
					 {
					 	return Fog ? Fog.Color : fogColour;
					 });
	
					 m_ambientColour.Set(new Zone.AmbientColours(m_currentZone.AmbientLightColours.SkyColour, m_currentZone.AmbientLightColours.EquatorColour, m_currentZone.AmbientLightColours.GroundColour), () =>
					 {
					 	return new Zone.AmbientColours(RenderSettings.ambientSkyColor, RenderSettings.ambientEquatorColor, RenderSettings.ambientGroundColor);
					 });
				}
			}
		}
		else
		{
			m_fogDepthWaitForFramesCounter++;
		}

		// Every blender is stepped each frame with its own blend time, whether or not a refresh
		// happened above.
		m_fogColour.Update(m_fogColourBlendTime);
		m_ambientColour.Update(m_ambientColourBlendTime);
		m_fogDensity.Update(m_fogDensityBlendTime);
		m_fogPlanes.Update(m_fogPlaneBlendTime);
		m_causticBlendFactor.Update(m_causticBlendTime);
		m_farClipPlane.Update(m_farClipBlendTime);
	}

	void OnEndGame(Message.ID message, Message.Payload payload)
	{

	}

	void OnExitResults(Message.ID message, Message.Payload payload)
	{
		EnterZoneImmediate(Zone.Global, string.Empty);
	}

	/// <summary>
	/// The background follows the fog colour on the camera and every camera beneath it, since
	/// GetComponentsInChildren includes the object itself.
	/// </summary>
	void UpdateFogColour(Color x)
	{
		if(Fog)
			Fog.Color = x;
		if(m_camera.IsValid)
		{
			Camera[] cameras = m_camera.Data.GetComponentsInChildren<Camera>();
			foreach(Camera cam in cameras)
			{
				cam.backgroundColor = x;
			}
		}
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

	/// <summary>
	/// Reached only through the far clip blender; EnterZoneImmediate sets the camera directly.
	/// </summary>
	void UpdateFarClipPlane(float x)
	{
		if (m_camera.IsValid && m_camera.Data != null)
		{
			m_camera.Data.farClipPlane = x;
		}
	}
}
