using UnityEngine;

/// <summary>
/// Easing curves that take elapsed time t, start b, total change c and duration d. Each returns b
/// at t = 0 and b + c at t = d, shaping the values in between. Vector3 overloads scale c by the
/// same factor for every component. t is not clamped, and AmbientMusicController fades volume with
/// Linear.
/// </summary>
public static class Tween  {

	public static float QuadOut (float time, float startValue, float changeInValue, float duration) {
		time /= duration;
        // With t as a 0..1 fraction, this equals c*(2t - t*t): it starts fast and stops smoothly,
        // reaching 0.75c at the halfway point.
        return -changeInValue * time*(time-2) + startValue;
	}
	
	public static Vector3 QuadOut (float time, Vector3 startValue, Vector3 changeInValue, float duration) {
		time /= duration;
        return -changeInValue * time*(time-2) + startValue;
	}
	
	public static float QuadIn (float time, float startValue, float changeInValue, float duration) {
		time /= duration;
		return changeInValue*time*time + startValue;
	}
	
	public static Vector3 QuadIn (float time, Vector3 startValue, Vector3 changeInValue, float duration) {
		time /= duration;
		return changeInValue*time*time + startValue;
	}

	public static float QuadInOut(float t, float b , float c, float d){
        // t counts half-durations from 0 to 2. The first half eases in with c/2*t*t and the second
        // half mirrors it, so both halves give b + c/2 at t = d/2.
        t /= d/2;
        if (t < 1) return c/2*t*t + b;
        t--;
        return -c/2 * (t*(t-2) - 1) + b;
	}
	
	public static Vector3 QuadInOut(float t, Vector3 b , Vector3 c, float d){
        t /= d/2;
        if (t < 1) return c/2*t*t + b;
        t--;
        return -c/2 * (t*(t-2) - 1) + b;
	}


    public static float CubicOut(float t, float b , float c, float d){
        t /= d;
		// Shifting t into -1..0 makes t*t*t + 1 rise from 0 to 1 while slowing down.
		t--;
		return c*(t*t*t + 1) + b;
    }

	public static Vector3 CubicOut(float t, Vector3 b , Vector3 c, float d){
        t /= d;
		t--;
		return c*(t*t*t + 1) + b;
    }
	
	  public static float CubicIn(float t, float b , float c, float d){
        t /= d;
		return c*t*t*t + b;
    }

	public static Vector3 CubicIn(float t, Vector3 b , Vector3 c, float d){
        t /= d;
		return c*t*t*t + b;
    }
	
	public static float Linear(float t, float b , float c, float d) {
        return c * t/d + b;
    }

	public static Vector3 Linear(float t, Vector3 b , Vector3 c, float d) {
        return c * t/d + b;
    }
	
	
    public static float BounceOut(float t, float b , float c, float d){
        // These are four parabolic arcs with 7.5625 = 2.75 squared, and each arc meets c at its
        // boundary. The later arcs dip back to 0.75, 0.9375 and 0.984375 of c, giving smaller and
        // smaller bounces.
        t /= d;
        if (t < (1/2.75f))
        {
            return c*(7.5625f*t*t) + b;
        }
        else if (t < (2/2.75f))
        {
            t-=(1.5f/2.75f);
            return c*(7.5625f*t*t + 0.75f) + b;
        }
        else if (t < (2.5/2.75)) {
            t-=(2.25f/2.75f);
            return c*(7.5625f*t*t + .9375f) + b;
        }
        else {
            t-=(2.625f/2.75f);
            return c*(7.5625f*t*t + .984375f) + b;
        }
    }

  public static float BackOut(float t, float b , float c, float d){    
    // With t in -1..0 the value passes b + c and then settles back. 1.70158 is the default
    // overshoot and 2.70158 is overshoot + 1, as in the overloads that take it. An overshoot of 0
    // equals CubicOut.
    t = t / d - 1;
    return c*( t * t * ( 2.70158f * t + 1.70158f ) + 1 ) + b;  
  }

  public static Vector3 BackOut (float t, Vector3 b , Vector3 c, float d){
    t = t / d - 1;
  	return c*( t * t * ( 2.70158f * t + 1.70158f ) + 1 ) + b;  
  }

  public static Vector3 BackOut (float t, Vector3 b , Vector3 c, float d, float overshoot){
    t = t / d - 1;
  	return c*( t * t * ( (overshoot+1)  * t + overshoot) + 1) + b;  
  }

  public static float BackOut(float t, float b, float c, float d, float overshoot){ 
    t = t / d - 1;  
    return c*( t * t * ( (overshoot+1)  * t + overshoot ) + 1 ) + b;
  }

  public static float SineIn(float t, float b , float c, float d)
    {
        // A quarter cosine starts flat and ends at full speed; SineOut uses a quarter sine for the
        // reverse.
        return -c * Mathf.Cos(t/d * (Mathf.PI/2)) + c + b;
    }

  public static float SineOut (float t, float b, float c, float d){
    return c * Mathf.Sin(t / d * (Mathf.PI / 2)) + b;
  }

	public static Vector3 QuartIn(float t, Vector3 b , Vector3 c, float d){
        t /= d;
        return c*t*t*t*t + b;
    }

    public static float QuartIn(float t, float b , float c, float d){
        t /= d;
        return c*t*t*t*t + b;
    }

    public static float QuartOut(float t, float b , float c, float d){
        t /= d;
		// This uses the same shift as CubicOut with a fourth power, giving a sharper ease-out.
		t--;
        return -c * ((t)*t*t*t - 1) + b;
    }

    public static Vector3 QuartOut(float t, Vector3 b , Vector3 c, float d){
        t /= d;
		t--;
        return -c * ((t)*t*t*t - 1) + b;
    }



}
