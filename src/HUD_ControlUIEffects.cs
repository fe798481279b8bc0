/*
 * Copies the effectFactor of the reference uiEffect onto every UIEffect in the uiEffects list
 * whenever ApplyToAll is called.
 */
using Coffee.UIExtensions;
using System.Collections.Generic;
using UnityEngine;

public class HUD_ControlUIEffects : MonoBehaviour
{
    [SerializeField] public List<UIEffect> uiEffects = new List<UIEffect>();
    public UIEffect uiEffect;

    public void ApplyToAll()
    {
        for (int i = 0; i < uiEffects.Count; i++) 
        {
            uiEffects[i].effectFactor = uiEffect.effectFactor;
        }
    }
}
