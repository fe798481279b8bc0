/*
 * Sound settings as fixed values: volume from 0 to 1, pan from -1 (left only) through 0 (centred)
 * to +1 (right only), a default frequency of 1, and the ids for sounds and music.
 */
using UnityEngine;


public static class SoundConstants
{
 public const float      MIN_VOL_SONIDO = 0.0f;
 public const float      MAX_VOL_SONIDO = 1.0f;
 /// <summary>
 /// The default volume equals the maximum.
 /// </summary>
 public const float      VOL_SONIDO_DEFECTO = 1.0f;
 public const float      FREQ_SONIDO_DEFECTO = 1.0f;
 public const float      PAN_SONIDO_SOLO_IZQUIERDA = -1.0f;
 public const float      PAN_SONIDO_SOLO_DERECHA   = +1.0f;
 public const float      PAN_SONIDO_NEUTRO  = 0.0f;
 public const float      MIN_PAN_SONIDO = -1.0f;
 public const float      MAX_PAN_SONIDO = +1.0f;
 public const float      PAN_SONIDO_DEFECTO = 0.0f;
 /// <summary>
 /// All five "invalid" or "none" ids are 0, so zero never names a real sound or music; real ids
 /// start at 1.
 /// </summary>
 public const int        ID_SONIDO_INVALIDO = 0;
 public const int        SE_ID_SONIDO_INVALIDO = 0; 
 public const int        SE_ID_MUSICA_INVALIDA = 0; 
 public const int        SE_ID_NINGUN_SONIDO = 0; 
 public const int        SE_ID_NINGUNA_MUSICA = 0; 
 public const int        PRIMER_ID_SONIDO_VALIDO = 1; 
 public const int        MAX_TAM_NOMBRE_SONIDO = 33;
 
}
