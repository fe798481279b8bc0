/*
 * Declares a mission-type enum, numbered 0 to 2, inside an otherwise empty MonoBehaviour.
 */
using System;
using UnityEngine.Assertions;
using Random = UnityEngine.Random;

public class Campaign : UnityEngine.MonoBehaviour
{
    public enum TTiposMisones : int
    {
        TIPO_MISION_PRINCIPAL = 0,
        TIPO_MISION_CHICHINABO = 1,
        TIPO_MISION_TUTORIAL = 2,
    }
}
