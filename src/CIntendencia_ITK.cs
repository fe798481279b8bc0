using UnityEngine;
/// <summary>
/// Only hides the radio HUD item when the INVA event arrives; there is no state of its own to save.
/// </summary>
public class CIntendencia_ITK
: CIntendenciaLocal
{
    // ==============================
    // function --- PUBLIC
    // ==============================

    public override int Init(CMsb pMsb)
    {
        Init();
        return Base.RET_OK;
    } //de la funci�n Init(...)


    public override uint GetId()
    {
        return 16;
    }

    public override void RecibeEvento(uint Ev)
    {
        if(Ev == m_invasaionEvent)
        {
            // this entire intel is not used for anything else so I do this instead of making a cascade of conditionals cluttering the initialisation function
            GameToUnity.EnableHudExtension(IdElem.Val.ELEM_RADIO_RYAN, false);
        }
    }

    public override int Serialise(ISavRW _pRW)
    {
        // Loading only repeats Init, because nothing of this class is stored.
        Init();
        return Base.RET_OK;
    }

    private readonly uint m_invasaionEvent = Base.Str2Fli("INVA");
}
