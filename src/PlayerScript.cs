/*
 * Handles one player's first-person bow. Input callbacks store stick and trigger values, and
 * Update turns them into aim, charge and release. A release fires the ProjectileScript, which
 * records its flight path. Once the projectile has landed, the next press replays that path to
 * teleport the player to the hit point. While the arrow is in hand, the player rides the
 * projectile's anchor.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Events;

public class PlayerScript : MonoBehaviour
{
    /// <summary>
    /// Sent to ScreenShareRationer.UpdateScore when this player's arrow hits another player.
    /// </summary>
    public int playerIndex;
    public Vector2 aimSensitivity = new Vector2(2, 2);


    public Transform fpsBow;
    public Transform bowLine;
    public Transform fpsArrow;
    public GameObject hat;
    public Transform hatParent;
    public UnityEvent OnMaxCharged = new UnityEvent();
    public UnityEvent OnReleaseArrow = new UnityEvent();
    public UnityEvent OnTeleport = new UnityEvent();
    public UnityEvent OnTeleportDone = new UnityEvent();

    public Vector3 localPositionHat = Vector3.zero;
    public Quaternion localRotationHat = Quaternion.identity;
    Vector3 fpsBowStartPos;
    Transform cam;
    ProjectileScript projectile;
    Vector2 lStick;
    Vector2 rStick;
    bool fireButton;
    /// <summary>
    /// Marks that the current press has been handled, so press and release logic run once per pull.
    /// </summary>
    bool fireButtonDoOnce;
    float fireButtonValue;
    float prevFireButtonValue;
    Vector2 camRot;
    AudioSource bowChargeAudio;
    AudioSource bowFireAudio;

    float fireChargeAmount;
    bool projectileHasLanded;
    bool teleportOnFire;
    float teleportLerpAmount;
    int teleportArchPoint;
    bool teleporting;
    /// <summary>
    /// Stops a press that began a teleport from also charging a shot before the trigger is let go.
    /// </summary>
    bool teleportedLastTimeTriggerWasPressed;
    bool activatedMaxCharge;
    public void OnFire(InputValue v)
    {
        fireButtonValue = v.Get<float>();
        // True when the trigger holds steady or rises, so any drop in pressure counts as a
        // release. Example: 0.8 then 0.6 sets it false.
        fireButton = fireButtonValue >= prevFireButtonValue;
        prevFireButtonValue = fireButtonValue;
    }

    public void OnContinue(InputValue v)
    {
        if (ScreenShareRationer.instance.activeGameState == Gamestate.victory || ScreenShareRationer.instance.activeGameState == Gamestate.points)
        {
            ScreenShareRationer.instance.SetActiveGameState(Gamestate.game);
        }
    }

    public void OnMove(InputValue v)
    {
        lStick = v.Get<Vector2>();
    }

    public void OnLook(InputValue v)
    {
        rStick = v.Get<Vector2>();
    }

    public void ProjectileHit(Vector3 point, Vector3 hitNormal)
    {
        projectileHasLanded = true;
    }

    void FireProjectile(Vector3 dir, float speed)
    {
        projectile.gameObject.SetActive(true);
        fpsArrow.gameObject.SetActive(false);
        projectileHasLanded = false;
        projectile.Fire(cam.position, dir * speed);
    }
    
    public void Awake()
    {
        // Caches the hat's parent and local pose so ResetHat can restore it after a projectile
        // carries it off.
        hatParent = hat.transform.parent;
        localPositionHat = hat.transform.localPosition;
        localRotationHat = hat.transform.localRotation;
        cam = transform.Find("Camera");
        projectile = transform.Find("Projectile").GetComponent<ProjectileScript>();

        bowChargeAudio = transform.Find("BowChargeAudio").GetComponent<AudioSource>();
        bowFireAudio = transform.Find("BowFireAudio").GetComponent<AudioSource>();
    }
    // Start is called before the first frame update
    void Start()
    {
        if (cam == null)
        {
            cam = transform.Find("Camera");
        }
        if (projectile == null)
        {
            projectile = transform.Find("Projectile").GetComponent<ProjectileScript>();
        }
        projectile.gameObject.SetActive(false);
        fpsBowStartPos = fpsBow.localPosition;
    }

    public void ResetArrow()
    {
        projectileHasLanded = false;
        teleportOnFire = false;
        fpsArrow.gameObject.SetActive(true);
        projectile.gameObject.SetActive(false);
        fireChargeAmount = 0;
        teleporting = false;
    }

    public void FaceDir(Vector3 dir)
    {
        // Yaw from the horizontal direction. Example: (1, 0, 0) gives 90 degrees. Pitch is reset
        // to level.
        camRot.y = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
        camRot.x = 0;
        SetCam();
    }

    void SetCam()
    {
        transform.rotation = Quaternion.Euler(0, camRot.y, 0);
        // Yaw turns the whole body and pitch turns only the camera, so movement stays horizontal.
        cam.localRotation = Quaternion.Euler(-camRot.x, 0, 0);
    }

    // Update is called once per frame
    void Update()
    {
        if (rStick.magnitude > 0.1f)
        {
            // Aim slows as charge builds: factor 1 at no charge, 0.3 at full charge.
            float aimSpeedFactor = Mathf.Clamp01(0.3f + (1 - fireChargeAmount) * 0.7f);
            camRot.y = Mathf.Repeat(camRot.y + rStick.x * aimSensitivity.x * aimSpeedFactor * RootScript.timescale, 360);
            // Pitch is clamped to straight up or down, while yaw wraps into 0..360.
            camRot.x = Mathf.Clamp(camRot.x + rStick.y * aimSensitivity.y * aimSpeedFactor * RootScript.timescale, -90, 90);
            SetCam();
        }

        if (fireButton)
        {
            if (!fireButtonDoOnce)
            {
                // A press after the arrow has landed starts a teleport instead of a new charge.
                if(teleportOnFire && projectileHasLanded && !teleporting)
                {
                    teleportLerpAmount = 0;
                    teleportArchPoint = 0;
                    teleporting = true;
                    OnTeleport.Invoke();
                    teleportedLastTimeTriggerWasPressed = true;
                }
                else
                {
                    bowChargeAudio.Play();
                    bowChargeAudio.volume = 0.2f;
                }
                // Charge restarts from zero on every press, whichever branch ran.
                fireChargeAmount = 0;
                fireButtonDoOnce = true;
            }
            if (!teleportOnFire)
            {
                if (!teleportedLastTimeTriggerWasPressed)
                {
                    // Charge grows by trigger value / 90 per timescale unit, so a fully pulled
                    // trigger reaches 1 after 90 units.
                    fireChargeAmount = Mathf.Clamp01(fireChargeAmount + (fireButtonValue / 90) * RootScript.timescale);
                    // Volume rises with charge but fades over the last third. Example: charge 0.5
                    // gives 0.7 * 1 = 0.7, and charge 1 gives 0.
                    bowChargeAudio.volume = (0.5f + fireChargeAmount * 0.4f) * Mathf.Clamp01((1 - fireChargeAmount) * 3);
                    bowChargeAudio.pitch = 0.8f + fireChargeAmount * 0.15f;
                }
                fpsBow.localPosition = fpsBowStartPos + new Vector3(Mathf.PerlinNoise(1, Time.time * 25) * fireChargeAmount * 0.1f, Mathf.PerlinNoise(3, Time.time * 15) * fireChargeAmount * 0.1f, Mathf.PerlinNoise(2, Time.time * 20) * fireChargeAmount * 0.1f);
            }
            if(fireChargeAmount >= 1 && !activatedMaxCharge)
            {
                activatedMaxCharge = true;
                OnMaxCharged.Invoke();
            }
        }
        else
        {
            if (fireButtonDoOnce)
            {
                // Releases at or below 0.1 charge fire nothing. A shot leaves at speed 0.2 + 2 *
                // charge, from 0.4 to 2.2 per timescale unit.
                if (!teleportOnFire && fireChargeAmount > 0.1f)
                {
                    OnReleaseArrow.Invoke();
                    activatedMaxCharge = false;
                    FireProjectile(cam.forward, 0.2f + (fireChargeAmount * 2));
                    // From here the next press teleports rather than charges.
                    teleportOnFire = true;
                    bowFireAudio.pitch = Random.Range(0.9f, 1.1f);
                    bowFireAudio.volume = Random.Range(0.9f, 1f);
                    bowFireAudio.Play();
                    fireChargeAmount = 0;
                }
                bowChargeAudio.Stop();
                teleportedLastTimeTriggerWasPressed = false;
                fireButtonDoOnce = false;
            }
        }

        bowLine.localScale = new Vector3(1, 1, 0.01f + fireChargeAmount);
        if (!teleportOnFire)
        {
            fpsArrow.localPosition = new Vector3(0, 0, 3 - fireChargeAmount * 2);
        }

        if (teleporting)
        {
            // Moves 0.6 of a segment per timescale unit. Whole segments carry over. Example: 0.9 +
            // 0.6 = 1.5 advances one point and leaves 0.5.
            teleportLerpAmount += 0.6f * RootScript.timescale;
            if(teleportLerpAmount > 1)
            {
                int wholeSegments = Mathf.FloorToInt(teleportLerpAmount);
                teleportLerpAmount -= wholeSegments;
                teleportArchPoint += wholeSegments;
            }
            teleportArchPoint = Mathf.Clamp(teleportArchPoint, 0, projectile.arch.Count - 1);
            // The point on the current segment is smoothed with Damp at 0.3, so the body trails
            // slightly behind the path.
            transform.position = Dampen.Damp(Vector3.Lerp(projectile.arch[Mathf.Max(teleportArchPoint, 0)], projectile.arch[Mathf.Min(teleportArchPoint + 1, projectile.arch.Count - 1)], teleportLerpAmount), transform.position, 0.3f);

            if (teleportArchPoint >= projectile.arch.Count - 1)
            {
                projectileHasLanded = false;
                teleportOnFire = false;
                fpsArrow.gameObject.SetActive(true);
                projectile.gameObject.SetActive(false);
                // Ends half a unit off the surface along the hit normal, and moves the anchor
                // there so the player keeps riding it afterwards.
                transform.position = projectile.transform.position + projectile.hitNormal * 0.5f;
                projectile.fakeParent.position = transform.position;
                var b = projectile.fakeParent.GetComponentInParent<BambooScript>();
                if (b != null)
                {
                    // The horizontal direction from the bamboo to the launch point, normalized and
                    // with x and z swapped into Euler angles, kicks the bamboo's wiggle speed by
                    // 3.
                    var localPos = b.transform.InverseTransformPoint(projectile.arch[0]);
                    localPos.y = 0;
                    localPos = localPos.normalized;
                    b.wiggleSpeed += new Vector3(localPos.z, 0, localPos.x) * 3;
                }
                OnTeleportDone.Invoke();
                teleporting = false;
            }
        }
        else if(projectile.fakeParent.parent != null && fpsArrow.gameObject.activeSelf)
        {
            // Keeps the player fixed to the anchor while its parent, the object last landed on,
            // moves.
            transform.position = projectile.fakeParent.position;
        }
    }

    public void ResetHat()
    {
        // The hat is reparented keeping its world pose, then the cached local pose overrides it.
        hat.transform.SetParent(hatParent, true);
        hat.transform.localPosition = localPositionHat;
        hat.transform.localRotation = localRotationHat;
    }

    public void ResetPlayerAndSetPosition(Vector3 position, Vector3 faceDir)
    {
        if (projectile != null && projectile.fakeParent != null)
        {
            // Detaching the anchor stops Update from snapping the player back to its old parent.
            projectile.fakeParent.SetParent(null);
            projectile.fakeParent.position = position;
        }
        transform.position = position;
        FaceDir(faceDir);
    }
}
