/*
 * Packs channel values, clamped to 0–1, into one integer bit layout returned as a float. Every
 * layout uses at most 24 bits, and a float holds integers up to 2^24 exactly.
 */
using UnityEngine;

public static class Packer {	
	public static float ToFloat(float x, float y, float z, float w)  {
		x = x < 0 ? 0 : 1 < x ? 1 : x;
		y = y < 0 ? 0 : 1 < y ? 1 : y;
		z = z < 0 ? 0 : 1 < z ? 1 : z;
		w = w < 0 ? 0 : 1 < w ? 1 : w;        
        // Four 6-bit channels (0–63), with x in the lowest bits; for example x=1, y=0, z=0, w=1
        // gives 63 + (63<<18) = 16515135.
        return (Mathf.FloorToInt(w * 63) << 18) + (Mathf.FloorToInt(z * 63) << 12) + (Mathf.FloorToInt(y * 63) << 6) + Mathf.FloorToInt(x * 63) ;                            
	}
    
    public static float ToFloat(Vector4 factor) {
        // Clamps each component with Mathf.Clamp01, then uses the four-value overload.
        return ToFloat(Mathf.Clamp01(factor.x), Mathf.Clamp01(factor.y), Mathf.Clamp01(factor.z), Mathf.Clamp01(factor.w));
    }

    public static float ToFloat(float x, float y, float z) {
        x = x < 0 ? 0 : 1 < x ? 1 : x;
        y = y < 0 ? 0 : 1 < y ? 1 : y;
        z = z < 0 ? 0 : 1 < z ? 1 : z;        
        // Three 8-bit channels (0–255), with x in the lowest bits.
        return (Mathf.FloorToInt(z * 255) << 16) + (Mathf.FloorToInt(y * 255) << 8) + Mathf.FloorToInt(x * 255);
    }  
    
    public static float ToFloat(float x, float y) {
        x = x < 0 ? 0 : 1 < x ? 1 : x;
        y = y < 0 ? 0 : 1 < y ? 1 : y;
        // Two 12-bit channels (0–4095), with x in the lowest 12 bits.
        return (Mathf.FloorToInt(y * 4095) << 12) + Mathf.FloorToInt(x * 4095);
    } 
}
