/// <summary>
/// Meets the dynamic-load manager interface without holding any data: registering, invalidating and
/// running loads report success without acting, scene lookups return null, caching is off and block
/// changes are ignored.
/// </summary>
public class CGestorCargaDin_Fichero_Memoria : CGestorCargaDin
{
    public CGestorCargaDin_Fichero_Memoria() : base()
    {

    }

    public bool Init()
    {
        // Releases earlier state first; End reaches the base only when IsOk, so a fresh object
        // skips it.
        End();

        base.Init();

        return IsOk();
    }

    public override void End()
    {
        if (IsOk())
        {
            base.End();
        }
    }

    public override bool UsarCache()
    {
        return false;
    }

    public override bool RegistraEscenario(uint uEscenario, string pszFichero)
    {
        return true;
    }

    public override bool RegistraVisor(CVisorYUV pVisor)
    {
        return true;
    }

    public override bool InvalidaCargasVisor(CVisorYUV pVisor)
    {
        return true;
    }

    public override bool EjecutaCargaVisores(uint uLimiteCarga = 0)
    {
        return true;
    }

    public override CVirtualEscenario GetEscenario(uint uEscenario)
    {
        return null;
    }

    public override TEscenarioCargaDin GetEscenarioCargaDin(uint uEscenario)
    {
        return null;
    }
    public override void RealizaCambiosBloquesYUV(int iEscenario, uint idCambio)
    {
    }
}
