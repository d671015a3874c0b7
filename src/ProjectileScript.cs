/*
 * Simulates a fired arrow with drag and gravity, testing each frame's movement for a hit. Player
 * hits score for the owner and reset the arrow. Level hits pin it to a child anchor, record the
 * landing and stop it. Hat hits pick up the hat and keep flying. Path points collected in arch are
 * what PlayerScript's teleport follows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ProjectileScript : MonoBehaviour
{
    public UnityEvent onHit = new UnityEvent();
    public PlayerScript owner;
    Vector3 prevPos;
    Vector3 speed;
    LayerMask layerMask;
    public LayerMask playerAndLevelLayers;
    public LayerMask playerMask;
    public LayerMask hatMask;
    public LayerMask levelMask;
    bool isMoving;
    /// <summary>
    /// Anchor object that holds the landing pose. It is parented to whatever was hit, so that pose
    /// moves with it.
    /// </summary>
    internal Transform fakeParent;
    internal Vector3 hitNormal;
    internal List<Vector3> arch;

    public bool hasHat;
    public Transform hat;
    // Start is called before the first frame update
    void Start()
    {
        layerMask = 1 << 6;
        fakeParent = new GameObject( "FakeProjectileParent").transform;
    }

    // Update is called once per frame
    void Update()
    {
        if (isMoving)
        {
            // Below y -25 the owner's ResetArrow puts the arrow back in hand and deactivates this
            // projectile.
            if(transform.position.y < -25)
            {
                owner.ResetArrow();
            }
            // Speed keeps 0.98 per timescale unit, then loses 0.01 in y for gravity before the
            // move.
            speed = speed * Mathf.Pow(0.98f, RootScript.timescale);
            speed.y -= 0.01f * RootScript.timescale;
            transform.position += speed * RootScript.timescale;
            transform.forward = speed;
            RaycastHit hit;
            // Testing the segment from the last position rather than a point catches hits the
            // arrow would otherwise pass through in one large step.
            if (Physics.Linecast(prevPos, transform.position, out hit, playerAndLevelLayers))
            {
                // Converts the hit object's layer into a bit and checks it against the mask.
                if((playerMask.value & 1 << hit.transform.gameObject.layer) > 0)
                {
                    // Hitting its own player scores nothing but still ends the shot.
                    if (hit.transform.GetComponentInParent<PlayerScript>() != owner)
                    {
                        if (hasHat)
                        {
                            // Releases a carried hat, keeping its world pose.
                            hat.parent.SetParent(null, true);
                            hasHat = false;
                        }
                        ScreenShareRationer.instance.UpdateScore(owner.playerIndex);
                        onHit.Invoke();
                    }
                    owner.ResetArrow();
                    isMoving = false;
                }
                else if ((levelMask.value & 1 << hit.transform.gameObject.layer) > 0)
                {
                    onHit.Invoke();
                    if (hasHat)
                    {
                        hat.parent.SetParent(null, true);
                        hasHat = false;
                    }
                    fakeParent.position = hit.point;
                    fakeParent.rotation = transform.rotation;
                    fakeParent.parent = hit.transform;
                    hitNormal = hit.normal;
                    transform.position = hit.point;
                    owner.ProjectileHit(hit.point, hit.normal);
                    // The hit point becomes the last path point, the spot where the teleport ends.
                    arch.Add(transform.position);
                    isMoving = false;
                }
                else if ((hatMask.value & 1 << hit.transform.gameObject.layer) > 0)
                {
                    onHit.Invoke();
                    hasHat = true;
                    hat = hit.transform;
                    // The hat's parent is moved under the projectile and the flight continues, so
                    // the hat travels with the arrow.
                    hat.parent.SetParent(transform, true);
                    hat.transform.localPosition = Vector3.zero;
                }

            }
            else
            {
                // Path points are recorded only when a frame moves more than 0.5, which keeps the
                // path sparse at low speed.
                if(Vector3.Distance(prevPos, transform.position) > 0.5f)
                {
                    arch.Add(transform.position);
                }
            }
            prevPos = transform.position;
        }
        else
        {
            // While stopped, the projectile follows its anchor.
            transform.position = fakeParent.position;
            transform.rotation = fakeParent.rotation;
        }
        
    }

    public void Fire(Vector3 fireFrom, Vector3 fireVector)
    {
        // Each shot starts a new path whose first point is the launch position.
        arch = new List<Vector3>();
        transform.position = prevPos = fireFrom;
        speed = fireVector;
        arch.Add(transform.position);
        transform.parent = null;
        isMoving = true;
    }
}
