/// <summary>
/// Holds an animal's type, whether it is moving, and an optional parent CBicho. Only the type and
/// moving flag are saved and loaded; the parent is not serialised.
/// </summary>
public class TInfoAnimal
{
    public TTipoAnimal TipoAnimal;
    public bool bEnMovimiento;
    public CBicho pPadre;
    public TInfoAnimal()
    {
        pPadre = null;
    }

    public TTipoAnimal GeTTipoAnimal()
    {
        return TipoAnimal;
    }

    public bool EstaEnMovimiento()
    {
        return bEnMovimiento;
    }

    public int Serialise(ISavRW _pRW)
    {
        // The same call serves reading and writing: the type goes through as a byte, and the
        // returned value is assigned back.
        TipoAnimal = (TTipoAnimal)_pRW.savType((byte)TipoAnimal);
        bEnMovimiento = _pRW.savType(bEnMovimiento);

        return 0;
    }

    public void SetPadre(CBicho pPdr)
    {
        // A null argument is ignored, so this cannot clear an existing parent.
        if (pPdr != null)
            pPadre = pPdr;
    }

    public CBicho GetPadre()
    {
        return pPadre;
    }

    public void SetEnMovimiento(bool bVal)
    {
        bEnMovimiento = bVal;
    }

    public void SeTTipoAnimal(TTipoAnimal Animal)
    {
        TipoAnimal = Animal;
    }

}
