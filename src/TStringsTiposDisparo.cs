/*
 * Pairs one TTipoDisparo value with one string and contains nothing else.
 */
using UnityEngine;

public class TStringsTiposDisparo
{
    public TTipoDisparo TipoDisparo;
    public string pStr;
}
