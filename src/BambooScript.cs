/*
 * Sways a chain of four nested child transforms. Each frame it adds a slow sine and cosine push,
 * scaled by a random per-instance multiplier, then pulls the wiggle back toward zero and damps its
 * speed. The same Euler rotation goes on every link, so the bends compound down the chain.
 */
using System.Collections.Generic;
using UnityEngine;

public class BambooScript : MonoBehaviour
{
    List<Transform> bamb = new List<Transform>();
    Vector3 wiggle; 
    internal Vector3 wiggleSpeed;
    float idleWiggleMultiplier;
    float timeoffset;
    // Start is called before the first frame update
    void Start()
    {
        bamb.Add(transform.Find("1"));
        bamb.Add(transform.Find("1/2"));
        bamb.Add(transform.Find("1/2/3"));
        bamb.Add(transform.Find("1/2/3/4"));
        // The random offset keeps separate instances from swaying in step.
        timeoffset = Random.value * 100;
        idleWiggleMultiplier = Random.Range(0.25f, 1.1f);
    }

    // Update is called once per frame
    void Update()
    {
        wiggleSpeed += new Vector3( Mathf.Sin(timeoffset + Time.time * 0.4f) * 0.1f * idleWiggleMultiplier, 0, Mathf.Cos(timeoffset + Time.time * 0.25f) * 0.1f * idleWiggleMultiplier) * RootScript.timescale;
        // DampAdd toward zero acts as a spring: the further wiggle drifts, the harder it is pushed
        // back.
        wiggleSpeed += Dampen.DampAdd(Vector3.zero, wiggle, 0.025f);
        wiggleSpeed = wiggleSpeed * Mathf.Pow(0.95f, RootScript.timescale);
        wiggleSpeed.y = 0;
        wiggle += wiggleSpeed * RootScript.timescale;
        foreach (Transform b in bamb)
        {
            b.localRotation = Quaternion.Euler(wiggle);
        }
    }
}
