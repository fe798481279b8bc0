/*
 * Animation object whose methods take no action. Init returns 0 without reading its arguments,
 * IsOk returns true and IsFinished returns false, so a caller waiting for it to finish keeps
 * waiting.
 */
using UnityEngine;

public class CVisualSimpleAnimation
{
    public CVisualSimpleAnimation()
    {
	
    }

    public int Init(CEscenarioMundoVisual pEmv, TVector3 vPos, float fRadius, CGraphicsResourceLibrary pGrl, uint iFirstFrame, uint nFrames, uint rFlags, float fRate = 1.0f)
    {
        return 0;
    }

    public void End()
    {
    }

    public bool IsOk()
    {
        return true;
    }

    public void SetPos(TVector3 vPos)
    {
    }
	
    public bool IsFinished()
    {
        return false;
    }

    public void Run()
    {
    }
}
