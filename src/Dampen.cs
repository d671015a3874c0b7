/*
 * Frame-scaled exponential smoothing for floats, vectors, quaternions and colours. Each call moves
 * source toward target by a fraction 1 - exp(-smoothing * step), where step is
 * RootScript.timescale or, in the Unscaled variants, the unscaled frame time times 60. Damp
 * returns the new value, while DampAdd returns only the change, for adding to a velocity. Every
 * variant checks the result for NaN and falls back to source.
 */
using UnityEngine;

public static class Dampen 
{
    //Damp for floats
    public static float Damp(float target, float source, float smoothing)
    {
        // Example: smoothing 0.3 and timescale 1 give 1 - e^-0.3 ≈ 0.259 of the gap per call. Two
        // calls at timescale 0.5 leave e^-0.15 squared = e^-0.3 of the gap, the same as one call
        // at 1, so a fixed target converges at the same rate whatever the step size.
        float result = Mathf.Lerp(source, target, 1 - Mathf.Exp(-smoothing * RootScript.timescale));

        // A NaN result, from NaN inputs or a NaN timescale, is discarded and the value is left
        // unchanged.
        if(float.IsNaN(result))
        {
            return source;
        }
        
        return result;
    }
    
    //Damp for Vector2
    public static Vector2 Damp(Vector2 target, Vector2 source, float smoothing)
    {
        // Mathf.Lerp and Vector2.Lerp clamp t to 0..1, so a negative exponent cannot overshoot,
        // and a very large one snaps straight to target.
        Vector2 result = Vector2.Lerp(source, target, 1 - Mathf.Exp(-smoothing * RootScript.timescale));
        
        if(float.IsNaN(result.x) || float.IsNaN(result.y))
        {
            return source;
        }   
        
        return result;
    }  
    
    //Damp for Vector3
    public static Vector3 Damp(Vector3 target, Vector3 source, float smoothing)
    {
        Vector3 result = Vector3.Lerp(source, target, 1 - Mathf.Exp(-smoothing * RootScript.timescale));

        if (float.IsNaN(result.x) || float.IsNaN(result.y) || float.IsNaN(result.z))
        {
            return source;
        }

        return result;
    }  
    
    //Damp for Quaternion
    public static Quaternion Damp(Quaternion target, Quaternion source, float smoothing)
    {
        // Slerp rather than Lerp keeps the rotation at unit length while it moves part way.
        Quaternion result = Quaternion.Slerp(source, target, 1 - Mathf.Exp(-smoothing * RootScript.timescale));

        if (float.IsNaN(result.x) || float.IsNaN(result.y) || float.IsNaN(result.z) || float.IsNaN(result.w))
        {
            return source;
        }

        return result;
    }   
    
    //Damp for Colors
    public static Color Damp(Color target, Color source, float smoothing)
    {
        Color result = Color.Lerp(source, target, 1 - Mathf.Exp(-smoothing * RootScript.timescale));

        if (float.IsNaN(result.r) || float.IsNaN(result.g) || float.IsNaN(result.b) || float.IsNaN(result.a))
        {
            return source;
        }

        return result;
    }  
    
    //DampAdd for floats
    public static float DampAdd(float target, float source, float smoothing)
    {
        // Subtracting source leaves the step alone. Example: target 0, source 10, smoothing 0.025
        // at timescale 1 gives about -0.247.
        float result = Mathf.Lerp(source, target, 1 - Mathf.Exp(-smoothing * RootScript.timescale)) - source;

        if (float.IsNaN(result))
        {
            return source;
        }

        return result;
    }
    
    //DampAdd for Vector2
    public static Vector2 DampAdd(Vector2 target, Vector2 source, float smoothing)
    {
        Vector2 result = Vector2.Lerp(source, target, 1 - Mathf.Exp(-smoothing * RootScript.timescale)) - source;

        if (float.IsNaN(result.x) || float.IsNaN(result.y))
        {
            return source;
        }

        return result;
    }  
    
    //DampAdd for Vector3
    public static Vector3 DampAdd(Vector3 target, Vector3 source, float smoothing)
    {
        // BambooScript uses this with target zero as a restoring force added to its wiggle
        // velocity.
        Vector3 result = Vector3.Lerp(source, target, 1 - Mathf.Exp(-smoothing * RootScript.timescale)) - source;

        if (float.IsNaN(result.x) || float.IsNaN(result.y) || float.IsNaN(result.z))
        {
            return source;
        }

        return result;
    }  
    
