using UnityEngine;

/// <summary>
/// Holds no behaviour; bow handling lives in PlayerScript.
/// </summary>
public class BowMechanic : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
