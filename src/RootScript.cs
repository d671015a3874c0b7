using System.Threading;
using UnityEngine;

public class RootScript : MonoBehaviour
{
	public static RootScript instance;
	public static float timescale = 1;
	public static float referenceTimescale = 1;
	private static float freezeFrames = 0;
	private float startFixedDeltaTime;

	private bool slowMotion;
	private bool slowMotionDoOnce;

	ParticleSystem slaffsParticles;

	public static void FreezeFrame(float nrOfFrames)
	{
		// Keeps the longest pending freeze, so a short request never cuts a longer one short; the
		// count is in 60 fps frames.
		if (nrOfFrames > freezeFrames) freezeFrames = nrOfFrames;
	}

	public void FireSlaffsParticles(Vector3 pos)
	{
		slaffsParticles.transform.position = pos;
		slaffsParticles.Play();
	}

	private void Awake()
	{
		Application.targetFrameRate = 60;
		Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
		startFixedDeltaTime = Time.fixedDeltaTime;
		instance = this;
	}

	private void Start()
	{
		slaffsParticles = ScreenShareRationer.instance.transform.Find("SlaffsParticle").GetComponent<ParticleSystem>();
	}

	private void Update()
	{
		if (slowMotion)
		{
			if (!slowMotionDoOnce)
			{
				slowMotionDoOnce = true;
			}
			referenceTimescale = Dampen.Damp(0.1f, referenceTimescale, 0.3f);
			timescale *= 0.1f;
		}
		else
		{
			if (slowMotionDoOnce)
			{
				slowMotionDoOnce = false;
			}
			referenceTimescale = Dampen.Damp(1f, referenceTimescale, 0.15f); 
		}

		Time.timeScale = referenceTimescale;
		// Scales the physics step with time scale so fixed updates per real second stay constant,
		// e.g. a start of 0.02 at timeScale 0.5 gives 0.01.
		Time.fixedDeltaTime = startFixedDeltaTime * Time.timeScale;
		// Frame time relative to 60 fps: a 1/30 s frame gives 2.
		timescale = Time.deltaTime * 60f;
		if (freezeFrames > 0)
		{
			timescale = 0;
			// Unscaled time counts the freeze down even while slow motion shrinks deltaTime.
			freezeFrames -= Time.unscaledDeltaTime*60f;
		}
	}
}