    //DampAdd for Colors
    public static Color DampAdd(Color target, Color source, float smoothing)
    {
        Color result = Color.Lerp(source, target, 1 - Mathf.Exp(-smoothing * RootScript.timescale)) - source;

        if (float.IsNaN(result.r) || float.IsNaN(result.g) || float.IsNaN(result.b) || float.IsNaN(result.a))
        {
            return source;
        }

        return result;
    }  



    //DampUnscaled for floats
    public static float DampUnscaled(float target, float source, float smoothing)
    {
        // Multiplying unscaled delta time by 60 makes one frame at 60 fps count as a step of 1, so
        // smoothing constants match the scaled variants while ignoring Time.timeScale.
        float result = Mathf.Lerp(source, target, 1 - Mathf.Exp(-smoothing * (Time.unscaledDeltaTime * 60)));

        if (float.IsNaN(result))
        {
            return source;
        }

        return result;
    }

    //DampUnscaled for Vector2
    public static Vector2 DampUnscaled(Vector2 target, Vector2 source, float smoothing)
    {
        Vector2 result = Vector2.Lerp(source, target, 1 - Mathf.Exp(-smoothing * (Time.unscaledDeltaTime * 60)));

        if (float.IsNaN(result.x) || float.IsNaN(result.y))
        {
            return source;
        }

        return result;
    }

    //DampUnscaled for Vector3
    public static Vector3 DampUnscaled(Vector3 target, Vector3 source, float smoothing)
    {
        Vector3 result = Vector3.Lerp(source, target, 1 - Mathf.Exp(-smoothing * (Time.unscaledDeltaTime * 60)));

        if (float.IsNaN(result.x) || float.IsNaN(result.y) || float.IsNaN(result.z))
        {
            return source;
        }

        return result;
    }

    //DampUnscaled for Quaternion
    public static Quaternion DampUnscaled(Quaternion target, Quaternion source, float smoothing)
    {
        // Unscaled quaternion smoothing, with the same NaN fallback as the scaled Slerp.
        Quaternion result = Quaternion.Slerp(source, target, 1 - Mathf.Exp(-smoothing * (Time.unscaledDeltaTime * 60)));

        if (float.IsNaN(result.x) || float.IsNaN(result.y) || float.IsNaN(result.z) || float.IsNaN(result.w))
        {
            return source;
        }

        return result;
    }

    //DampUnscaled for Colors
    public static Color DampUnscaled(Color target, Color source, float smoothing)
    {
        Color result = Color.Lerp(source, target, 1 - Mathf.Exp(-smoothing * (Time.unscaledDeltaTime * 60)));

        if (float.IsNaN(result.r) || float.IsNaN(result.g) || float.IsNaN(result.b) || float.IsNaN(result.a))
        {
            return source;
        }

        return result;
    }

    //DampAddUnscaled for floats
    public static float DampAddUnscaled(float target, float source, float smoothing)
    {
        // Unscaled counterpart of DampAdd: the result is the change to add, not the new value.
        float result = Mathf.Lerp(source, target, 1 - Mathf.Exp(-smoothing * (Time.unscaledDeltaTime * 60))) - source;

        if (float.IsNaN(result))
        {
            return source;
        }

        return result;
    }

    //DampAddUnscaled for Vector2
    public static Vector2 DampAddUnscaled(Vector2 target, Vector2 source, float smoothing)
    {
        Vector2 result = Vector2.Lerp(source, target, 1 - Mathf.Exp(-smoothing * (Time.unscaledDeltaTime * 60))) - source;

        if (float.IsNaN(result.x) || float.IsNaN(result.y))
        {
            return source;
        }

        return result;
    }

    //DampAddUnscaled for Vector3
    public static Vector3 DampAddUnscaled(Vector3 target, Vector3 source, float smoothing)
    {
        Vector3 result = Vector3.Lerp(source, target, 1 - Mathf.Exp(-smoothing * (Time.unscaledDeltaTime * 60))) - source;

        if (float.IsNaN(result.x) || float.IsNaN(result.y) || float.IsNaN(result.z))
        {
            return source;
        }

        return result;
    }

    //DampAddUnscaled for Colors
    public static Color DampAddUnscaled(Color target, Color source, float smoothing)
    {
        // Colour channels, alpha included, are stepped together, so a fade and a tint change move
        // at the same rate.
        Color result = Color.Lerp(source, target, 1 - Mathf.Exp(-smoothing * (Time.unscaledDeltaTime * 60))) - source;

        if (float.IsNaN(result.r) || float.IsNaN(result.g) || float.IsNaN(result.b) || float.IsNaN(result.a))
        {
            return source;
        }

        return result;
    }
}
